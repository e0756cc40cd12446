/*
 * Drives the loading screen shown while the world loads. ViewDidLoad hides the splash object,
 * binds the labels, alert panel and buttons to the view model, and routes changes in loading
 * progress and in the three loaded flags into OnProgress. OnProgress advances the bar, moves the
 * mask and updates the label. ViewDidAppear starts world loading, and once progress reaches 1 with
 * all three flags set, OnProgress runs the start command. FixedUpdate keeps the mask aligned with
 * the bar and animates the mask's width on each physics step.
 */
using System;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Plugins.Sound;
using Cirrious.MvvmCross.Plugins.Sound.Unity; 
using Cirrious.CrossCore.WeakSubscription;
using System.ComponentModel;
using UnityEngine;
using Cirrious.CrossCore;
using EvdaFen;
using Pathfinding;

[MvxUnityView("Views/UI/StartView")]
public class StartView : BaseViewController<StartViewModel>
{
    public UITexture Background;
    public UISlider ProgressBar;
    public UILabel ProgressLabel;
    public UILabel BuildVersionLabel;

    public GameObject AlertPanel;
    public UIButton ConfirmButton;
    public UILabel ConfirmButtonLabel;
    public UILabel AlertLabel;
    public UIButton StartButton;
    public UISprite Foreground;

    public UITexture Mask;

    public Transform MaskPosition;
    private Vector3 MaskInitialPosition = Vector3.zero;

    private float _lastUpdateGameTime = 0f;
    
    int UVx;

    protected override void ViewDidLoad()
    {
        GameObject splashScreen = GameObject.FindGameObjectWithTag ("SplashScreen");
        // FindGameObjectWithTag returns null when no object carries that tag, so the scene must
        // contain a tagged splash object for this line to work.
        splashScreen.SetActive (false);

        base.ViewDidLoad();

        var set = this.CreateBindingSet<StartView, StartViewModel>();
        // Through this expression binding, the bar object is visible only while progress is below
        // 1.
        set.Bind(ProgressBar.gameObject).To("(ProgressReport.Progress < 1)");
        set.Bind(BuildVersionLabel).To(vm => vm.VersionText);
        set.Bind(AlertPanel).To(vm => vm.ShowAlertPanel);
        set.Bind(AlertLabel).To(vm => vm.AlertText);
        set.Bind(ConfirmButton).To (vm => vm.ConfirmButtonCommand);
        // bind separately for the text
        set.Bind(ConfirmButtonLabel).To (vm => vm.ConfirmButtonText);
        set.Bind(StartButton).To (vm => vm.StartCommand);
        set.Apply();

        // The start button stays hidden, and start is triggered from OnProgress once loading
        // completes.
        StartButton.gameObject.SetActive (false);

        // All four subscriptions share one handler, so OnProgress rechecks every condition itself
        // instead of relying on which property changed.
        AddDisposable(ViewModel.ProgressReport.WeakSubscribe(() => ViewModel.ProgressReport.Progress, OnProgress));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.LoadedTileGroup, OnProgress));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.LoadedStructure, OnProgress));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.LoadedCharacter, OnProgress));

        // Seeds the mask-width counter that FixedUpdate advances. With a foreground width of 400
        // it starts at 800.
        UVx = Foreground.width * 2;
    }

    private void OnProgress(object sender, PropertyChangedEventArgs e)
    {
        // At full progress, the start command runs only if all three flags are true. Otherwise it
        // waits for a later flag change to call this method again.
        if (ViewModel.ProgressReport.Progress >= 1)
        {
            if (ViewModel.LoadedTileGroup && ViewModel.LoadedStructure && ViewModel.LoadedCharacter)
            {
                ViewModel.StartCommand.Execute(null);
            }
            return;
        }

        // The bar only moves forward, so a lower reported progress leaves it where it is.
        if (ViewModel.ProgressReport.Progress > ProgressBar.value)
        {
        	ProgressBar.value = ViewModel.ProgressReport.Progress;

            if (MaskInitialPosition == Vector3.zero)
            {
                MaskInitialPosition = MaskPosition.localPosition;
            }

        	// Mask x is initial x plus value times (width minus border.x). With initial x −100,
        	// width 400, border.x 10 and value 0.5, this gives −100 + 200 − 5 = 95.
        	MaskPosition.localPosition = new Vector3(MaskInitialPosition.x + ProgressBar.value * Foreground.width - Foreground.border.x * ProgressBar.value, 0, 0);
        }

        // NaN progress leaves the previous text in place. Otherwise the label shows the process
        // name and then the percentage, for example "Loading 42%" for 0.42.
        if (!float.IsNaN(ViewModel.ProgressReport.Progress))
        {
            ProgressLabel.text = string.Format("[FFFFFF]{1} {0:0%}", ViewModel.ProgressReport.Progress, ViewModel.ProgressReport.Process);
        }
    }

    void OnShowError(object sender, PropertyChangedEventArgs e)
    {
        if (ViewModel.ShowAlertPanel)
        {
            _lastUpdateGameTime = GameTime.CurrentGameTime;
        }
    }

    protected override void OnDestroy()
    {
        // Frees the background texture when the view is destroyed.
        Resources.UnloadAsset(Background.mainTexture);
        base.OnDestroy();
    }

    void FixedUpdate()
	{
        if (MaskInitialPosition == Vector3.zero)
        {
            MaskInitialPosition = MaskPosition.localPosition;
        }

        MaskPosition.localPosition = new Vector3(MaskInitialPosition.x + ProgressBar.value * Foreground.width - Foreground.border.x * ProgressBar.value, 0, 0);
        
        // The mask width grows by one on each step. Once the counter passes four foreground
        // widths, it drops back to twice the filled width. For example, width 400 and value 0.5
        // reset it to 400, so the next width is 401.
        if (UVx > Foreground.width * 4)
            UVx = (int)(ProgressBar.value * Foreground.width) * 2;
        Mask.width = ++UVx;
	}

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        GameObject appDelegate = GameObject.FindGameObjectWithTag("AppDelegate");
        // Sound is registered and initialised inside the callback passed to LoadWorld, so this
        // happens whenever WorldLoader invokes it, not at this point.
        appDelegate.GetComponent<WorldLoader>().LoadWorld(()=> {
            Mvx.RegisterType<IMvxSound, MvxUnitySound>();
            ViewModel.InitSound();
        });
    }
}
