/*
 * Starts up and shuts down the app around Unity's lifecycle events. Awake logs platform paths in
 * debug builds, keeps the screen awake, sets up DOTween and registers one details entry per
 * ApplicationSkin. Start then initializes MvvmCross, logs the launch, cancels scheduled
 * notifications, starts the app and subscribes to the reset and restart messages. Reset and
 * restart both freeze time, publish a pause message, close the database, clear web caches, destroy
 * every GameObject and singleton and reload the current level; reset also wipes preferences and
 * removes the database. Pause saves user data and schedules notifications, resume recalculates
 * game time, and quit does both the pause work and the shutdown.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using BrineTor.Messages;
using BrineTor.Services;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Unity.Platform;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using EvdaFen;
using EvdaFen.Simulation;
using EvdaFen.Net.Datamodel;
using EvdaFen.WebService;
using EvdaFen.IO;
using EvdaFen.Net;
using EvdaFen.Diagnostics;
using static Harness;
using Cirrious.MvvmCross.Platform;
using Cirrious.CrossCore.Core;
using DG.Tweening;

[Serializable]
public class FlurryInfo 
{
    public string AppKey;
}

[Serializable]
public class PolljoyInfo 
{
    public string AppId;
}

[Serializable]
public class PluginInfo 
{
    public FlurryInfo FlurryInfo;
    public PolljoyInfo PolljoyInfo;
}

[Serializable]
public class EvdaFenApplicationDetails : ApplicationDetails 
{
    public string AndroidIapKey;
    public PluginInfo IosPluginInfo;
    public PluginInfo AndroidPluginInfo;
    public PluginInfo AmazonPluginInfo;

    /// <summary>
    /// Hides the base property with a direct cast, which throws InvalidCastException if the current
    /// details object is not this subclass.
    /// </summary>
    public static new EvdaFenApplicationDetails CurrentDetails 
    {
        get { return (EvdaFenApplicationDetails) ApplicationDetails.CurrentDetails; }
    }

    /// <summary>
    /// Reads from AndroidPluginInfo; the iOS and Amazon entries are not used by this property or by
    /// PolljoyInfo.
    /// </summary>
    public FlurryInfo FlurryInfo 
    {
        get { return AndroidPluginInfo.FlurryInfo; }
    }

    public PolljoyInfo PolljoyInfo {
        get { return AndroidPluginInfo.PolljoyInfo; }
    }
}

public class AppDelegate : ApplicationDelegate, IMvxApplicationDelegate
{
    // Inspector Settings
    public ApplicationSkin ApplicationSkin;
    /// <summary>
    /// Indexed by the integer value of ApplicationSkin, so array order must follow the enum. A skin
    /// whose value is 2 needs at least three entries, otherwise the lookup throws
    /// IndexOutOfRangeException.
    /// </summary>
    public EvdaFenApplicationDetails[] ApplicationDetailsSettings;
    
    private Setup setup;
    private IMvxMessenger _messenger;
    private MvxSubscriptionToken _resetGameToken;
    private MvxSubscriptionToken _restartGameToken;


    public override ApplicationDetails CurrentApplicationDetails 
    {
        get { return ApplicationDetailsSettings[(int) ApplicationSkin]; }
    }

    protected override void Awake () {
        base.Awake();
        if(Debug.isDebugBuild){
            Debug.Log("platform = " + Application.platform);           
            Debug.Log("dataPath = " + Application.dataPath);
            Debug.Log("persistentDataPath = " + Application.persistentDataPath);
            Debug.Log("temporaryCachePath = " + Application.temporaryCachePath);
            Debug.Log("streamingAssetsPath = " + Application.streamingAssetsPath);
            Debug.Log("targetFrameRate = " + Application.targetFrameRate);
        }
        
        // Do NOT let the device go standby!
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        // DOTween
        DOTween.Init(true, true, LogBehaviour.Verbose).SetCapacity(2000, 100);
        
        // Initialize Simulation
        foreach(ApplicationSkin skin in Enum.GetValues(typeof(ApplicationSkin))) {
            // Skins that are already registered keep their existing entry, so running Awake again
            // adds no duplicates.
            if(ApplicationDetails.Has(skin) == false) {
                ApplicationDetails.Add(skin, ApplicationDetailsSettings[(int)skin]);
            }
        }
    }

    protected override void Start () {
        base.Start();
        SecondaryStart();
    }

    public void SecondaryStart () {

        // Initialize MvvmCross
        setup = new Setup(this);
        // Setup must be initialized before any of the Mvx.Resolve calls below. OnResume checks
        // this state before it resolves anything.
        setup.Initialize();
                
        // Log application launch and resume
        Mvx.Resolve<StatisticsCollector>().LogApplicationLaunched(null, null);
        Mvx.Resolve<StatisticsService>().LogAppLaunchResume();
        
        // Reset game notifications
        Mvx.Resolve<MgrScheduledNotificationService>().CancelNotifications();
        
        // Run Main Activity
        IMvxAppStart start = Mvx.Resolve<IMvxAppStart>();
        start.Start();

        // Subscribe Events
        _messenger = Mvx.Resolve<IMvxMessenger>();
        // The tokens are kept in fields because each handler unsubscribes with its own token
        // before acting.
        _resetGameToken = _messenger.SubscribeOnMainThread<ResetGameMessage>(OnResetGame);
        _restartGameToken = _messenger.SubscribeOnMainThread<RestartGameMessage>(OnRestartGame);
    }
    
    // The reason why Reset Game and Restart Game seperately rather than with enum is because there
    // will be more game states added and we can add the code somewhere into one of the handles
    // without rewriting a lot of stuff.
    private void OnResetGame (ResetGameMessage message) {    
        // Unsubscribing first means this handler runs at most once per subscription, even if
        // another reset message arrives during teardown.
        _messenger.Unsubscribe<ResetGameMessage>(_resetGameToken );
        OnResetGame();
    }
    
    private void OnRestartGame (RestartGameMessage message) {
        _messenger.Unsubscribe<RestartGameMessage>(_restartGameToken);
        OnRestartGame();
    }
    
    private void OnResetGame () {
        // The current time scale is saved and then set to zero so scaled-time behaviour stops
        // during teardown. It is restored once the level reload has been requested.
        float scale = Time.timeScale;
        Time.timeScale = 0f;
        
        // Notify all objects/services that are listening to shutdown
        GameTime.Reset();
        _messenger.Publish(new ApplicationPauseMessage(this));
        
        // Delete Preferences
        Preferences.Instance.DeleteAll();
        Preferences.Instance.Save();
        
        // Close Database
        Database db;
        // The database is removed only when one is registered, and it is disconnected first if
        // still connected. Restart skips the removal and keeps the file.
        if (Mvx.TryResolve<Database>(out db)) {
            if(db.IsConnected) {
                db.Disconnect();
            }
            db.Remove();
        }
        
        // Clear all webservices thats cached
        DataModelRequest.ResetCache();
        HttpRequestControl.Reset();
        HttpRequest.Reset();
        BundleUpdateService<ParallelBundleUpdateService>.Reset();

        // Remove All Gameobjects
        object[] list = GameObject.FindObjectsOfType(typeof(GameObject));
        // Includes this AppDelegate's own object. Unity defers Destroy to the end of the frame, so
        // the remaining steps of this method still run.
        foreach (object o in list) {
            Destroy((GameObject)o);
        }
        
        WorkerHarnessDictionary.Clear();
        GuestHarnessDictionary.Clear();
        
        // Dispose Singletons
        MvxSingleton.ClearAllSingletons();
        DOTween.Clear(true);
        
        // Reload Level/Game
        Application.LoadLevel(Application.loadedLevel);
        Time.timeScale = scale;
    }
    
    /// <summary>
    /// Differs from reset in two ways: it calls OnPause, which saves user data and schedules
    /// notifications, and it keeps preferences and the database file.
    /// </summary>
    private void OnRestartGame () {
        float scale = Time.timeScale;
        Time.timeScale = 0f;
        
        // Notify all objects/services that are listening to shutdown
        OnPause();
        _messenger.Publish(new ApplicationPauseMessage(this));
        
        // Close Database
        Database db;
        // The && short-circuits, so IsConnected is read only when a database was resolved.
        if (Mvx.TryResolve<Database>(out db) && db.IsConnected) {
            db.Disconnect();
        }
        
        // Clear all webservices thats cached
        DataModelRequest.ResetCache();
        HttpRequestControl.Reset();
        HttpRequest.Reset();
        BundleUpdateService<ParallelBundleUpdateService>.Reset();

        // Remove All Gameobjects
        object[] list = GameObject.FindObjectsOfType(typeof(GameObject));
        foreach (object o in list) {
            Destroy((GameObject)o);
        }
        
        WorkerHarnessDictionary.Clear();
        GuestHarnessDictionary.Clear();
        
        // Dispose Singletons
        MvxSingleton.ClearAllSingletons();
        DOTween.Clear(true);
        
        // Reload Level/Game
        Application.LoadLevel(Application.loadedLevel);
        Time.timeScale = scale;
    }

    ////////////////////////////
    /// Refresh System
    ////////////////////////////
    protected override void OnApplicationFocus (bool focusStatus) {
        // We want to test internet connection when the game is effectively on
        if(focusStatus){
            // Runs only when focus is gained; losing focus does nothing here.
            HttpRequest.TestInternetConnection();
        }
    }
            
    ////////////////////////////
    /// Pausing System
    ////////////////////////////
    protected override void OnApplicationPause (bool pause) {
        base.OnApplicationPause(pause);
        
        // On pause, listeners are told before OnPause saves data. On resume, OnResume restores
        // game time before listeners hear about it. _messenger stays null until SecondaryStart has
        // run.
        if (pause) {
            if(_messenger != null) {
                _messenger.Publish(new ApplicationPauseMessage(this));
            }
            
            OnPause();
        }
        else{
            OnResume();
            if(_messenger != null) {
                _messenger.Publish(new ApplicationResumeMessage(this));
            }
        }
    }
    
    private void OnPause () {
        UserDataService userDataService;
        // TryResolve leaves userDataService null on failure, and the analytics step below checks
        // for that again.
        if (Mvx.TryResolve<UserDataService>(out userDataService))
        {
            // Make sure the game has been calculated.
            if(GameTime.Calculated){
                userDataService.UpdateSignOutTime();
            }
            userDataService.CommitDatabase();
        }
        
        // Reset epoch timestamps
        GameTime.Reset();
                    
        // Notify Pause
        if (userDataService != null) {
            userDataService.GoogleAnalytics.LogScreen("OnPause");
        }

        // Schedule game notifications (cancelled again at the next start)
        MgrScheduledNotificationService notificationService;
        if (Mvx.TryResolve<MgrScheduledNotificationService>(out notificationService)) {
            notificationService.ScheduleNotifications();
        }
    }
    
    private void OnResume () {
        UserDataService userDataService;
        // Skips resume handling until MvvmCross setup has finished, for example when a resume
        // event arrives before SecondaryStart.
        if(setup == null || setup.State != MvxSetup.MvxSetupState.Initialized) {
            return;
        }
        
        if (Mvx.TryResolve<UserDataService>(out userDataService))
        {
            // Both calls span from the saved sign-out time to the local DateTime.Now. A sign-out
            // at 10:00 with a resume at 10:30 covers 30 minutes.
            userDataService.ResumeUpdateGameTime(userDataService.GetSignOutTime(), DateTime.Now);
            
            GameTime.Calculate(userDataService.UserDataObject.GameTime, userDataService.GetSignOutTime(), DateTime.Now);
            userDataService.ResumeUpdateProgressElaspedTime();
            
            // Notify Resume
            userDataService.GoogleAnalytics.LogScreen("OnResume");
        }
    }
    
    ////////////////////////////
    /// Quit System
    ////////////////////////////
    protected override void OnApplicationQuit () {
        base.OnApplicationQuit();
        
        // Log Quitting Game
        if(_messenger != null) {
            _messenger.Publish(new ApplicationQuitMessage(this));
        }
        
        // Runs before the database is closed, because OnPause commits through the user data
        // service.
        OnPause();
        
        // Close Database
        Database db;
        if (Mvx.TryResolve<Database>(out db) && db.IsConnected) {
            db.Disconnect();
        }
        
        // Clear all webservices thats cached
        DataModelRequest.ResetCache();
        HttpRequestControl.Reset();
        HttpRequest.Reset();
        BundleUpdateService<ParallelBundleUpdateService>.Reset();
        
        // Dispose Singletons
        MvxSingleton.ClearAllSingletons();
        DOTween.Clear(true);
    }
}
