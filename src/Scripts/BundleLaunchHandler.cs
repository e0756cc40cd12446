/*
 * Drives the startup of a parallel bundle update service and reacts to its launch callbacks. Start
 * creates the thread manager and runs Init, which builds check-for-update settings and applies
 * them with an app ID. Start then forwards the service's statistics events and begins asynchronous
 * setup. When setup completes, a flag is set and an update check is tried. Entering the game
 * registers the service with Mvx. Most other callbacks are empty.
 */
using System;
using Cirrious.CrossCore;
using EvdaFen;
using EvdaFen.Diagnostics;
using EvdaFen.Loader;
using EvdaFen.WebService;
using UnityEngine;

public class BundleLaunchHandler : MonoBehaviour, IBundleUpdateServiceLaunchingHandler, IParallelBundleUpdateServiceLaunchingHandler
{
	public AppDelegate Delegate;

	public ParallelBundleUpdateService ParallelBundleUpdateService { get; set; }

	/// <summary>
	/// These public flags are set to true by the matching callbacks and never cleared here.
	/// </summary>
	public bool OnEnterGame;
	public bool OnSetupComplete;
	
	#region IParallelBundleUpdateServiceLaunchingHandler

	void IParallelBundleUpdateServiceLaunchingHandler.Init()
	{
		EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Init");

		var appID = "YOUR_UPDATE_SERVICE_APP_ID";
		// HD textures are requested only when the UI atlas scale is Hd, and any other scale asks
		// for Standard. The version hash is the bundle version in lowercase, and minor versions
		// are ignored.
		var settings = new CheckForUpdateSettings()
		{
			Platform			= GetCurrentPlatform(),
			TextureQuality		= QualityManager.uiAtlasScale != UIAtlasScale.Hd ? EvdaFen.WebService.BundleUpdateService.TextureQuality.Standard : EvdaFen.WebService.BundleUpdateService.TextureQuality.HD,
			ImageQuality		= EvdaFen.WebService.BundleUpdateService.ImageQuality._2x,
			VersionHash			= LoaderDebugSettings.CurrentSettings.BundleVersion.ToString().ToLower(),
			IgnoreMinorVersion	= true
		};
		var cleanDir = default(string);

		this.ApplySettings(appID, settings, cleanDir, false);
	}
	void IParallelBundleUpdateServiceLaunchingHandler.OnInitialDownloadStart()
	{
	}
	void IParallelBundleUpdateServiceLaunchingHandler.OnInitialDownloadFailure()
	{
	}
	void IParallelBundleUpdateServiceLaunchingHandler.OnInitialDownloadComplete()
	{
	}

	void IParallelBundleUpdateServiceLaunchingHandler.OnNotEnoughContentToProceedAndNoInternetConnection()
	{
	}
	void IParallelBundleUpdateServiceLaunchingHandler.OnEnterGame()
	{
		// From this point the service can be resolved through Mvx as IParallelBundleUpdateService.
		Mvx.RegisterSingleton(ParallelBundleUpdateService as IParallelBundleUpdateService);
		
		OnEnterGame = true;
	}
	
	#endregion // IParallelBundleUpdateServiceLaunchingHandler

	#region IBundleUpdateServiceLaunchingHandler

	void IBundleUpdateServiceLaunchingHandler.OnSetupStart()
	{
	}
	void IBundleUpdateServiceLaunchingHandler.OnSetupFailure()
	{
	}
	void IBundleUpdateServiceLaunchingHandler.OnSetupComplete()
	{
		// The update check is chained from setup completion, so it never runs before setup has
		// succeeded.
		OnSetupComplete = true;

		ParallelBundleUpdateService.TryCheckForUpdate();
	}

	void IBundleUpdateServiceLaunchingHandler.OnCheckForUpdateStart()
	{
	}
	void IBundleUpdateServiceLaunchingHandler.OnCheckForUpdateFailure()
	{
	}
	void IBundleUpdateServiceLaunchingHandler.OnCheckForUpdateComplete()
	{
	}

	#endregion // IBundleUpdateServiceLaunchingHandler

	private void Start()
	{
		ParallelBundleUpdateServiceThreadManager.Instantiate();
		(this as IParallelBundleUpdateServiceLaunchingHandler).Init();
		// Start dereferences ParallelBundleUpdateService right after Init, so the property must be
		// set by then. The handler is attached before SetupAsync so that events raised during
		// setup are forwarded too. The StatisticsCollector is resolved at each event, and the
		// current timestamp is added.
		ParallelBundleUpdateService.StatisticsCollector.LogEvent += (eventName, param) =>
		{
			Mvx.Resolve<StatisticsCollector>().LogEvent(eventName, param, addCurrentTimestamp: true);
		};
		ParallelBundleUpdateService.SetupAsync();
	}

	private void Update()
	{
	}

	/// <summary>
	/// Amazon builds report the Google platform, so both request the same update settings. Every
	/// other platform is returned unchanged.
	/// </summary>
	private static BuildPlatform.Platform GetCurrentPlatform()
	{
		var platform = BuildPlatform.GetCurrentPlatform(returnBaseAmazonPlatform:true);

		if (platform == BuildPlatform.Platform.amz)
		{
			platform = BuildPlatform.Platform.ggl;
		}

		return platform;
	}
}
