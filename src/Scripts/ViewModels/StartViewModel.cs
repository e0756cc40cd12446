/*
 * Runs the start screen of the game. It configures and starts a parallel bundle update service,
 * receives its launch callbacks, and turns them into progress updates, alert panels and finally
 * the hand-off to the game's view models. Init builds a weighted ProgressReport from the tasks
 * table, reads the previously stored app version, starts the update service and registers it in
 * the Mvx container. Several callbacks queue their work on the main thread through
 * UIThreadDispatcher. Each progress coroutine is tracked in a TaskNode field so it is added once
 * and removed when its phase ends. OnEnterGame queues StartGame, which prepares the database and
 * user data and opens the game view models, and StartCommand then moves on to the HUD.
 */
#define EVDAFEN_DEBUG_TRACE
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.Sound;
using Cirrious.MvvmCross.Plugins.UserInteraction;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using EvdaFen.Diagnostics;
using EvdaFen.IO;
using EvdaFen.Loader;
using EvdaFen.MvvmCross.ViewModels;
using EvdaFen.Net;
using EvdaFen.Threading;
using EvdaFen.WebService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using BrineTor.Messages;
using BrineTor.Services;
using BrineTor.Utils;
using BrineTor.InteractEffect;
using Cirrious.CrossCore.Converters;
using DG.Tweening.Core;
using UnityEngine;

/// <summary>
/// Implements both launching handler interfaces so the update service can call back into this view
/// model at each setup, update-check, download and enter-game stage.
/// </summary>
public class StartViewModel : BaseViewModel, IBundleUpdateServiceLaunchingHandler, IParallelBundleUpdateServiceLaunchingHandler {
    /// <summary>
    /// Selects what DoConfirm does when the shared alert panel's confirm button is pressed.
    /// </summary>
    public enum AlertType {
        Network,
        ForceUpdateMessage
    }

    public delegate void Callback();

    private string _ApplicationVersion;
    private string _BuildVersion;
    private string _VersionText;
    private bool _ShowAlertPanel;
    private string _ConfirmButtonText;
    private string _AlertText;
    private bool _IsFirstLaunch;
    private List<string> _levelBundleList = new List<string>();
    MvxSubscriptionToken _onButtonClickedToken;
    /// <summary>
    /// Run by DoConfirm after a successful connection test. ShowNetworkErrorPanel sets it only when
    /// it is given a non-null callback.
    /// </summary>
    public Callback NetworkResumeCallback;

    /// <summary>
    /// Parsed from the stored "bus_last_app_version" preference. It is passed to the database
    /// upgrade and to the tutorial and achievement checks in StartGame.
    /// </summary>
    private IList<int> _previousVersion;
    private int _previousMajorVersion;
    private int _previousMinorVersion;
    private int _previousContentVersion;

    /// <summary>
    /// Each entry pairs a process key with a Percentage share and a display message for
    /// ProgressReport. The Process strings are the keys that the Report(process, value) calls and
    /// ContainTask match against, so a renamed key no longer receives progress.
    /// </summary>
    private ProgressReportTask[] tasks = new ProgressReportTask[] {
        new ProgressReportTask() { Process = "SetupBundles", Percentage = 0.3f, Message = "Checking Data..." },
        new ProgressReportTask() { Process = "CheckBundles", Percentage = 0.2f, Message = "Checking Data..." },
		new ProgressReportTask() { Process = "DownloadBundles", Percentage = 0.1f, Message = "Downloading Data..." },
		new ProgressReportTask() { Process = "UserDataServicePreload", Percentage = 0.2f, Message = "Loading Data..." },
        new ProgressReportTask() { Process = "UserTileGroupList", Percentage = 0.1f, Message = "Loading Data..." },
        new ProgressReportTask() { Process = "UserStructureList", Percentage = 0.1f, Message = "Loading Data..." },
        new ProgressReportTask() { Process = "UserCharacterList", Percentage = 0.1f, Message = "Loading Data..." },
    };

    private bool _LoadedTileGroup;
    private bool _LoadedStructure;
    public bool _LoadedCharacter;
    /// <summary>
    /// Invoked by the LoadedTileGroup setter without a null check, so it must be assigned before
    /// LoadedTileGroup is set to true.
    /// </summary>
    public Action OnTileGroupLoaded;
    public Action OnStructureLoaded;

    private ICommand _startCommand;

    private ICommand _ConfirmButtonCommand;

    public ParallelBundleUpdateService ParallelBundleUpdateService { get; set; }

    /// <summary>
    /// Builds the update-check settings: the platform from GetCurrentPlatform, fixed hd texture and
    /// 2x image quality, the configured bundle version lowercased as the hash, and minor versions
    /// ignored. Public Init calls it before SetupAsync starts the service.
    /// </summary>
    void IParallelBundleUpdateServiceLaunchingHandler.Init() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Init");
        var updateServiceName = "Elvoria_Domain_Model_Evnetix_UpdateService";
        var settings = new CheckForUpdateSettings {
            Platform = GetCurrentPlatform(),
            TextureQuality = BundleUpdateService.TextureQuality.hd,
            ImageQuality = BundleUpdateService.ImageQuality._2x,
            VersionHash = LoaderDebugSettings.CurrentSettings.BundleVersion.ToString().ToLower(),
            IgnoreMinorVersion = true
        };
        string bundleUrl = null;
        this.ApplySettings(updateServiceName, settings, bundleUrl, false);
    }

    /// <summary>
    /// ProgressReport is created first because OnProgressMessage and the progress coroutines all
    /// report into it.
    /// </summary>
    public void Init() {
        ProgressReport = new ProgressReport(tasks);
        ProgressReport.TaskCompleted += OnTaskCompleted;

        var previousAppVersion = Preferences.Instance.GetString("bus_last_app_version");
        if (!string.IsNullOrEmpty(previousAppVersion)) {
            // Drops any suffix that starts at the first '@' or '#', so a stored "1.2.3@45" becomes
            // "1.2.3" before it is parsed.
            var index = previousAppVersion.IndexOfAny(new[] { '@', '#' });
            if (index != -1) {
                previousAppVersion = previousAppVersion.Substring(0, index);
            }
        }
        // The parsed list is read at indices 0 to 2, so it must hold at least three parts.
        _previousVersion = ApplicationDetails.GetApplicationVersion(previousAppVersion);
        _previousMajorVersion = _previousVersion[0];
        _previousMinorVersion = _previousVersion[1];
        _previousContentVersion = _previousVersion[2];

        ApplicationVersion = ApplicationDetails.CurrentDetails.ApplicationVersion;
        BuildVersion = ApplicationDetails.CurrentDetails.BuildVersion;
        // A debug build with version "1.2.3" and build "45" shows "Version 1.2.3" and "#45" on a
        // second line. Other builds show only "Version 1.2.3".
        VersionText = UnityEngine.Debug.isDebugBuild ? string.Format("Version {0}\n#{1}", ApplicationVersion, BuildVersion) : string.Format("Version {0}", ApplicationVersion);

        Subscribe<ProgressMessage>(OnProgressMessage);

        ((IParallelBundleUpdateServiceLaunchingHandler) this).Init();
        // Started only after the handler's Init has prepared the update settings.
        ParallelBundleUpdateService.SetupAsync();

        // Forwards the service's statistics events to the StatisticsCollector. The collector is
        // resolved again on every event.
        ParallelBundleUpdateService.StatisticsCollector.LogEvent +=
            delegate(string eventName, Dictionary<string, object> param) {
                Mvx.Resolve<StatisticsCollector>().LogEvent(eventName, param, true);
            };

        // Registered as a singleton so other code resolving IParallelBundleUpdateService gets this
        // same instance.
        Mvx.RegisterSingleton<IParallelBundleUpdateService>(ParallelBundleUpdateService);
    }

    /// <summary>
    /// Each volume defaults to 1 when no preference is stored. Nothing is applied if no IMvxSound
    /// is registered.
    /// </summary>
    public void InitSound() {
        var musicVolume = Preferences.Instance.GetFloat("MusicVolume", 1f);
        var sfxVolume = Preferences.Instance.GetFloat("SFXVolume", 1f);
        var voiceVolume = Preferences.Instance.GetFloat("VoiceVolume", 1f);

        IMvxSound sound;
        if (Mvx.TryResolve(out sound)) {
            sound.PlayMusicPlaylist();
            sound.MusicVolume = musicVolume;
            // The AudioSource under "AudioController" is also set directly. It is disabled when
            // the music volume is 0 or less.
            var go = GameObject.Find("AudioController");
            if (go != null) {
                var source = go.GetComponentInChildren<AudioSource>();
                if (source != null) {
                    source.enabled = musicVolume > 0;
                    source.volume = musicVolume;
                }
            }
            sound.SFXVolume = sfxVolume;
            sound.VoiceVolume = voiceVolume;
        }
    }

    public string ApplicationVersion {
        get { return _ApplicationVersion; }
        set {
            _ApplicationVersion = value;
            RaisePropertyChanged(() => ApplicationVersion);
        }
    }

    public string BuildVersion {
        get { return _BuildVersion; }
        set {
            _BuildVersion = value;
            RaisePropertyChanged(() => BuildVersion);
        }
    }

    public string VersionText {
        get { return _VersionText; }
        set {
            _VersionText = value;
            RaisePropertyChanged(() => VersionText);
        }
    }

    public AlertType CurrentAlertType { get; set; }

    public bool ShowAlertPanel {
        get { return _ShowAlertPanel; }
        set {
            _ShowAlertPanel = value;
            RaisePropertyChanged(() => ShowAlertPanel);
        }
    }

    public string ConfirmButtonText {
        get { return _ConfirmButtonText; }
        set {
            _ConfirmButtonText = value;
            RaisePropertyChanged(() => ConfirmButtonText);
        }
    }

    public string AlertText {
        get { return _AlertText; }
        set {
            _AlertText = value;
            RaisePropertyChanged(() => AlertText);
        }
    }

    public bool IsFirstLaunch {
        get { return _IsFirstLaunch; }
        set {
            _IsFirstLaunch = value;
            RaisePropertyChanged(() => IsFirstLaunch);
        }
    }

    /// <summary>
    /// The callback fires only when true is assigned, and before the field and PropertyChanged are
    /// updated. Assigning true twice fires it twice.
    /// </summary>
    public bool LoadedTileGroup {
        get { return _LoadedTileGroup; }
        set {
            if (value) {
                OnTileGroupLoaded();
            }
            _LoadedTileGroup = value;
            RaisePropertyChanged(() => LoadedTileGroup);
        }
    }

    /// <summary>
    /// Works like LoadedTileGroup, but with OnStructureLoaded, which must also be assigned before
    /// true is set.
    /// </summary>
    public bool LoadedStructure {
        get { return _LoadedStructure; }
        set {
            if (value) {
                OnStructureLoaded();
            }
            _LoadedStructure = value;
            RaisePropertyChanged(() => LoadedStructure);
        }
    }

    public bool LoadedCharacter {
        get { return _LoadedCharacter; }
        set {
            _LoadedCharacter = value;
            RaisePropertyChanged(() => LoadedCharacter);
        }
    }

    public ProgressReport ProgressReport { get; private set; }

    private UIThreadDispatcher.TaskNode _showSetupProgress;
    private UIThreadDispatcher.TaskNode _showCheckForUpdateProgress;
    private UIThreadDispatcher.TaskNode _showInitialDownloadProgress;
    private BundleDownloadProgress _levelBundleDownloadProgress;

    /// <summary>
    /// Enqueues a new coroutine only when the node is null. A repeated start callback therefore
    /// only logs a warning and does not start a second progress loop for the same phase.
    /// </summary>
    private void EnqueueOnMainThread(string method, Func<IEnumerator> task, ref UIThreadDispatcher.TaskNode taskNode) {
        if (taskNode == null) {
            EvdaFenDebugTrace.TaggedTrace(GetType().Name, "{0} add task", method);
            taskNode = UIThreadDispatcher.Instance.EnqueueOnMainThread(task());
        } else {
            EvdaFenDebugTrace.TaggedWarning(GetType().Name, "{0} task already exists", method);
        }
    }

    /// <summary>
    /// Clears the node even when removal reports failure, so a later start callback can enqueue the
    /// phase again.
    /// </summary>
    private void RemoveTaskFromMainThread(string method, ref UIThreadDispatcher.TaskNode taskNode) {
        if (taskNode != null) {
            var success = UIThreadDispatcher.Instance.RemoveTaskFromMainThread(taskNode);
            EvdaFenDebugTrace.TaggedTrace(GetType().Name, "{0} remove task={1}", method, success);
            taskNode = null;
        }
    }

    void IBundleUpdateServiceLaunchingHandler.OnSetupStart() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnSetupStart");
        EnqueueOnMainThread("OnSetupStart", ShowSetupProgress, ref _showSetupProgress);
    }

    /// <summary>
    /// The progress loop is stopped before the alert is shown. Dismissing that alert quits the
    /// application through ConfirmSetupError.
    /// </summary>
    void IBundleUpdateServiceLaunchingHandler.OnSetupFailure() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnSetupFailure");
        UIThreadDispatcher.Instance.EnqueueOnMainThread(() => {
            RemoveTaskFromMainThread("OnSetupFailure", ref _showSetupProgress);
            ConfirmSetupError();
        });
    }

    /// <summary>
    /// This is where setup hands over to the update check: TryCheckForUpdate is issued only after
    /// setup reports completion.
    /// </summary>
    void IBundleUpdateServiceLaunchingHandler.OnSetupComplete() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnSetupComplete");
        UIThreadDispatcher.Instance.EnqueueOnMainThread(() => {
            RemoveTaskFromMainThread("OnSetupComplete", ref _showSetupProgress);
            ParallelBundleUpdateService.TryCheckForUpdate();
        });
    }

    void IBundleUpdateServiceLaunchingHandler.OnCheckForUpdateStart() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnCheckForUpdateStart");
        EnqueueOnMainThread("OnCheckForUpdateStart", ShowCheckForUpdateProgress, ref _showCheckForUpdateProgress);
    }

    /// <summary>
    /// Retries at once and also installs the retry as the resume callback. A confirm, or a
    /// returning connection, retries again.
    /// </summary>
    void IBundleUpdateServiceLaunchingHandler.OnCheckForUpdateFailure() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnCheckForUpdateFailure");
        ParallelBundleUpdateService.RetryCheckForUpdate();
        ShowNetworkErrorPanel(() => {
            ParallelBundleUpdateService.RetryCheckForUpdate();
        });
    }

    void IBundleUpdateServiceLaunchingHandler.OnCheckForUpdateComplete() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnCheckForUpdateComplete");
        UIThreadDispatcher.Instance.EnqueueOnMainThread(() => {
            RemoveTaskFromMainThread("OnCheckForUpdateComplete", ref _showCheckForUpdateProgress);
        });
    }

    void IParallelBundleUpdateServiceLaunchingHandler.OnInitialDownloadStart() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnInitialDownloadStart");
        Debug.Log("OnInitialDownloadStart");
        EnqueueOnMainThread("OnInitialDownloadStart", ShowInitialDownloadProgress, ref _showInitialDownloadProgress);
    }

    /// <summary>
    /// No callback is passed, so no connection-available subscription is added. The panel closes
    /// only when the user confirms and the connection test passes.
    /// </summary>
    void IParallelBundleUpdateServiceLaunchingHandler.OnInitialDownloadFailure() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnInitialDownloadFailure");
        ShowNetworkErrorPanel(null);
    }

    void IParallelBundleUpdateServiceLaunchingHandler.OnInitialDownloadComplete() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnInitialDownloadComplete");
        UIThreadDispatcher.Instance.EnqueueOnMainThread(() => {
            RemoveTaskFromMainThread("OnInitialDownloadComplete", ref _showInitialDownloadProgress);
        });
    }

    /// <summary>
    /// Retries the update check once connectivity is confirmed, the same path as a failed update
    /// check.
    /// </summary>
    void IParallelBundleUpdateServiceLaunchingHandler.OnNotEnoughContentToProceedAndNoInternetConnection() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnNotEnoughContentToProceedAndNoInternetConnection");
        ShowNetworkErrorPanel(() => {
            ParallelBundleUpdateService.RetryCheckForUpdate();
        });
    }

    /// <summary>
    /// StartGame() is an iterator, so its body runs later on the dispatcher. The catch blocks here
    /// only see exceptions raised while queuing, and they rethrow after logging.
    /// </summary>
    void IParallelBundleUpdateServiceLaunchingHandler.OnEnterGame() {
        try {
            EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnEnterGame");
            UIThreadDispatcher.Instance.EnqueueOnMainThread(() => {
                RemoveTaskFromMainThread("OnEnterGame", ref _showInitialDownloadProgress);
            });
            UIThreadDispatcher.Instance.EnqueueOnMainThread(StartGame());
        } catch (FileNotFoundException fnfe) {
            EvdaFenDebugTrace.TaggedError(GetType().Name, fnfe.ToString());
            throw;
        } catch (Exception e) {
            EvdaFenDebugTrace.TaggedError(GetType().Name, e.ToString());
            throw;
        }
    }

    /// <summary>
    /// Statistics logging for a finished weighted task is marshalled to the main thread.
    /// </summary>
    private void OnTaskCompleted(ProgressReportTask task) {
        InvokeOnMainThread(() => {
            StatisticsService.LogLoadComplete(task.Process);
        });
    }

    /// <summary>
    /// Messages for processes not listed in tasks are ignored. OverAll messages report against the
    /// whole report rather than a single task.
    /// </summary>
    private void OnProgressMessage(ProgressMessage message) {
        if (!ContainTask(message.Process)) {
            return;
        }

        if (message.OverAll) {
            ProgressReport.Report(message.Progress);
        } else {
            ProgressReport.Report(message.Process, message.Progress);
        }
    }

    /// <summary>
    /// Linear scan with ordinal, case-sensitive string comparison.
    /// </summary>
    private bool ContainTask(string process) {
        foreach (var task in tasks) {
            if (task.Process.Equals(process)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The database is connected and upgraded from the previous version before any user data
    /// service is created.
    /// </summary>
    private IEnumerator StartGame() {
        var database = Mvx.Resolve<Database>();
        database.Connect();
        database.Upgrade(_previousVersion);

        var interactEffect = LoadInteractEffect();
        var userDataService = LoadUserDataService();
        UserDataService.CheckConfig();

        // With a forced update the alert is shown in ForceUpdateMessage mode. If no close button
        // is allowed, the coroutine ends here and the game is never entered. Otherwise loading
        // continues with the alert still visible.
        if (UserDataService.ForceUpdate) {
            CurrentAlertType = AlertType.ForceUpdateMessage;
            AlertText = UserDataService.ForceUpdateMessage;
            ConfirmButtonText = "Go";
            ShowAlertPanel = true;
            if (!UserDataService.ShowCloseButton) {
                yield break;
            }
        }

        UserDataService.CheckUserDatabase();

        // Each value from PreloadAsync is unboxed to float as the preload progress. A value of
        // another type would throw InvalidCastException. The loop yields once per preload step.
        var iter = UserDataService.PreloadAsync().GetEnumerator();
        while (iter.MoveNext()) {
            ProgressReport.Report("UserDataServicePreload", (float) iter.Current);
            yield return 0;
        }

        //Log Player Type
        var eventAction = string.Empty;
        // The editor is logged as "Developer". Device builds are logged as "Cheat" or "Normal"
        // depending on the AllowCheat switch.
        if (Application.isEditor) {
            eventAction = "Developer";
        } else {
            eventAction = FeatureSwitch.CurrentSettings.AllowCheat ? "Cheat" : "Normal";
        }
        UserDataService.GoogleAnalytics.LogEvent("PlayerType", eventAction, "StartGame", 1L);

        IsFirstLaunch = userDataService.CheckInitGameInFirstLaunch();

        Mvx.TaggedTrace(GetType().Name, "Init game");
        userDataService.AddAllUserTutorial();
        // Game time is resumed for the span from the stored sign-out time to now.
        UserDataService.ResumeUpdateGameTime(userDataService.GetSignOutTime(), DateTime.Now);
        userDataService.CheckUserActionRecord();
        userDataService.UpdateAchievementProgress("login", "day", 0, false);

        EvdaFen.GameTime.Calculate(userDataService.UserDataObject.GameTime, userDataService.GetSignOutTime(), DateTime.Now);

        userDataService.CheckIncorrectUserCharacterAction();
        userDataService.CheckIncorrectUserStructureSpot();
        userDataService.RemovePreBuildStructure(false);
        userDataService.UpdatePetDesire();
        userDataService.UpdateAllUserFactorySlot();
        // These checks use the previous app version to adjust data saved by older versions.
        userDataService.CheckIncorrectUserTutorial(_previousVersion);
        userDataService.CheckUserAchievementProgress(_previousVersion);
        ShowViewModel<UserVehicleListViewModel>();
        ShowViewModel<DialogCharacterListViewModel>();
        ShowViewModel<UserStructureListViewModel>();
        ShowViewModel<UserCharacterListViewModel>();

        // The tile group view model is created and initialized here and passed as an instance,
        // unlike the view models above, which are shown by type.
        var tileGroupViewModel = new UserTileGroupListViewModel();
        tileGroupViewModel.Init();
        ShowViewModel(tileGroupViewModel);

        Mvx.TaggedTrace(GetType().Name, "Init game completed");
    }

    /// <summary>
    /// Creates the service and registers that instance as the container singleton before returning
    /// it.
    /// </summary>
    private UserDataService LoadUserDataService() {
        Mvx.TaggedTrace(GetType().Name, "Load UserDataService");
        var service = new UserDataService();
        Mvx.RegisterSingleton(service);
        Mvx.TaggedTrace(GetType().Name, "Load UserDataService completed");
        return service;
    }

    private InteractEffect LoadInteractEffect() {
        Mvx.TaggedTrace(GetType().Name, "Load InteractEffect");
        var effect = new InteractEffect();
        Mvx.RegisterSingleton(effect);
        Mvx.TaggedTrace(GetType().Name, "Load InteractEffect completed");
        return effect;
    }

    /// <summary>
    /// The progress object is fetched once and read on every pass, polling every 0.1 seconds. Once
    /// its State is Complete, 1 is reported and the loop ends. Otherwise it runs until
    /// OnSetupComplete or OnSetupFailure removes it.
    /// </summary>
    private IEnumerator ShowSetupProgress() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowSetupProgress");

        var currentProgress = ParallelBundleUpdateService.GetSetupProgress();
        while (true) {
            if (currentProgress.State == ProgressState.Complete) {
                ProgressReport.Report("SetupBundles", 1);
                break;
            }
            ProgressReport.Report("SetupBundles", currentProgress.Progress);
            yield return new ContinueAfterSeconds(0.1f);
        }
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowSetupProgress Completed");
    }

    /// <summary>
    /// Same polling pattern for the update check, reporting under "CheckBundles".
    /// OnCheckForUpdateComplete removes it.
    /// </summary>
    private IEnumerator ShowCheckForUpdateProgress() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowCheckForUpdateProgress");

        var currentProgress = ParallelBundleUpdateService.GetCheckForUpdateProgress();
        while (true) {
            if (currentProgress.State == ProgressState.Complete) {
                ProgressReport.Report("CheckBundles", 1);
                break;
            }
            ProgressReport.Report("CheckBundles", currentProgress.Progress);
            yield return new ContinueAfterSeconds(0.1f);
        }
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowCheckForUpdateProgress Completed");
    }

    /// <summary>
    /// When a callback is given, DoConfirm is also subscribed to the connection-available event, so
    /// the retry runs without a button press once the connection returns.
    /// </summary>
    private void ShowNetworkErrorPanel(Callback networkResumeCallback) {
        CurrentAlertType = AlertType.Network;
        if (networkResumeCallback != null) {
            NetworkResumeCallback = networkResumeCallback;
            HttpRequest.OnInternetConnectionAvailable += DoConfirm;
        }
        AlertText = "Please check your internet connection.";
        ConfirmButtonText = "Retry";
        ShowAlertPanel = true;
    }

    /// <summary>
    /// Created lazily once. The launching handler is detached first so the update service stops
    /// calling back into this view model before the HUD is shown.
    /// </summary>
    public ICommand StartCommand {
        get {
            return _startCommand ??
                   (_startCommand = new MvxCommand(() => {
                       ParallelBundleUpdateService.SetLaunchingHandler(null);
                       UserDataService.StartGameSpawnFetcherVehicle();
                       Clear();
                       StatisticsService.LogEnterGame();
                       ShowViewModel<HUDViewModel>();
                   }));
        }
    }

    public ICommand ConfirmButtonCommand {
        get {
            return _ConfirmButtonCommand ??
                   (_ConfirmButtonCommand = new MvxCommand(DoConfirm));
        }
    }

    /// <summary>
    /// In Network mode the connection subscription is removed first, so an automatic retry happens
    /// at most once. If the test fails, the panel stays open and the user must confirm again. In
    /// ForceUpdateMessage mode the store URL is opened and the panel stays visible.
    /// </summary>
    void DoConfirm() {
        switch (CurrentAlertType) {
            case AlertType.Network:
                HttpRequest.OnInternetConnectionAvailable -= DoConfirm;
                HttpRequest.TestInternetConnection();
                if (HttpRequest.IsInternetConnectionAvailable) {
                    ShowAlertPanel = false;
                    if (NetworkResumeCallback != null) {
                        NetworkResumeCallback();
                    }
                }
                break;
            case AlertType.ForceUpdateMessage:
                Application.OpenURL(UserDataService.StoreURL);
                break;
        }
    }

    /// <summary>
    /// Same polling as the other phases, reporting under "DownloadBundles". The updated-bundle
    /// progress is read only for the log line.
    /// </summary>
    private IEnumerator ShowInitialDownloadProgress() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowInitialDownloadProgress");

        var currentProgress = ParallelBundleUpdateService.GetInitialDownloadProgress();
        var updateBundleProgress = ParallelBundleUpdateService.GetUpdatedBundleProgress();
        while (true) {
            if (currentProgress.State == ProgressState.Complete) {
                ProgressReport.Report("DownloadBundles", 1);
                break;
            }
            Debug.Log(currentProgress.Progress + "::" + updateBundleProgress.Progress);
            ProgressReport.Report("DownloadBundles", currentProgress.Progress);
            yield return new ContinueAfterSeconds(0.1f);
        }

        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowInitialDownloadProgress Completed");
    }

    /// <summary>
    /// Reads _levelBundleDownloadProgress on each pass, so that field must be set before this
    /// coroutine runs.
    /// </summary>
    private IEnumerator ShowLevelDownloadProgress() {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowLevelDownloadProgress");
        while (true) {
            if (_levelBundleDownloadProgress.State == ProgressState.Complete) {
                ProgressReport.Report("DownloadLevelBundles", 1);
                break;
            }

            ProgressReport.Report("DownloadLevelBundles", _levelBundleDownloadProgress.Progress);
            yield return new ContinueAfterSeconds(0.1f);
        }

        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowLevelDownloadProgress Completed");
    }

    /// <summary>
    /// The only way out of this alert is ApplicationUtils.Quit, called once the alert is dismissed.
    /// </summary>
    private void ConfirmSetupError() {
        UserInteraction.ShowAlert<AlertView>(new Alert { Content = "Setup failed. The game will close, please start again." }, alert => {
            ApplicationUtils.Quit();
        });
    }

    /// <summary>
    /// Platform amz is replaced by ggl, so both request the same bundle platform.
    /// </summary>
    private static BuildPlatform.Platform GetCurrentPlatform() {
        var platform = BuildPlatform.GetCurrentPlatform(true);
        if (platform == BuildPlatform.Platform.amz)
            platform = BuildPlatform.Platform.ggl;
        return platform;
    }
}
