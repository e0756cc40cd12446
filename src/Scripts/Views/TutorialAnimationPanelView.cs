/*
 * Shows an animated tutorial panel whose close button is bound to the view model's close command.
 * Each time the view appears it shows the current tutorial step, and only the build-panel step has
 * content. That step loops a finger-and-icon animation showing a structure being placed. The close
 * button stays hidden until the first loop finishes.
 */
using Cirrious.MvvmCross.Views;

using Cirrious.MvvmCross.Unity.Views;
using UnityEngine;

using BrineTor.ViewModels;

using Cirrious.MvvmCross.Binding.BindingContext;

using EvdaFen.MvvmCross.ViewModels;
using DG.Tweening;

/// <summary>
/// Tutorial animation panel view.
/// </summary>
[MvxUnityView("Views/UI/TutorialAnimationPanelView")]
public class TutorialAnimationPanelView : BaseCollectionViewController<TutorialAnimationPanelViewModel> {
    #region Inspector

    [Header("Common")]
    public GameObject notUsing;
    public UILabel Title;
    public UITexture BackgroundTexture;
    public UIButton CloseButton;

    [Header("Toggle")]
    public GameObject notUsing2;
    public UIToggle BuildToggle;

    [Header("Build")]
    public GameObject notUsing3;
    public GameObject BuildContainer;
    public UISprite BuildIcon1;
    public UISprite BuildIcon2;
    public UISprite FingerIcon;
    public Transform EditPanelContainer;
    #endregion
    #region Private fields
    /// <summary>
    /// Built once on the first build step and reused on later appearances through Restart.
    /// </summary>
    Sequence _buildSequence;
    #endregion

    #region Protected methods

    protected override void ViewDidLoad() {
        base.ViewDidLoad();
        var bindingSet = this.CreateBindingSet<TutorialAnimationPanelView, TutorialAnimationPanelViewModel>();
        bindingSet.Bind(this.CloseButton)
            .To(vm => vm.CloseCommand);

        bindingSet.Apply();
    }

    #endregion
    #region Private methods
    private void OnTutorialStepChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null) {
        // Steps other than BuildPanel leave the title blank and show nothing else.
        Title.text = string.Empty;
        var step = ViewModel.CurrentTutorialStep;
        switch(step) {
        case TutorialAnimationPanelViewModel.TutorialStep.BuildPanel:
            BuildContainer.SetActive(true);
            NGUITools.SetActive(EditPanelContainer.gameObject, false);

            NGUITools.SetActive(CloseButton.gameObject, false);

            BuildToggle.value = true;
            // Reads entries 0 and 1, so the structure list needs at least two items here.
            Title.text = string.Format("Place the {0}", ViewModel.StructureStatusObjectList[0].StructureName);
            BuildIcon1.spriteName = ViewModel.StructureStatusObjectList[0].IconName;
            BuildIcon2.spriteName = ViewModel.StructureStatusObjectList[1].IconName;
            // The icon is reset before the sequence is built, so the finger's target, the icon
            // position plus (20,-20), is computed from zero.
            BuildIcon1.transform.localPosition = Vector3.zero;
            FingerIcon.transform.localPosition = new Vector3(70f, 0f, 0f);
            if(_buildSequence == null) {
                _buildSequence = DOTween.Sequence();
                // Timeline per loop: the finger moves over 0–1s and presses to 0.8 at 1s. The icon
                // is dragged over 1.8–3.8s. The edit panel shows at 3.8s, the finger grows to 1.1
                // over 3.8–4.1s, and 0.8s of idle time gives a 4.9s loop.
                _buildSequence.Insert(0f, FingerIcon.transform.DOLocalMove(BuildIcon1.transform.localPosition + new Vector3(20f, -20f, 0f), 1f));
                _buildSequence.Insert(1f, FingerIcon.transform.DOScale(0.8f, 0.3f));
                _buildSequence.Insert(1.8f, BuildIcon1.transform.DOLocalMove(new Vector3(120f, -51f, 0f), 2f));
                _buildSequence.AppendCallback(() => NGUITools.SetActive(EditPanelContainer.gameObject, true));
                _buildSequence.Insert(3.8f, FingerIcon.transform.DOScale(1.1f, 0.3f));
                _buildSequence.AppendInterval(0.8f);
                // After every loop the edit panel hides again. Only after the first loop is the
                // tutorial logged and the close button shown.
                _buildSequence.SetLoops(-1).SetEase(Ease.Linear).OnStepComplete(() => {
                    NGUITools.SetActive(EditPanelContainer.gameObject, false);
                    if(_buildSequence.CompletedLoops() == 1) {
                        ViewModel.LogTutorialStatistics();
                        NGUITools.SetActive(CloseButton.gameObject, true);
                    }
                });
            }

            // Restart rewinds to the start, including any delay, so each appearance plays from the
            // beginning.
            _buildSequence.Restart(true);
            _buildSequence.Play();
            break;
        }
    }
    #endregion
    #region Public methods
    public override void ViewWillAppear(bool animated) {
        base.ViewWillAppear(animated);
        // The build content is hidden before showing, and ViewDidAppear turns it back on for the
        // build step.
        BuildContainer.SetActive(false);
    }
    public override void ViewDidAppear(bool animated) {
        base.ViewDidAppear(animated);
        OnTutorialStepChanged();
    }

    public override void ViewDidDisappear(bool animated) {
        base.ViewDidDisappear(animated);
    }
    #endregion
}
