/*
 * Backs the game's heads-up display: it owns one view model per panel, opens a panel by assigning
 * it to SelectedItem, and keeps badges, counters and "ready" flags in step with UserDataService
 * events. The constructor builds the panels, then Init wires the service subscriptions, computes
 * the first indicator values, registers this instance as a singleton and starts the tutorial, so
 * Init must follow construction. The tutorial steps, the dialog queue and the level-up popup share
 * state: the _sequence camera tween gates tutorial input, and _autoPopupCountdown is counted down
 * by TickCallback. The remaining commands are audio options, support actions, purchase and failure
 * panels, and cheat controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;
using System.Windows.Interactivity;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Controllers;
using EvdaFen.IO;
using EvdaFen.Simulation;
using EvdaFen.CustomerService;
using BrineTor.Models;
using BrineTor.Services;
using BrineTor.Messages;
using BrineTor.Models.DB;
using BrineTor.ViewModels;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.UserInteraction;
using DG.Tweening;
using Cirrious.CrossCore.Core;
using System.IO;
using UnityEngine;

public class HUDViewModel : BaseViewModel
{
    /// <summary>
    /// Panel view models are created once in the constructor and reused; a panel is shown by
    /// assigning one of them to SelectedItem, and some are re-initialised with fresh data just
    /// before that.
    /// </summary>
    public AchievementPanelViewModel AchievementPanelViewModel;
    public AchievementPopupPanelViewModel AchievementPopupPanelViewModel;
    public BuildPanelViewModel BuildPanelViewModel;
    public StoragePanelViewModel StoragePanelViewModel;
    public BrineTor.ViewModels.FactoryPanelViewModel FactoryPanelViewModel;
    public UpgradePanelViewModel UpgradePanelViewModel;
    public BoostPanelViewModel BoostPanelViewModel;
    public TrainFetcherPanelViewModel TrainFetcherPanelViewModel;
    public SpecialWineFactoryPanelViewModel SpecialWineFactoryPanelViewModel;
    public SpecialWineDealerPanelViewModel SpecialWineDealerPanelViewModel;
    public SpecialWineStoragePanelViewModel SpecialWineStoragePanelViewModel;
    public SpecialWineRewardPanelViewModel SpecialWineRewardPanelViewModel;

    public BrineTor.ViewModels.FacilityPanelViewModel FacilityPanelViewModel;
    public OrderBoardPanelViewModel OrderBoardPanelViewModel;
    public AdventurePanelViewModel AdventurePanelViewModel;
    public RecipeBookPanelViewModel RecipeBookPanelViewModel;
    public BrineTor.ViewModels.GuestItemOrderPanelViewModel GuestItemOrderPanelViewModel;
    public BrineTor.ViewModels.PetItemOrderPanelViewModel PetItemOrderPanelViewModel;
    public UnlockTileGroupPanelViewModel UnlockTileGroupPanelViewModel;
    public LevelUpPanelViewModel LevelUpPanelViewModel;
    public TutorialAnimationPanelViewModel TutorialAnimationPanelViewModel;

    /// <summary>
    /// Only the achievement, build and storage panels are initialised here, the storage panel with
    /// the "storage" structure. The train fetcher panel receives its structure object here because
    /// Init and UpdateTrainIndicator read its StructureId. The other panels stay empty until the
    /// code that opens them calls their Init.
    /// </summary>
    public HUDViewModel()
    {
        AchievementPanelViewModel = new AchievementPanelViewModel();
        AchievementPanelViewModel.Init();
        AchievementPopupPanelViewModel = new AchievementPopupPanelViewModel();
        BuildPanelViewModel = new BuildPanelViewModel();
        BuildPanelViewModel.Init();

        StoragePanelViewModel = new StoragePanelViewModel();
        StoragePanelViewModel.Init(UserDataService.GetUserStructureObject("storage"));
        FactoryPanelViewModel = new BrineTor.ViewModels.FactoryPanelViewModel();

        AdventurePanelViewModel = new AdventurePanelViewModel();
        TrainFetcherPanelViewModel = new TrainFetcherPanelViewModel();
        TrainFetcherPanelViewModel.UserStructureObject = UserDataService.GetUserStructureObject("fetcher", "Train Station");

        SpecialWineFactoryPanelViewModel = new SpecialWineFactoryPanelViewModel();
        SpecialWineStoragePanelViewModel = new SpecialWineStoragePanelViewModel();
        SpecialWineDealerPanelViewModel = new SpecialWineDealerPanelViewModel();
        SpecialWineRewardPanelViewModel = new SpecialWineRewardPanelViewModel();
        FacilityPanelViewModel = new BrineTor.ViewModels.FacilityPanelViewModel();
        UpgradePanelViewModel = new UpgradePanelViewModel();
        BoostPanelViewModel = new BoostPanelViewModel();
        RecipeBookPanelViewModel = new RecipeBookPanelViewModel();
        GuestItemOrderPanelViewModel = new BrineTor.ViewModels.GuestItemOrderPanelViewModel();
        PetItemOrderPanelViewModel = new BrineTor.ViewModels.PetItemOrderPanelViewModel();
        LevelUpPanelViewModel = new LevelUpPanelViewModel();
        UnlockTileGroupPanelViewModel = new UnlockTileGroupPanelViewModel();
        OrderBoardPanelViewModel = new OrderBoardPanelViewModel();
        TutorialAnimationPanelViewModel = new TutorialAnimationPanelViewModel();
    }

    private List<DialogCharacterObject> _DialogCharacterObjectList;
    /// <summary>
    /// The dialog queue walked by ShowDialog and ContinueCommand. It stays null until ShowDialog
    /// runs, so DoContinue requires ShowDialog to have been called first.
    /// </summary>
    public List<DialogCharacterObject> DialogCharacterObjectList
    {
        get { return _DialogCharacterObjectList; }
        set { _DialogCharacterObjectList = value; RaisePropertyChanged(() => DialogCharacterObjectList); }
    }

    private DialogCharacterObject _CurrentDialogCharacterObject;
    /// <summary>
    /// The dialog entry on screen, or null once the queue has been walked past its end by
    /// DoContinue.
    /// </summary>
    public DialogCharacterObject CurrentDialogCharacterObject
    {
        get { return _CurrentDialogCharacterObject; }
        set { _CurrentDialogCharacterObject = value; RaisePropertyChanged(() => CurrentDialogCharacterObject); }
    }

    /// <summary>
    /// Replaces the queue and shows its first entry: UpdateDialogCharacter(1) skips zero items, so
    /// an empty list only logs a message.
    /// </summary>
    public void ShowDialog(List<DialogCharacterObject> dialogObjectList)
    {
        DialogCharacterObjectList = dialogObjectList;
        UpdateDialogCharacter(1);
    }

    /// <summary>
    /// The DialogOrder of the entry on screen. DoContinue compares it with the list length and asks
    /// for the next position, so this works only if the orders are 1, 2, 3… in list order.
    /// </summary>
    private int _currentDialogOrder;
    /// <summary>
    /// Picks the entry at the 1-based position dialogOrder with Skip(dialogOrder - 1). For a
    /// position past the end, FirstOrDefault gives null, the current entry is cleared and a message
    /// is logged. A found entry updates _currentDialogOrder and is published so the view can show
    /// the speaker.
    /// </summary>
    private void UpdateDialogCharacter(int dialogOrder)
    {
        CurrentDialogCharacterObject = DialogCharacterObjectList.Skip(dialogOrder - 1).FirstOrDefault();
        if (CurrentDialogCharacterObject != null)
        {
            _currentDialogOrder = CurrentDialogCharacterObject.DialogOrder;
            Publish(new ShowDialogCharacterMessage(this) { DialogCharacterObject = CurrentDialogCharacterObject });
        }
        else
        {
            Debug.Log(string.Format("cannot find dialog object with order {0}", dialogOrder));
        }
    }

    private ICommand _ContinueCommand;
    public ICommand ContinueCommand
    {
        get
        {
            if (_ContinueCommand == null)
                _ContinueCommand = new MvxCommand(DoContinue);
            return _ContinueCommand;
        }
    }
    /// <summary>
    /// Steps to the next dialog entry, or clears the current one after the last. With three entries
    /// ordered 1–3, pressing at order 2 shows position 3, and pressing at order 3 fails 3 &lt; 3
    /// and sets CurrentDialogCharacterObject to null.
    /// </summary>
    private void DoContinue()
    {
        if (_currentDialogOrder < DialogCharacterObjectList.Count)
        {
            UpdateDialogCharacter(_currentDialogOrder + 1);
        }
        else
        {
            CurrentDialogCharacterObject = null;
        }
    }

    private int _UserItemCount;
    /// <summary>
    /// Items shown in the storage popup. It is refreshed from the service only when the popup
    /// opens, and between refreshes it moves only through AddUserItemCount.
    /// </summary>
    public int UserItemCount
    {
        get { return _UserItemCount; }
        set { _UserItemCount = value; RaisePropertyChanged(() => UserItemCount); }
    }

    private int _StorageCount;
    public int StorageCount
    {
        get { return _StorageCount; }
        set { _StorageCount = value; RaisePropertyChanged(() => StorageCount); }
    }

    private float _ShowStorageContainerCountDown = 0;
    /// <summary>
    /// Game time at which the storage popup hides; UpdateShowStorageContainer compares it with
    /// UserDataService.CurrentGameTime.
    /// </summary>
    public float ShowStorageContainerCountDown
    {
        get { return _ShowStorageContainerCountDown; }
        set { _ShowStorageContainerCountDown = value; RaisePropertyChanged(() => ShowStorageContainerCountDown); }
    }

    private bool _ShowStorageContainer = false;
    /// <summary>
    /// The equality check keeps repeated hide or show calls from raising PropertyChanged again.
    /// </summary>
    public bool ShowStorageContainer
    {
        get { return _ShowStorageContainer; }
        set { if (_ShowStorageContainer == value) return; _ShowStorageContainer = value; RaisePropertyChanged(() => ShowStorageContainer); }
    }

    /// <summary>
    /// Hides the storage popup once game time has passed its deadline. TickCallback calls it on
    /// every tick, so the popup closes on the first tick after the deadline.
    /// </summary>
    public void UpdateShowStorageContainer()
    {
        if (ShowStorageContainer && UserDataService.CurrentGameTime > ShowStorageContainerCountDown)
        {
            ShowStorageContainer = false;
        }
    }

    /// <summary>
    /// Opens the storage popup, or extends it if it is already open. Counts are reloaded only when
    /// the popup was hidden, so increments added through AddUserItemCount while it shows are not
    /// overwritten. longCountDown always sets the deadline to now + 4.4. Otherwise the deadline
    /// only moves later: at game time 10 with a deadline of 14.4, min is 13 and the deadline stays
    /// 14.4.
    /// </summary>
    public void InitShowStorageContainer(bool longCountDown = false)
    {
        if (!ShowStorageContainer)
        {
            StorageCount = UserDataService.GetStorageCount();
            UserItemCount = UserDataService.GetStorageUserItemCount();
        }

        if (longCountDown)
        {
            ShowStorageContainerCountDown = UserDataService.CurrentGameTime + 4.4f;
        }
        else
        {
            var min = UserDataService.CurrentGameTime + 3;
            if (ShowStorageContainerCountDown < min)
            {
                ShowStorageContainerCountDown = min;
            }
        }
        ShowStorageContainer = true;
    }

    /// <summary>
    /// Adjusts the displayed count directly, for example when items arrive while the popup is open;
    /// a negative quantity lowers it.
    /// </summary>
    public void AddUserItemCount(int quantity)
    {
        UserItemCount += quantity;
    }

    private object _SelectedItem;
    /// <summary>
    /// The panel currently shown. Assigning one of the panel view models opens it, and most of the
    /// code treats null as "no panel open".
    /// </summary>
    public object SelectedItem
    {
        get { return _SelectedItem; }
        set { _SelectedItem = value; RaisePropertyChanged(() => SelectedItem); }
    }

    #region From Timer

    /// <summary>
    /// Called from Init. It registers for application quit, pause and resume messages and for
    /// level-up events. The level-up subscription is weak and handed to AddDisposable, so it ends
    /// when this view model is disposed.
    /// </summary>
    private void InitGameTimer()
    {
        InitTimer();
        Subscribe<ApplicationQuitMessage>((message) => OnApplicationQuit(message));
        Subscribe<ApplicationPauseMessage>((message) => OnApplicationPause(message));
        Subscribe<ApplicationResumeMessage>((message) => OnApplicationResume(message));
        AddDisposable(UserDataService.UserLevelUp.WeakSubscribe<UserLevelUpEventArgs>(OnUserLevelUp));
    }

    private void OnApplicationResume(ApplicationResumeMessage message)
    {
        InitTimer();
    }

    /// <summary>
    /// Runs DoUpdateGame before KillTimer so game progress is updated before the app exits.
    /// </summary>
    private void OnApplicationQuit(ApplicationQuitMessage message)
    {
        DoUpdateGame();
        KillTimer();
    }

    private void OnApplicationPause(ApplicationPauseMessage message)
    {
        KillTimer();
    }

    private Timer _tickTimer;
    private void InitTimer()
    {
    }

    /// <summary>
    /// One game tick: advances game progress, lets the storage popup expire, and counts down the
    /// auto-popup delay. The countdown only runs while above zero, and CheckAutoPopupProcess fires
    /// on the tick where it reaches exactly zero. A StartAutoPopupCountdown value of 3 therefore
    /// triggers the check on the third tick.
    /// </summary>
    public void TickCallback(object state)
    {
        UserDataService.UpdateGameProgress();
        UpdateShowStorageContainer();
        if (_autoPopupCountdown > 0)
        {
            _autoPopupCountdown--;
            if (_autoPopupCountdown == 0)
            {
                CheckAutoPopupProcess();
            }
        }
    }

    private void KillTimer()
    {
    }

    /// <summary>
    /// Stops the timer only for an explicit dispose, then lets the base class release its own
    /// resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            KillTimer();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// While true, CanShowAutoPopup refuses, so the level-up popup waits; set by code outside this
    /// view model.
    /// </summary>
    public bool IsEditing;
    private int _autoPopupCountdown;
    /// <summary>
    /// Arms or re-arms the auto-popup check for three ticks later; an existing countdown is
    /// restarted, not added to.
    /// </summary>
    public void StartAutoPopupCountdown()
    {
        _autoPopupCountdown = 3;
    }

    /// <summary>
    /// The auto popup is held back while the player is editing or while an alert from
    /// UserInteraction is on screen.
    /// </summary>
    private bool CanShowAutoPopup()
    {
        if(IsEditing)
        {
            return false;
        }
        if (UserInteraction.IsAlertExist)
        {
            return false;
        }
        return true;
    }
    
    private UserLevelRewardObject _userLevelRewardObject;
    private List<LevelUpPanelItemObject> _levelUpPanelRewardObjectList;
    private List<LevelUpPanelItemObject> _levelUpPanelUnlockItemObjectList;
    /// <summary>
    /// Stores the reward and unlock lists for the later popup and refreshes the "new" and worker
    /// badges at once. A level-up sequence that is still running is killed first, so repeated
    /// level-ups leave one pending start. The callback starts the countdown 0.5 seconds later. Each
    /// later level-up overwrites the stored lists, so the popup shows the most recent level.
    /// </summary>
    private void OnUserLevelUp(object sender, UserLevelUpEventArgs e)
    {
        _userLevelRewardObject = e.UserLevelRewardObject;
        _levelUpPanelRewardObjectList = e.LevelUpPanelRewardObjectList;
        _levelUpPanelUnlockItemObjectList = e.LevelUpPanelUnlockItemObjectList;
        UpdateNewCount();
        UpdateHasWorkerToBuy();

        if (LevelUpSeq != null && DOTween.IsTweening(LevelUpSeq))
        {
            DOTween.Kill(LevelUpSeq);
        }

        LevelUpSeq = DOTween.Sequence();
        // The sequence is tagged with itself as its id; DOTween.IsTweening and DOTween.Kill above
        // look it up by that same object on the next level-up.
        LevelUpSeq.InsertCallback(0.5f, () => StartAutoPopupCountdown()).SetId(LevelUpSeq).Play();
    }

    private Sequence LevelUpSeq;

    /// <summary>
    /// Shows the level-up panel if a popup is allowed; if not, it re-arms the countdown so the
    /// check retries three ticks later, until editing ends or the alert closes.
    /// CheckAutoPopupProcessLevelUp returns true, so a successful check leaves the countdown at
    /// zero and no further checks run until it is armed again. Exceptions are logged with the class
    /// name instead of escaping into the tick.
    /// </summary>
    private void CheckAutoPopupProcess()
    {
        bool popped = false;
        try
        {
            if (CanShowAutoPopup())
            {
                if (!popped)
                {
                    popped = CheckAutoPopupProcessLevelUp();
                }
            }
            if (!popped)
            {
                StartAutoPopupCountdown();
            }
        }
        catch (System.Exception e)
        {
            // The format uses only {0} and {1}, the message and stack trace; the exception object
            // is passed as an extra argument.
            Mvx.TaggedError(GetType().Name,
                    "Exception during CheckAutoUIProcess(): {0}\n{1}", new object[] { e.Message, e.StackTrace, e });
        }
    }

    /// <summary>
    /// Opens the level-up panel and fills it with the data stored by the last OnUserLevelUp.
    /// </summary>
    private bool CheckAutoPopupProcessLevelUp()
    {
        SelectedItem = LevelUpPanelViewModel;
        LevelUpPanelViewModel.Init(_userLevelRewardObject, _levelUpPanelRewardObjectList, _levelUpPanelUnlockItemObjectList);
        return true;
    }
    #endregion

    #region Tutorial

    private TutorialDialogObject _TutorialDialogObject;
    /// <summary>
    /// The tutorial step on screen, or null when none is active. While DuringTransition is true the
    /// camera is still panning toward the step's target.
    /// </summary>
    public TutorialDialogObject TutorialDialogObject
    {
        get { return _TutorialDialogObject; }
        set { _TutorialDialogObject = value; RaisePropertyChanged(() => TutorialDialogObject); }
    }

    /// <summary>
    /// Subscribes weakly to tutorial changes before asking the service to start a tutorial, so a
    /// step the service raises at once is already received here.
    /// </summary>
    public void InitTutorial()
    {
        AddDisposable(UserDataService.TutorialUpdated.WeakSubscribe<TutorialUpdatedEventArgs>(OnTutorialUpdated));
        UserDataService.CheckStartTutorial();
    }

    /// <summary>
    /// Handles each tutorial step the service reports. Null, which ends the tutorial UI, and steps
    /// already in transition are only stored. Named steps lock or unlock camera input and movement
    /// and pan the camera, most through FocusUserStructure; the others store the step and publish
    /// it to the dialog view. Steps that store the step without publishing it rely on the property
    /// binding alone.
    /// </summary>
    public void OnTutorialUpdated(object sender, TutorialUpdatedEventArgs e)
    {
        if (e.TutorialDialogObject == null || e.TutorialDialogObject.DuringTransition)
        {
            TutorialDialogObject = e.TutorialDialogObject;
            return;
        }
        switch (e.TutorialDialogObject.TutorialName)
        {
            // The opening step locks all camera input, spawns the first bus, then after 2 seconds
            // pans for 2.5 seconds. The pan runs in _sequence, so DoTutorialContinue ignores
            // presses until the sequence has cleared itself.
            case "SpawnInitBus1":
                CameraController.Instance.MoveArea.enabled = false;
                CameraController.Instance.AllowUserInput = false;
                SpawnInitBus();
                _sequence = DOTween.Sequence();
                _sequence.AppendInterval(2f);
                _sequence.Append(DOTween.To(() => CameraController.Instance.IdealPosition,
                    x => CameraController.Instance.IdealPosition = x, new Vector3(35.85f, 0f, 15.32f), 2.5f));
                _sequence.AppendCallback(() => { _sequence.Kill(); _sequence = null; });
                _sequence.Play();
                TutorialDialogObject = e.TutorialDialogObject;
                break;
            case "SpawnGuestBus1":
                // Unlike SpawnInitBus1, this step leaves AllowUserInput as it was and only
                // disables area movement, then spawns a bus and pans after a 1-second pause.
                CameraController.Instance.MoveArea.enabled = false;
                UserDataService.SpawnVehicle("bus");
                _sequence = DOTween.Sequence();
                _sequence.AppendInterval(1f);
                _sequence.Append(DOTween.To(() => CameraController.Instance.IdealPosition,
                    x => CameraController.Instance.IdealPosition = x, new Vector3(53f, 0f, 38.7f), 2.5f));
                _sequence.AppendCallback(() => { _sequence.Kill(); _sequence = null; });
                _sequence.Play();
                TutorialDialogObject = e.TutorialDialogObject;
                break;
            case "RepairHouse1":
                // House repair is where area movement is re-enabled after the bus steps disabled
                // it.
                CameraController.Instance.MoveArea.enabled = true;
                FocusUserStructure(e.TutorialDialogObject, "house");
                break;
            case "RepairStorage1":
                FocusUserStructure(e.TutorialDialogObject, "storage");
                break;
            case "SearchResource1":
                FocusUserStructure(e.TutorialDialogObject, "resource", "Barley Plot");
                break;
            case "OpenSellResource1":
                // The order-board steps block camera input before the pan; DoTutorialContinue then
                // opens the order board panel.
                CameraController.Instance.AllowUserInput = false;
                FocusUserStructure(e.TutorialDialogObject, "order_board");
                break;
            case "OpenSellCrafted1":
                CameraController.Instance.AllowUserInput = false;
                FocusUserStructure(e.TutorialDialogObject, "order_board");
                break;
            case "ConfirmBuild1":
            case "FinishBuild1":
            case "OpenFactory1":
            case "CollectCrafted1":
                // These four steps pan toward the Windmill, offset by 3 on both axes, in 1.5
                // seconds. The tween is not stored in _sequence, so it does not block
                // DoTutorialContinue. A missing Windmill structure would make userStructureObject
                // null and the position read would throw.
                UserStructureObject userStructureObject = UserDataService.GetUserStructureObject("factory", "Windmill");
                DOTween.To(() => CameraController.Instance.IdealPosition,
                    x => CameraController.Instance.IdealPosition = x, new Vector3(userStructureObject.PositionX - 3, 0f,
                        userStructureObject.PositionZ - 3), 1.5f);
                TutorialDialogObject = e.TutorialDialogObject;
                Publish(new ShowDialogCharacterMessage(this) { DialogCharacterObject = TutorialDialogObject });
                CameraController.Instance.AllowUserInput = false;
                break;
            case "OpenFeedMaker1":
                // Zooms to distance 180 in 0.4 seconds and, in parallel, pans to the Feed Maker
                // with a -3 offset. FocusUserStructure has already replaced TutorialDialogObject
                // when the publish below runs, so this first message carries the step with
                // DuringTransition true.
                DOTween.To(() => CameraController.Instance.IdealDistance,
                    x => CameraController.Instance.IdealDistance = x, 180, 0.4f).SetEase(Ease.OutCubic);
                FocusUserStructure(e.TutorialDialogObject, "factory", "Feed Maker", -3);
                Publish(new ShowDialogCharacterMessage(this) { DialogCharacterObject = TutorialDialogObject });
                break;
            case "RepairBusStop1":
                DOTween.To(() => CameraController.Instance.IdealDistance,
                    x => CameraController.Instance.IdealDistance = x, 180, 0.4f).SetEase(Ease.OutCubic);
                FocusUserStructure(e.TutorialDialogObject, "vehicle_stop");
                break;
            case "RepairSpecialWineFactory1":
                CameraController.Instance.MoveArea.enabled = true;
                FocusUserStructure(e.TutorialDialogObject, "special_wine_factory");
                break;
            case "GuestServed1":
                TutorialDialogObject = e.TutorialDialogObject;
                Publish(new ShowDialogCharacterMessage(this) { DialogCharacterObject = TutorialDialogObject });
                break;
            case "BusArrived1":
                TutorialDialogObject = e.TutorialDialogObject;
                Publish(new ShowDialogCharacterMessage(this) { DialogCharacterObject = TutorialDialogObject });
                // The step is published at once, and 3.5 seconds later the sequence's callback
                // continues the tutorial itself. Before doing so it checks that BusArrived1 is
                // still the started step, so it does nothing if the player has already continued.
                var tempSequence = DOTween.Sequence();
                tempSequence.AppendInterval(3.5f);
                tempSequence.AppendCallback(() =>
                {
                    tempSequence.Kill();
                    tempSequence = null;
                    if (UserDataService.IsTutorialStarted("BusArrived1"))
                    {
                        DoTutorialContinue();
                    }
                });
                break;
            case "PanToServingSpot1":
            case "OpenServingSpot1":
                // An empty name, zero offset and no highlight: the camera only pans to the serving
                // spot, and the step is published after the pan.
                FocusUserStructure(e.TutorialDialogObject, "serving_spot", "", 0, false);
                break;
            case "FinishRepairSpecialWineFactory1":
                // Camera movement and input are both locked before focusing the factory; the step
                // is published at once and again once the pan finishes.
                CameraController.Instance.MoveArea.enabled = false;
                CameraController.Instance.AllowUserInput = false;
                FocusUserStructure(e.TutorialDialogObject, "special_wine_factory");
                TutorialDialogObject = e.TutorialDialogObject;
                Publish(new ShowDialogCharacterMessage(this) { DialogCharacterObject = TutorialDialogObject });
                break;
            case "FinishCraftSpecialWine1":
                FocusUserStructure(e.TutorialDialogObject, "special_wine_factory");
                TutorialDialogObject = e.TutorialDialogObject;
                Publish(new ShowDialogCharacterMessage(this) { DialogCharacterObject = TutorialDialogObject });
                break;
            default:
                TutorialDialogObject = e.TutorialDialogObject;
                Publish(new ShowDialogCharacterMessage(this) { DialogCharacterObject = TutorialDialogObject });
                break;
        }
    }

    public void SpawnInitBus()
    {
        UserDataService.SpawnInitBus();
    }

    /// <summary>
    /// Marks the step as in transition and publishes that state through TutorialDialogObject, then
    /// pans the camera to the structure over 1.5 seconds. The offset is added to both X and Z. When
    /// the pan ends, the callback clears DuringTransition, sets the property again and publishes
    /// the step, optionally highlights the structure, and clears _sequence. temp is the same object
    /// the caller passed, so the caller's step object is changed as well. Any _sequence still
    /// running is replaced here without being killed.
    /// </summary>
    public void FocusUserStructure(TutorialDialogObject tutorialDialogObject, string structureType, string structureName = "", float offsetPosition = 0, bool highlight = true)
    {
        var temp = tutorialDialogObject;
        temp.DuringTransition = true;
        TutorialDialogObject = temp;
        UserStructureObject userStructureObject = UserDataService.GetUserStructureObject(structureType, structureName);
        _sequence = DOTween.Sequence();
        _sequence.Append(DOTween.To(() => CameraController.Instance.IdealPosition,
        x => CameraController.Instance.IdealPosition = x, new Vector3(userStructureObject.PositionX + offsetPosition, 0f,
            userStructureObject.PositionZ + offsetPosition), 1.5f));
        _sequence.AppendCallback(() =>
        {
            temp.DuringTransition = false;
            TutorialDialogObject = temp;
            Publish(new ShowDialogCharacterMessage(this) { DialogCharacterObject = TutorialDialogObject });
            if (highlight)
            {
                Publish(new HighlightStructureMessage(this) { UserStructureId = userStructureObject.UserStructureId });
            }
            _sequence.Kill();
            _sequence = null;
        });
        _sequence.Play();
    }

    private ICommand _TutorialContinueCommand;
    public ICommand TutorialContinueCommand
    {
        get
        {
            if (_TutorialContinueCommand == null)
                _TutorialContinueCommand = new MvxCommand(DoTutorialContinue);
            return _TutorialContinueCommand;
        }
    }

    /// <summary>
    /// The tutorial camera sequence that is running, if any; it is set to null by its own final
    /// callback. DoTutorialContinue ignores presses while it is non-null and incomplete.
    /// </summary>
    private Sequence _sequence;

    /// <summary>
    /// Advances the tutorial when the player taps continue, but not while a camera sequence is
    /// still running; it requires TutorialDialogObject to be non-null. The "Open…" steps call
    /// TutorialTransition rather than FinishTutorial and open the matching panel. GuestServed1
    /// finishes, and starts the next tutorial only if no panel is open. RepairSpecialWineFactory1
    /// finishes without starting another. Any other step finishes and starts the next one.
    /// </summary>
    private void DoTutorialContinue()
    {
        if (_sequence != null && !_sequence.IsComplete())
        {
            return;
        }
        if (TutorialDialogObject.TutorialName == "OpenSellResource1" || TutorialDialogObject.TutorialName == "OpenSellCrafted1")
        {
            UserDataService.TutorialTransition(TutorialDialogObject.TutorialName);
            var userStructureObject = UserDataService.GetUserStructureObject("order_board");
            HUDViewModel.SelectedItem = HUDViewModel.OrderBoardPanelViewModel;
        }
        else if (TutorialDialogObject.TutorialName == "OpenFactory1")
        {
            UserDataService.TutorialTransition(TutorialDialogObject.TutorialName);
            var userStructureObject = UserDataService.GetUserStructureObject("factory", "Windmill");
            HUDViewModel.FactoryPanelViewModel.Init(userStructureObject);
            HUDViewModel.SelectedItem = HUDViewModel.FactoryPanelViewModel;
        }
        else if (TutorialDialogObject.TutorialName == "OpenFeedMaker1")
        {
            UserDataService.TutorialTransition(TutorialDialogObject.TutorialName);
            var userStructureObject = UserDataService.GetUserStructureObject("factory", "Feed Maker");
            HUDViewModel.FactoryPanelViewModel.Init(userStructureObject);
            HUDViewModel.SelectedItem = HUDViewModel.FactoryPanelViewModel;
        }
        else if (TutorialDialogObject.TutorialName == "OpenServingSpot1")
        {
            UserDataService.TutorialTransition(TutorialDialogObject.TutorialName);
            // First throws if no character currently has action type "order", so this step needs a
            // waiting guest.
            var userCharacterObject = UserDataService.UserCharacterObjectList.First(x => x.ActionType == "order");
            HUDViewModel.GuestItemOrderPanelViewModel.Init(userCharacterObject);
            HUDViewModel.SelectedItem = HUDViewModel.GuestItemOrderPanelViewModel;
        }
        else if (TutorialDialogObject.TutorialName == "GuestServed1")
        {
            UserDataService.FinishTutorial(TutorialDialogObject.TutorialName);
            if (SelectedItem == null)
            {
                UserDataService.CheckStartTutorial();
            }
        }
        else if (TutorialDialogObject.TutorialName == "RepairSpecialWineFactory1")
        {
            UserDataService.FinishTutorial(TutorialDialogObject.TutorialName);
        }
        else
        {
            UserDataService.FinishTutorial(TutorialDialogObject.TutorialName);
            UserDataService.CheckStartTutorial();
        }
    }

    /// <summary>
    /// Skips every tutorial group that is not finished. The serving-spot check covers the bus stop,
    /// guest spawn and serving spot tutorials together. Afterwards camera input and movement are
    /// restored, and passing a null step through OnTutorialUpdated clears the tutorial UI.
    /// </summary>
    private ICommand _SkipTutorialCommand;
    public ICommand SkipTutorialCommand
    {
        get
        {
            if (_SkipTutorialCommand == null)
                _SkipTutorialCommand = new MvxCommand(() =>
                {
                    if (!UserDataService.IsInitTutorialFinished())
                    {
                        UserDataService.SkipInitTutorial();
                    }
                    if (!UserDataService.IsChickenTutorialFinished())
                    {
                        UserDataService.SkipChickenTutorial();
                    }
                    if (!UserDataService.IsServingSpotTutorialFinished())
                    {
                        UserDataService.SkipBusStopTutorial();
                        UserDataService.SkipSpawnGuestTutorial();
                        UserDataService.SkipServingSpotTutorial();
                    }
                    if (!UserDataService.IsSpecialWineTutorialFinish())
                    {
                        UserDataService.SkipSpecialWineTutorial();
                    }
                    CameraController.Instance.AllowUserInput = true;
                    CameraController.Instance.MoveArea.enabled = true;
                    OnTutorialUpdated(this, new TutorialUpdatedEventArgs { TutorialDialogObject = null });
                });
            return _SkipTutorialCommand;
        }
    }

    /// <summary>
    /// Resets both chicken-build steps and restarts from the button step, so the player is guided
    /// again from the build button.
    /// </summary>
    public void ResetChickenTutorial()
    {
        UserDataService.ResetTutorial("BuildChickenButton1");
        UserDataService.ResetTutorial("BuildChickenPanel1");
        UserDataService.CheckStartTutorial("BuildChickenButton1");
    }

    /// <summary>
    /// Same pattern as ResetChickenTutorial for the three serving-spot build steps, restarting at
    /// the button step.
    /// </summary>
    public void ResetServingSpotTutorial()
    {
        UserDataService.ResetTutorial("BuildServingSpotButton1");
        UserDataService.ResetTutorial("BuildServingSpotTab1");
        UserDataService.ResetTutorial("BuildServingSpotPanel1");
        UserDataService.CheckStartTutorial("BuildServingSpotButton1");
    }

    /// <summary>
    /// If any of the six special-wine steps is in progress, all six are reset and the sequence
    /// restarts at FinishRepairSpecialWineFactory1. If none has started, nothing changes.
    /// </summary>
    public void CheckSpecialWineTutorial()
    {
        if (UserDataService.IsTutorialStarted("FinishRepairSpecialWineFactory1") ||
            UserDataService.IsTutorialStarted("OpenSpecialWinePanel1") ||
            UserDataService.IsTutorialStarted("DragCoconut1") ||
            UserDataService.IsTutorialStarted("DragIce1") ||
            UserDataService.IsTutorialStarted("DragRum1") ||
            UserDataService.IsTutorialStarted("CraftSpecialWine1"))
        {
            UserDataService.ResetTutorial("FinishRepairSpecialWineFactory1");
            UserDataService.ResetTutorial("OpenSpecialWinePanel1");
            UserDataService.ResetTutorial("DragCoconut1");
            UserDataService.ResetTutorial("DragIce1");
            UserDataService.ResetTutorial("DragRum1");
            UserDataService.ResetTutorial("CraftSpecialWine1");
            UserDataService.CheckStartTutorial("FinishRepairSpecialWineFactory1");
        }
    }
    #endregion

    /// <summary>
    /// Looked up once in Init; these hold references to the service's structure objects, not fresh
    /// queries.
    /// </summary>
    public UserStructureObject TrainFetcherObject { get; set; }
    public UserStructureObject OrderBoardObject { get; set; }

    private UserDataObject _UserDataObject;
    public UserDataObject UserDataObject
    {
        get
        {
            return _UserDataObject;
        }
        set
        {
            _UserDataObject = value;
            RaisePropertyChanged(() => UserDataObject);
        }
    }

    private bool _IsOptionEnabled;
    /// <summary>
    /// Toggled by DoOption; the coin and gem commands close it before opening the purchase panel.
    /// </summary>
    public bool IsOptionEnabled
    {
        get
        {
            return _IsOptionEnabled;
        }
        set
        {
            _IsOptionEnabled = value;
            RaisePropertyChanged(() => IsOptionEnabled);
        }
    }

    private bool _isMusicEnabled;
    /// <summary>
    /// Each set stores 0 or 1 as "MusicVolume" in Preferences, saves at once and sets
    /// IMvxSound.MusicVolume. If an "AudioController" object exists, its first child AudioSource is
    /// disabled at volume 0 and re-enabled at 1. There is no equality check, so Init writes the
    /// stored value back on every start.
    /// </summary>
    public bool IsMusicEnabled
    {
        get
        {
            return _isMusicEnabled;
        }
        set
        {
            _isMusicEnabled = value;
            RaisePropertyChanged(() => IsMusicEnabled);
            float volume = !_isMusicEnabled ? 0f : 1f;
            Preferences.Instance.SetFloat("MusicVolume", volume);
            Preferences.Instance.Save();
            IMvxSound.MusicVolume = volume;

            GameObject controller = GameObject.Find("AudioController");
            if (controller != null)
            {
                AudioSource audioSource = controller.GetComponentInChildren<AudioSource>();
                if (audioSource != null)
                {
                    audioSource.enabled = volume > 0f;
                    audioSource.volume = volume;
                }
            }
        }
    }

    private bool _isSFXEnabled;
    /// <summary>
    /// Same persistence as IsMusicEnabled under "SFXVolume", without touching any AudioSource.
    /// </summary>
    public bool IsSFXEnabled
    {
        get
        {
            return _isSFXEnabled;
        }
        set
        {
            _isSFXEnabled = value;
            RaisePropertyChanged(() => IsSFXEnabled);
            float volume = !_isSFXEnabled ? 0f : 1f;
            Preferences.Instance.SetFloat("SFXVolume", volume);
            Preferences.Instance.Save();
            IMvxSound.SFXVolume = volume;

        }
     }

    private bool _isVoiceEnabled;
    /// <summary>
    /// Same persistence as IsSFXEnabled, under "VoiceVolume".
    /// </summary>
    public bool IsVoiceEnabled
    {
        get
        {
            return _isVoiceEnabled;
        }
        set
        {
            _isVoiceEnabled = value;
            RaisePropertyChanged(() => IsVoiceEnabled);
            float volume = !_isVoiceEnabled ? 0f : 1f;
            Preferences.Instance.SetFloat("VoiceVolume", volume);
            Preferences.Instance.Save();
            IMvxSound.VoiceVolume = volume;

        }
    }

    private int _NewCount;
    /// <summary>
    /// Badge count: new structures plus new characters, recomputed by UpdateNewCount; equal values
    /// raise no notification.
    /// </summary>
    public int NewCount
    {
        get { return _NewCount; }
        set { if (_NewCount == value) return; _NewCount = value; RaisePropertyChanged(() => NewCount); }
    }

    private bool _HasWorkerToBuy;
    /// <summary>
    /// Badge flag from UserDataService.HasWorkerToBuy; equal values raise no notification.
    /// </summary>
    public bool HasWorkerToBuy
    {
        get { return _HasWorkerToBuy; }
        set { if (_HasWorkerToBuy == value) return; _HasWorkerToBuy = value; RaisePropertyChanged(() => HasWorkerToBuy); }
    }

    private bool _EnableCheat;
    /// <summary>
    /// Turns the coin, gem, XP and worker buttons into cheats; ResetCurrency, AddItem, RemoveItem,
    /// SpawnBus, RepairAll and MaxLevel do not check it.
    /// </summary>
    public bool EnableCheat
    {
        get
        {
            return _EnableCheat;
        }
        set
        {
            _EnableCheat = value;
            RaisePropertyChanged(() => EnableCheat);
        }
    }

    private InteractionRequest<Notification> _NotificationInteractionRequest;
    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public InteractionRequest<Notification> NotificationInteractionRequest
    {
        get
        {
            return _NotificationInteractionRequest ?? (_NotificationInteractionRequest = new InteractionRequest<Notification>());
        }
    }

    private bool _TrainReadyToComplete;
    /// <summary>
    /// True when the train can be completed: its fetcher is in the "reward" state, or every
    /// unloaded slot can be paid from current stock. Set by UpdateTrainIndicator.
    /// </summary>
    public bool TrainReadyToComplete
    {
        get { return _TrainReadyToComplete; }
        set
        {
            _TrainReadyToComplete = value;
            RaisePropertyChanged(() => TrainReadyToComplete);
        }
    }

    private bool _OrderBoardReadyToComplete;
    /// <summary>
    /// True when at least one order-board record reports HasEnoughItem; recomputed on every
    /// item-quantity change.
    /// </summary>
    public bool OrderBoardReadyToComplete
    {
        get { return _OrderBoardReadyToComplete; }
        set
        {
            _OrderBoardReadyToComplete = value;
            RaisePropertyChanged(() => OrderBoardReadyToComplete);
        }
    }

    /// <summary>
    /// Must run after the constructor, because the fetcher lookup uses
    /// TrainFetcherPanelViewModel.UserStructureObject. Audio flags are read with a default of 1, so
    /// a first run starts with all sound on. Each subscription is weak and tied to AddDisposable.
    /// The indicator updates and OnItemQuantityChanged(null) give the badges their first values
    /// before any event arrives. InitTutorial runs last, after the singleton is registered, so
    /// tutorial steps arrive once the rest of the HUD is ready.
    /// </summary>
    public void Init()
    {
        InitGameTimer();
        UserDataObject = UserDataService.UserDataObject;
        TrainFetcherObject = UserDataService.GetUserStructureObject("fetcher");
        OrderBoardObject = UserDataService.GetUserStructureObject("order_board");

        IsMusicEnabled = Preferences.Instance.GetFloat("MusicVolume", 1f) > 0f;
        IsSFXEnabled = Preferences.Instance.GetFloat("SFXVolume", 1f) > 0f;
        IsVoiceEnabled = Preferences.Instance.GetFloat("VoiceVolume", 1f) > 0f;

        AddDisposable(UserDataService.StructureBuilt.WeakSubscribe<StructureBuiltEventArgs>(OnStructureBuilt));
        AddDisposable(UserDataService.CharacterBought.WeakSubscribe<CharacterBoughtEventArgs>(OnCharacterBought));
        AddDisposable(UserDataService.UserItemQuantityChanged.WeakSubscribe<UserItemQuantityChangedEventArgs>(OnItemQuantityChanged));
        var userFetcherObject =
            UserDataService.GetUserFetcherObjectByStructureId(TrainFetcherPanelViewModel.UserStructureObject.StructureId);
        // Watches only the State property of the train's fetcher object, so loading slots or
        // reaching "reward" refreshes the train indicator.
        AddDisposable(userFetcherObject.WeakSubscribe(() => userFetcherObject.State, OnTrainUserFetcherChanged));
        AddDisposable(UserDataService.AchievementUpdated.WeakSubscribe<AchievementUpdatedEventArgs>(OnAchievementItemUpdated));
        UpdateNewCount();
        UpdateHasWorkerToBuy();
        OnItemQuantityChanged(null);
        Mvx.RegisterSingleton(this);
        InitTutorial();
    }

    /// <summary>
    /// When a reward-bearing update arrives, shows a popup for the threshold that this increase of
    /// e.Amount crossed. If the previous progress, CurrentProgress - Amount, is at or below the
    /// event's own achievement amount, that achievement is shown. Otherwise the other achievements
    /// in the same list are searched for one with previous &lt;= threshold &lt;= current. For
    /// example, progress going from 8 to 12 past thresholds 5, 10 and 20 shows the 10 entry. Only
    /// the first match is shown.
    /// </summary>
    public void OnAchievementItemUpdated(object sender, AchievementUpdatedEventArgs e)
    {
        if (e.IsReward)
        {
            if (e.CurrentProgress - e.Amount <= e.UserAchievementObject.Amount)
            {
                SelectedItem = AchievementPopupPanelViewModel;
                AchievementPopupPanelViewModel.Init(e.UserAchievementObject);
            }
            else
            {
                foreach (var userAchievementObject in UserDataService.GetAchievementList(e.UserAchievementObject))
                {
                    if (userAchievementObject.UserAchievementId == e.UserAchievementObject.UserAchievementId)
                    {
                        continue;
                    }
                    if (e.CurrentProgress - e.Amount <= userAchievementObject.Amount &&
                        e.CurrentProgress >= userAchievementObject.Amount)
                    {
                        SelectedItem = AchievementPopupPanelViewModel;
                        AchievementPopupPanelViewModel.Init(userAchievementObject);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The default parameters let it be called without arguments and still match the
    /// PropertyChanged delegate used by WeakSubscribe.
    /// </summary>
    private void OnTrainUserFetcherChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        UpdateTrainIndicator();
    }

    /// <summary>
    /// Any item change can affect both indicators: train payability and whether any order-board
    /// record is fillable. Init calls it with null to set both at start.
    /// </summary>
    private void OnItemQuantityChanged(object sender = null, UserItemQuantityChangedEventArgs e = null)
    {
        UpdateTrainIndicator();
        OrderBoardReadyToComplete = UserDataService.GetUserOrderBoardRecordObjectList().Where(x => x.HasEnoughItem == true).Count() > 0;
    }

    /// <summary>
    /// Sums each item's requirement over all slots not yet "loaded" and checks the running total
    /// against stock, stopping at the first item that cannot be paid. Two slots each needing 3 of
    /// the same item with 5 in stock pass at 3 and fail at 6. A fetcher in the "reward" state, or
    /// one with no unloaded slots, leaves canPay true.
    /// </summary>
    private void UpdateTrainIndicator()
    {
        bool canPay = true;
        if (UserDataService.GetUserFetcherObjectByStructureId(TrainFetcherPanelViewModel.UserStructureObject.StructureId).State != "reward")
        {
            var itemCountTable = new Dictionary<int, int>();
            foreach (var fetcherItemObject in UserDataService.GetFetcherItemObjecList(TrainFetcherPanelViewModel.UserStructureObject.StructureId))
            {
                if (fetcherItemObject.SlotState == "loaded")
                    continue;
                var itemId = fetcherItemObject.RequestItemRequirementObject.UserItemObject.ItemId;
                var quantity = fetcherItemObject.RequestItemRequirementObject.RequireQuantity;
                if (itemCountTable.ContainsKey(itemId))
                {
                    itemCountTable[itemId] += quantity;
                }
                else
                {
                    itemCountTable.Add(itemId, quantity);
                }
                if (!UserDataService.CanSpendItem(itemId, itemCountTable[itemId]))
                {
                    canPay = false;
                    break;
                }
            }
        }
        TrainReadyToComplete = canPay;
    }

    public void UpdateNewCount()
    {
        NewCount = UserDataService.GetNewStructureCount() + UserDataService.GetNewCharacterCount();
    }

    private void UpdateHasWorkerToBuy()
    {
        HasWorkerToBuy = UserDataService.HasWorkerToBuy();
    }

    /// <summary>
    /// Logs completion of the build-button pointer step only while BuildButton1 is still in the
    /// started state.
    /// </summary>
    public void LogTutorialStatistic()
    {
        if (UserDataService.IsTutorialStarted("BuildButton1"))
        {
            StatisticsService.LogTutorialComplete(0, "point_build_panel_button");
        }
    }

    /// <summary>
    /// A newly built structure can change the count of new structures, so only that badge is
    /// refreshed.
    /// </summary>
    private void OnStructureBuilt(object sender, StructureBuiltEventArgs e)
    {
        UpdateNewCount();
    }

    /// <summary>
    /// Buying a character affects both the new-character count and whether another worker can be
    /// bought.
    /// </summary>
    private void OnCharacterBought(object sender, CharacterBoughtEventArgs e)
    {
        UpdateNewCount();
        UpdateHasWorkerToBuy();
    }

    #region Cheat Control

    /// <summary>
    /// Cheat: grants half the XP still needed, using integer division. With LevelUpXp 100 and
    /// UserXp 41 it grants 59 / 2 = 29.
    /// </summary>
    private ICommand _MidXpButtonCommand;
    public ICommand MidXpButtonCommand
    {
        get
        {
            if (_MidXpButtonCommand == null)
                _MidXpButtonCommand = new MvxCommand(() =>
                {
                    if (EnableCheat)
                        UserDataService.EarnXp((UserDataObject.LevelUpXp - UserDataObject.UserXp) / 2);
                });
            return _MidXpButtonCommand;
        }
    }

    /// <summary>
    /// Cheat: grants exactly the XP still needed, which brings the player to the level-up
    /// threshold.
    /// </summary>
    private ICommand _XpButtonCommand;
    public ICommand XpButtonCommand
    {
        get
        {
            if (_XpButtonCommand == null)
                _XpButtonCommand = new MvxCommand(() =>
                {
                    if (EnableCheat)
                        UserDataService.EarnXp(UserDataObject.LevelUpXp - UserDataObject.UserXp);
                });
            return _XpButtonCommand;
        }
    }

    /// <summary>
    /// With cheats on, grants 10000 coins. Otherwise it opens the purchase panel on the coin tab,
    /// closing the options menu first, unless a tutorial transition is running.
    /// </summary>
    private ICommand _CoinButtonCommand;
    public ICommand CoinButtonCommand
    {
        get
        {
            if (_CoinButtonCommand == null)
                _CoinButtonCommand = new MvxCommand(() =>
                {
                    if (EnableCheat)
                    {
                        UserDataService.EarnCoin(10000);
                    }
                    else
                    {
                        if (UserDataService.IsTutoiralDuringTransition())
                            return;
                        IsOptionEnabled = false;
                        var viewModel = new BuyCenterPanelViewModel();
                        viewModel.Init(new BuyCenterPanelViewModel.Parameter { Type = "coin" });
                        ShowViewModel(viewModel);
                    }
                });
            return _CoinButtonCommand;
        }
    }

    /// <summary>
    /// Same as CoinButtonCommand for gems.
    /// </summary>
    private ICommand _GemButtonCommand;
    public ICommand GemButtonCommand
    {
        get
        {
            if (_GemButtonCommand == null)
                _GemButtonCommand = new MvxCommand(() =>
                {
                    if (EnableCheat)
                    {
                        UserDataService.EarnGem(10000);
                    }
                    else
                    {
                        if (UserDataService.IsTutoiralDuringTransition())
                            return;
                        IsOptionEnabled = false;
                        var viewModel = new BuyCenterPanelViewModel();
                        viewModel.Init(new BuyCenterPanelViewModel.Parameter { Type = "gem" });
                        ShowViewModel(viewModel);
                    }
                });
            return _GemButtonCommand;
        }
    }

    /// <summary>
    /// With cheats on, a guest is spawned as well, and the build panel still opens because there is
    /// no else. It opens on sub-tab 1 with the Special list and Character target, and once
    /// displayed switches to the SpecialWorker list. Nothing opens during a tutorial transition.
    /// </summary>
    private ICommand _WorkerButtonCommand;
    public ICommand WorkerButtonCommand
    {
        get
        {
            if (_WorkerButtonCommand == null)
                _WorkerButtonCommand = new MvxCommand(() =>
                  {
                      if (EnableCheat)
                      {
                          UserDataService.SpawnGuest(35, 16, 0, 0);
                      }
                      if (UserDataService.IsTutoiralDuringTransition())
                          return;
                      HUDViewModel.SelectedItem = HUDViewModel.BuildPanelViewModel;
                      HUDViewModel.BuildPanelViewModel.CurrentSubTabIndex = 1;
                      HUDViewModel.BuildPanelViewModel.LoadListCommand.Execute(BuildPanelViewModel.BuildSelectType.Special);
                      HUDViewModel.BuildPanelViewModel.TargetCommand.Execute(BuildPanelViewModel.TargetItemType.Character);
                      HUDViewModel.BuildPanelViewModel.OnDisplayedCallBack = () =>
                      {
                          HUDViewModel.BuildPanelViewModel.LoadListCommand.Execute(BuildPanelViewModel.BuildSelectType.SpecialWorker);
                      };
                  });
            return _WorkerButtonCommand;
        }
    }

    /// <summary>
    /// Tutorial state decides what the build button does. During BuildButton1 it finishes that step
    /// and plays the animation panel, whose completion callback opens the build panel. The chicken
    /// and serving-spot tutorials open the build panel on their list. From the start of
    /// RepairBusStop1 until PanToServingSpot1 is finished, taps are ignored. Otherwise the build
    /// panel opens as it is.
    /// </summary>
    private ICommand _BuildButtonCommand;
    public ICommand BuildButtonCommand
    {
        get
        {
            if (_BuildButtonCommand == null)
                _BuildButtonCommand = new MvxCommand(() =>
                   {
                       if (UserDataService.IsTutorialStarted("BuildButton1"))
                       {
                           UserDataService.FinishTutorial("BuildButton1");
                           HUDViewModel.TutorialAnimationPanelViewModel.Init(TutorialAnimationPanelViewModel.TutorialStep.BuildPanel, () => {
                               HUDViewModel.SelectedItem = HUDViewModel.BuildPanelViewModel;
                           });
                           HUDViewModel.SelectedItem = HUDViewModel.TutorialAnimationPanelViewModel;
                       }
                       else if (UserDataService.IsTutorialStarted("BuildChickenButton1"))
                       {
                           HUDViewModel.SelectedItem = HUDViewModel.BuildPanelViewModel;
                           HUDViewModel.BuildPanelViewModel.LoadListCommand.Execute(BuildPanelViewModel.BuildSelectType.Animal);
                       }
                       else if (UserDataService.IsTutorialStarted("BuildServingSpotButton1"))
                       {
                           HUDViewModel.SelectedItem = HUDViewModel.BuildPanelViewModel;
                           HUDViewModel.BuildPanelViewModel.LoadListCommand.Execute(BuildPanelViewModel.BuildSelectType.ServingSpot);
                       }
                       else if (UserDataService.IsTutorialStarted("RepairBusStop1") ||
                           (UserDataService.IsTutorialFinished("RepairBusStop1") && !UserDataService.IsTutorialFinished("PanToServingSpot1")))
                       {
                           return;
                       }
                       else
                       {
                           HUDViewModel.SelectedItem = HUDViewModel.BuildPanelViewModel;
                       }
                   });
            return _BuildButtonCommand;
        }
    }

    private ICommand _OptionClickCommand;
    public ICommand OptionCommand
    {
        get
        {
            if (_OptionClickCommand == null)
                _OptionClickCommand = new MvxCommand(DoOption);
            return _OptionClickCommand;
        }
    }

    /// <summary>
    /// Toggles the options menu open or closed.
    /// </summary>
    private void DoOption()
    {
        IsOptionEnabled = !IsOptionEnabled;
    }

    /// <summary>
    /// Copies user.db to "ref_data" in the secure document folder, overwriting an earlier copy, and
    /// returns the copy's path so the live database file is not the one attached.
    /// </summary>
    public static string UserDbRefDataPath()
    {
        var refDataPath = StoragePath.Instance.GetSecureDocumentPath("ref_data");
        File.Copy(StoragePath.Instance.GetSecureDocumentPath("user.db"), refDataPath, true);
        return refDataPath;
    }

    private ICommand _EmailCommand;
    public ICommand EmailCommand
    {
        get
        {
            if (_EmailCommand == null)
                _EmailCommand = new MvxCommand(DoEmail);
            return _EmailCommand;
        }
    }

    /// <summary>
    /// Without a configured email account it shows an alert and stops. Otherwise a fresh database
    /// copy is made, because UserDbRefDataPath runs as an argument, and sent with the app details
    /// and device identifier.
    /// </summary>
    private void DoEmail()
    {
        if (!CustomerService.Instance.IsEmailAvailable())
        {
            UserInteraction.ShowAlert<AlertView>(new Alert
            {
                Content = "Please setup an email account first.",

            }, alert => { });
            return;
        }
        CustomerService.Instance.SendFeedbackIssueEmail(EvdaFen.ApplicationDetails.CurrentDetails,
            EvdaFen.SystemInfo.DeviceUniqueIdentifier, EvdaFen.ApplicationDetails.CurrentDetails.EmailInfo,
            UserDbRefDataPath());
    }

    private ICommand _ForumCommand;
    public ICommand ForumCommand
    {
        get
        {
            if (_ForumCommand == null)
                _ForumCommand = new MvxCommand(DoForum);
            return _ForumCommand;
        }
    }

    private void DoForum()
    {
        CustomerService.Instance.ShowHelpWebPage("evnetix", string.Empty);
    }

    /// <summary>
    /// Demo alert with two buttons, one icon and two text fields; the callback logs the chosen
    /// button and the first field's text only when the alert was confirmed with a button, and logs
    /// "cancelled" otherwise.
    /// </summary>
    private ICommand _AlertCommand;
    public ICommand AlertCommand
    {
        get
        {
            if (_AlertCommand == null)
                _AlertCommand = new MvxCommand(() =>
                {
                    UserInteraction.ShowAlert<AlertView>(new Alert
                       {
                           Title = "Start?",
                           Content = "Hello World",
                           AlertActions = new List<AlertAction>
                        {
                            new AlertAction { Title = "Cancel", Style = AlertActionStyle.Cancel },
                            new AlertAction { Title = "Ok", Style = AlertActionStyle.Default }
                        },
                           AlertIcons = new List<AlertIcon>
                        {
                            new AlertIcon { Title = "Icon 1", SpriteName = "icon_1" },
                        },
                           AlertTextFields = new List<AlertTextField>
                        {
                            new AlertTextField { Title = "Input 1", Style = AlertTextFieldStyle.Default },
                            new AlertTextField { Title = "Input 2", Style = AlertTextFieldStyle.Password },
                        }
                       }, returned =>
                           {
                               if (returned != null && returned.Confirmed && returned.SelectedButtonIndex != -1)
                               {
                                   Debug.Log(returned.SelectedButtonIndex + " is selected");
                                   Debug.Log("textfield 0 = " + returned.AlertTextFields[0].Text);
                               }
                               else
                               {
                                   Debug.Log("cancelled");
                               }
                           });
                });
            return _AlertCommand;
        }
    }

    /// <summary>
    /// Logs the order-board opening when objectName contains "OrderBoard"; the match is
    /// case-sensitive and other names log nothing.
    /// </summary>
    public void LogStatistic(string objectName)
    {
        if (objectName.Contains("OrderBoard"))
        {
            StatisticsService.LogOpenOrderBoardPanel(true);
        }
    }


    #region ActionFailReason Handler

    /// <summary>
    /// Overload for failures tied to a structure, such as missing workers; everything else is zero
    /// or empty.
    /// </summary>
    public void ActionFailReasonHandle(ActionFailReason reason, Action<bool> callback, UserStructureObject userStructureObject)
    {
        ActionFailReasonHandle(reason, null, 0, 0, 0, callback, string.Empty, userStructureObject);
    }

    public void ActionFailReasonHandle(ActionFailReason reason, Action<bool> callback, List<ItemRequirementObject> itemRequirementObject)
    {
        ActionFailReasonHandle(reason, itemRequirementObject, 0, 0, 0, callback);
    }

    /// <summary>
    /// With no requirement objects the params array is empty, so an empty list, not null, is passed
    /// on.
    /// </summary>
    public void ActionFailReasonHandle(ActionFailReason reason, Action<bool> callback, string objectName = "", params ItemRequirementObject[] itemRequirementObject)
    {
        var list = itemRequirementObject.ToList();
        ActionFailReasonHandle(reason, list, 0, 0, 0, callback, objectName);
    }

    /// <summary>
    /// Handles one failure, checked in order: missing level, then no free slot, each shown as popup
    /// text. After that the first match among coin, gem, item, worker and running event is handled.
    /// A reason with several flags therefore gets only its first message. NotEnoughItem with a null
    /// list does not match, so checking falls through to the worker and event flags.
    /// </summary>
    public void ActionFailReasonHandle(ActionFailReason reason, List<ItemRequirementObject> itemRequirementObjectList = null, int requireLevel = 0, int requireCoin = 0, int requireGem = 0, Action<bool> callback = null, string objectName = "", UserStructureObject userStructureObject = null)
    {
        if ((reason & ActionFailReason.NotEnoughLevel) != 0)
        {
            EffectPopUpText = string.Format("Need Level {0} To Unlock", requireLevel);
            return;
        }
        if ((reason & ActionFailReason.NoFreeSlot) != 0 || (reason & ActionFailReason.NoFreeSlotUnlock) != 0)
        {
            EffectPopUpText = "No Free Slot";
            return;
        }
        if ((reason & ActionFailReason.NotEnoughCoin) != 0)
        {
            // The shortfall, not the full cost, is passed on: requireCoin 500 with 320 owned opens
            // the coin panel asking for 180.
            ShowNotEnoughPanel("coin", requireCoin - UserDataObject.UserCoin);
        }
        else if ((reason & ActionFailReason.NotEnoughGem) != 0)
        {
            ShowNotEnoughPanel("gem", requireGem - UserDataObject.UserGem);
        }
        else if ((reason & ActionFailReason.NotEnoughItem) != 0 && itemRequirementObjectList != null)
        {
            ShowNotEnoughPanel(itemRequirementObjectList, callback, objectName);
        }
        else if ((reason & ActionFailReason.NotEnoughWorker) != 0)
        {
            var viewModel = new NotEnoughWorkerPanelViewModel();
            viewModel.Init(callback, userStructureObject);
            ShowViewModel(viewModel);
        }
        else if ((reason & ActionFailReason.EventIsRunning) != 0)
        {
            EffectPopUpText = "Event is running";
            return;
        }
    }

    /// <summary>
    /// quantity is the shortfall: RequireQuantity becomes owned + quantity, so owning 4 and needing
    /// 3 more shows a requirement of 7.
    /// </summary>
    public void ShowNotEnoughPanel(UserItemObject userItemObject, int quantity, Action<bool> callback = null, string objectName = "")
    {
        var itemRequirementObjectList = new List<ItemRequirementObject>();
        var itemRequirementObject = new ItemRequirementObject
        {
            UserItemObject = userItemObject,
            RequireQuantity = userItemObject.Quantity + quantity
        };
        itemRequirementObjectList.Add(itemRequirementObject);
        ShowNotEnoughPanel(itemRequirementObjectList, callback, objectName);
    }

    /// <summary>
    /// Opens the purchase panel on the given currency tab with the missing amount prefilled.
    /// </summary>
    private void ShowNotEnoughPanel(string currencyType, int cost, Action<bool> callBack = null)
    {
        var viewModel = new BuyCenterPanelViewModel();
        viewModel.Init(new BuyCenterPanelViewModel.Parameter { Type = currencyType, RequireAmount = cost });
        ShowViewModel(viewModel);
    }

    private void ShowNotEnoughPanel(List<ItemRequirementObject> itemRequirementObjectList, Action<bool> callback = null, string objectName = "")
    {
        var viewModel = new NotEnoughItemPanelViewModel();
        viewModel.Init(itemRequirementObjectList, callback, objectName);
        ShowViewModel(viewModel);
    }
    #endregion

    /// <summary>
    /// Shows a purchase confirmation with a single Okay button and no close button. The icon shows
    /// "x" + amount with the coin sprite for "coin" and the gem sprite for any other type.
    /// </summary>
    public void ShowThankYouIAPPanel(string currencyType, int amount)
    {
        UserInteraction.ShowAlert<AlertView>(new Alert
        {
            Title = "Purchase Success",
            Content = "Thank You For Purchasing!",
            AlertActions = new List<AlertAction>
                        {
                            new AlertAction { Title = "Okay", Style = AlertActionStyle.Default }
                        },
            AlertIcons = new List<AlertIcon>
                        {
                            new AlertIcon { Title = "x" + amount, SpriteName = currencyType == "coin" ? UI_Atlas.Coin : UI_Atlas.Gem },
                        },
            ShowCloseButton = false,
        }, returned =>
        {
            if (returned != null && returned.Confirmed && returned.SelectedButtonIndex != -1)
            {
            }
        });
    }

    /// <summary>
    /// Debug control: spends the full coin and gem balances, bringing both to zero.
    /// </summary>
    private ICommand _ResetCurrencyCommand;
    public ICommand ResetCurrencyCommand
    {
        get
        {
            if (_ResetCurrencyCommand == null)
                _ResetCurrencyCommand = new MvxCommand(() =>
                {
                    UserDataService.SpendCoin(UserDataObject.UserCoin);
                    UserDataService.SpendGem(UserDataObject.UserGem);
                });
            return _ResetCurrencyCommand;
        }
    }

    /// <summary>
    /// Debug control: grants 5 of every item in the item list.
    /// </summary>
    private ICommand _AddItemCommand;
    public ICommand AddItemCommand
    {
        get
        {
            if (_AddItemCommand == null)
                _AddItemCommand = new MvxCommand(() =>
                {
                    foreach (var item in UserDataService.ItemList)
                    {
                        UserDataService.EarnItem(item.ItemId, 5);

                    }
                });
            return _AddItemCommand;
        }
    }

    /// <summary>
    /// Enumerates a copy, so if SpendItem removes or replaces entries in UserItemList the loop is
    /// not walking the collection being changed.
    /// </summary>
    private ICommand _RemoveItemCommand;
    public ICommand RemoveItemCommand
    {
        get
        {
            if (_RemoveItemCommand == null)
                _RemoveItemCommand = new MvxCommand(() =>
                {
                    var itemList = new List<UserItem>(UserDataService.UserItemList);
                    foreach (var item in itemList)
                    {
                        UserDataService.SpendItem(item.ItemId, item.Quantity);
                    }
                });
            return _RemoveItemCommand;
        }
    }

    /// <summary>
    /// Debug control that makes a bus arrival possible: repairs the vehicle stop if broken and
    /// raises the level to its repair level. It then repairs the house if broken and spawns a bus.
    /// </summary>
    private ICommand _SpawnBusCommand;
    public ICommand SpawnBusCommand
    {
        get
        {
            if (_SpawnBusCommand == null)
                _SpawnBusCommand = new MvxCommand(() =>
                {
                    var structure = UserDataService.GetUserStructureObject("vehicle_stop");
                    if (structure.ActionType == "broken")
                    {
                        UserDataService.FinishRepairAction(structure);
                    }
                    if (UserDataObject.UserLevel < structure.RepairLevel)
                    {
                        UserDataService.CheatLevelUp(structure.RepairLevel);
                    }
                    structure = UserDataService.GetUserStructureObject("house");
                    if (structure.ActionType == "broken")
                    {
                        UserDataService.FinishRepairAction(structure);
                    }
                    UserDataService.SpawnVehicle("bus");
                });
            return _SpawnBusCommand;
        }
    }

    /// <summary>
    /// Debug control: repairs every broken structure and, where the player's level is below a
    /// structure's repair level, raises it to that level.
    /// </summary>
    private ICommand _RepairAllCommand;
    public ICommand RepairAllCommand
    {
        get
        {
            if (_RepairAllCommand == null)
                _RepairAllCommand = new MvxCommand(() =>
                {
                    foreach (var userStructureObject in UserDataService.UserStructureObjectList)
                    {
                        if (userStructureObject.ActionType == "broken")
                        {
                            UserDataService.FinishRepairAction(userStructureObject);
                            if (UserDataObject.UserLevel < userStructureObject.RepairLevel)
                            {
                                UserDataService.CheatLevelUp(userStructureObject.RepairLevel);
                            }
                        }
                    }
                });
            return _RepairAllCommand;
        }
    }

    /// <summary>
    /// Debug control: raises the level to 50 unless it is already 50 or above.
    /// </summary>
    private ICommand _MaxLevelCommand;
    public ICommand MaxLevelCommand
    {
        get
        {
            if (_MaxLevelCommand == null)
                _MaxLevelCommand = new MvxCommand(() =>
                {
                    if (UserDataObject.UserLevel < 50)
                    {
                        UserDataService.CheatLevelUp(50);
                    }
                });
            return _MaxLevelCommand;
        }
    }
    #endregion
}
