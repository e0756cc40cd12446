/*
 * Bootstraps the MvvmCross app on Unity. It creates the App and presenter, adds the Sqlite plugin
 * and routes tracing through DebugTrace. In InitializeLastChance it sets the skin, builds the
 * platform singletons, loads native libraries and registers services in the IoC container. Order
 * matters: StoragePath and PlatformFileUtilities are instantiated before FileRequestManager and
 * Preferences, which take them. Preferences must exist before the scheduled notification service
 * is created. HTTP init, daily cloud backup and Polljoy registration run afterwards as a coroutine
 * that waits one frame between steps.
 */
using System.Collections;
using System.Diagnostics;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Sqlite;
using Cirrious.MvvmCross.Plugins.Sqlite.Unity;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.Diagnostics;
using EvdaFen.IO;
using EvdaFen.IO.Compression.TinyInflater;
using EvdaFen.Net;
using EvdaFen.Services.Iap;
using EvdaFen.Services.Polljoy;
using EvdaFen.MvvmCross.Unity.Platform;
using EvdaFen.Services.ScheduledNotification;
using EvdaFen.Threading;
using EvdaFen.UserService;
using BrineTor;
using BrineTor.Services;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Unity.Views.Presenters;
using Cirrious.MvvmCross.Unity.Platform;
using UnityEngine;

public class Setup : BaseSetup
{
	public Setup(IMvxApplicationDelegate applicationDelegate)
		: base(applicationDelegate)
	{
		// Requires the delegate to be an AppDelegate; with any other type the as-cast yields null
		// and reading ApplicationSkin throws.
		ApplicationSkin = (applicationDelegate as AppDelegate).ApplicationSkin;
	}

	/// <summary>
	/// Held until InitializeLastChance, where it becomes EvdaFen's current skin.
	/// </summary>
	ApplicationSkin ApplicationSkin;

	protected override IMvxApplication CreateApp()
	{
		var app = new App();
		return app;
	}

	protected override IMvxUnityViewPresenter CreatePresenter()
	{
		var presenter = new BaseViewPresenter(ApplicationDelegate);
		return presenter;
	}

	protected override void AddPluginsLoaders(MvxLoaderPluginRegistry registry)
	{
		// The Unity Sqlite plugin is added before the base loaders.
		registry.AddConventionalPlugin<Cirrious.MvvmCross.Plugins.Sqlite.Unity.Plugin>();

		base.AddPluginsLoaders(registry);
	}

	protected override IMvxTrace CreateDebugTrace()
	{
		return new DebugTrace();
	}

	protected override void InitializeDebugServices()
	{
		base.InitializeDebugServices();

		// Set after base initialization so MvxTrace uses the same default tag as
		// EvdaFenDebugTrace.
		MvxTrace.DefaultTag = EvdaFenDebugTrace.DefaultTag;
	}

	protected override void InitializeLastChance()
	{
		base.InitializeLastChance();

		EvdaFen.ApplicationDetails.CurrentSkin = ApplicationSkin;
		StoragePath.Instantiate(EvdaFen.ApplicationDetails.CurrentDetails);
		PlatformFileUtilities.Instantiate();
		FileRequestManager.Instantiate(StoragePath.Instance, PlatformFileUtilities.Instance);
		Preferences.Instantiate(StoragePath.Instance, EvdaFen.ApplicationDetails.CurrentDetails);

		// The Sqlite plugin and native libraries are loaded before RegisterDatabase builds the
		// database.
		Cirrious.MvvmCross.Plugins.Sqlite.PluginLoader.Instance.EnsureLoaded();
		TinyInflaterWrapper.InitLibrary();
		EvdaFen.Imaging.JpegTurbo.JpegTurboWrapper.InitLibrary();
		EvdaFen.Imaging.ImagingWrapper.InitLibrary();
		
		RegisterDatabase();
		RegisterGameLogService();
		RegisterIapService();
		RegisterScheduledNotificationService();
		RegisterStatisticsService();

		//Jump to Main Thread to Initialize Service.
		EvdaFen.Threading.UIThreadDispatcher.Instance.EnqueueOnMainThread(InitializeServicesEnumerator());
	}

	IEnumerator InitializeServicesEnumerator()
	{
		HttpRequest.Init();
		// Each step waits for the end of the current frame before the next one starts.
		yield return new WaitForEndOfFrame();

		StandardCloudBackupManager.DailyBackup();
		yield return new WaitForEndOfFrame();

		// Polljoy is registered last, so IPolljoyService is only resolvable once the coroutine
		// reaches this point, frames after setup returns.
		RegisterPolljoyService();

		yield break;
	}

	void RegisterDatabase()
	{
		// This one unit of work is both registered and wired into the connection handlers below,
		// so resolved instances see the live connection.
		var unitOfWork = new UnitOfWork();

		Cirrious.CrossCore.Mvx.RegisterSingleton<IUnitOfWork>(unitOfWork);

		// user.db is opened as the main database with app.db attached, loaded from the location
		// that SQLiteDatabaseManager gives.
		var database = new Database
		{
			From = SQLiteDatabaseManager.LoadDatabaseFrom,
			// configure name of database
			Name = "user.db",
			AttachmentNames = new string[] { "app.db" }
		};
		
		// handle the connection
		database.Connected += (connection) => {
			// On connect, the static extension state and the unit of work all point at the new
			// connection.
			IDataAccessObjectExtensionMethods.UnitOfWork = unitOfWork;
			unitOfWork.Connection = connection;
			IDataAccessObjectExtensionMethods.Connection = connection;
		};
		
		// handle disconnect
		database.Disconnected += () => {
			// All three references are cleared on disconnect, so none keeps a closed connection.
			IDataAccessObjectExtensionMethods.UnitOfWork = null;
			unitOfWork.Connection = null;
			IDataAccessObjectExtensionMethods.Connection = null;
		};

		// store it in the ioc
		Mvx.RegisterSingleton<Database>(database);
	}

	void RegisterGameLogService()
	{
		var gameLog = new GameLogService();
		// The log path comes from StoragePath, so this must run after StoragePath.Instantiate
		// above.
		gameLog.Init(StoragePath.Instance.GetSecureDocumentPath("gameLog.txt"));
		Mvx.RegisterSingleton<IGameLogService>(gameLog);
	}

	void RegisterIapService()
	{
		// load the IAP key into the IOC
		var key = EvdaFenApplicationDetails.CurrentDetails.AndroidIapKey;
		var service = IapService.Instantiate();
		service.Init(key);
		Mvx.RegisterSingleton<IIapService>(service);
	}

	void RegisterStatisticsService()
	{
		var appKey = EvdaFenApplicationDetails.CurrentDetails.FlurryInfo.AppKey;

		var eventLoggers = new System.Collections.Generic.List<IEventLoggable>();

		// add the statistics collector
		var statisticsCollector = new StatisticsCollector(EvdaFen.ApplicationDetails.CurrentDetails);
		// The same collector serves as the crash reporter's statistic logger, the only event
		// logger and its own IoC singleton.
		EvdaFenCrashReporter.Instance.StatisticLogger = statisticsCollector;

		eventLoggers.Add(statisticsCollector);
		Cirrious.CrossCore.Mvx.RegisterSingleton<StatisticsCollector>(statisticsCollector);

		// create the statistics service
		Mvx.RegisterSingleton<StatisticsService>(new StatisticsService(eventLoggers));
	}

	void RegisterScheduledNotificationService()
	{
		var scheduledNotificationService = new ScheduledNotificationService(Preferences.Instance);
		// Only the Mgr wrapper is registered; the inner service is reachable only through it.
		Mvx.RegisterSingleton<MgrScheduledNotificationService>(new MgrScheduledNotificationService(scheduledNotificationService));
	}

	void RegisterPolljoyService()
	{
		var appId = EvdaFenApplicationDetails.CurrentDetails.PolljoyInfo.AppId;
		// Without an app id the service is skipped and only logged, so IPolljoyService stays
		// unregistered.
		if (!string.IsNullOrEmpty(appId))
		{
			var svc = new PolljoyService();
			svc.StartSession(appId, null);

			svc.AutoShowPoll = false;
			Mvx.RegisterSingleton<IPolljoyService>(svc);
		}
		else
		{
			UnityEngine.Debug.Log("Polljoy app id invalid");
		}
	}
}
