/*
 * Drives the world list of the user's structures. On load it installs a UserStructureSource, binds
 * the list, the current item and the selection command, and publishes loading progress as
 * fractions from 0 to 1 until the collection view reports completion; OnListCompletedCommand then
 * runs. The finger handlers turn touches on a cell into steps. A tap runs the item's action or
 * toggles its highlight, a long press shows the edit progress panel, and a hold press fills that
 * panel and then selects the cell. Camera taps away from structures clear highlights, and Dispose
 * detaches the camera and progress handlers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext; 
using Cirrious.MvvmCross.Unity.Views;
using PathologicalGames;
using BrineTor.Messages;
using UIKit;
using UnityEngine;
using UnityExtensions;
using EvdaFen.Simulation;

[MvxUnityView("Views/World/UserStructureListView")]
public class UserStructureListView : BaseCollectionViewController<UserStructureListViewModel>
{
	/// <summary>
	/// Created in ViewDidLoad. The gesture handlers reach the shared edit panel through its
	/// CurrentEditView, so they depend on ViewDidLoad having run first.
	/// </summary>
	public UserStructureSource Source;

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        Source = new UserStructureSource(this.CollectionView);

        this.CollectionView.AllowsSelection = true;

        this.CollectionView.Source = Source;

        this.CollectionView.ProgressChanged += OnCollectionView_ProgressChanged;
        this.CollectionView.ProgressCompleted += OnCollectionView_ProgressCompleted;

        var set = this.CreateBindingSet<UserStructureListView, UserStructureListViewModel>();

        set.Bind(Source).To(vm => vm.List); 
        set.Bind(Source).For(s => s.SelectedItem).To(vm => vm.Current);
        set.Bind(Source).For(s => s.SelectionChangedCommand).To(vm => vm.SelectionChangedCommand);
        set.Apply();

		// An empty list counts as fully loaded. The completion handler runs at once with 100
		// percent, which detaches both progress handlers, publishes 1 and executes
		// OnListCompletedCommand.
		if (ViewModel.List.Count == 0) {
			OnCollectionView_ProgressCompleted(this, new ProgressChangedEventArgs(100, null));
		}
		MonoSingleton<CameraController>.Instance.Tap += OnCameraTap;
    }


    void OnCollectionView_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        // Converts the 0 to 100 percentage into the 0 to 1 fraction that ProgressMessage carries,
        // e.g. 40 becomes 0.4.
        PublishProgress(e.ProgressPercentage / 100f);
    }

    void OnCollectionView_ProgressCompleted(object sender, ProgressChangedEventArgs e)
    {
        // Both handlers are detached first, so no progress event from the collection view can
        // publish again after completion has been reported.
        CollectionView.ProgressChanged -= OnCollectionView_ProgressChanged;
        CollectionView.ProgressCompleted -= OnCollectionView_ProgressCompleted;

        PublishProgress(1f);


        ViewModel.OnListCompletedCommand.Execute(null);
    }

    /// <summary>
    /// Every message is tagged with the process name "UserStructureList" and the fraction passed
    /// in, where 1 marks completion.
    /// </summary>
    void PublishProgress(float progress)
    {
        string process = "UserStructureList";
        ProgressMessage message;
        
        
        var m = new ProgressMessage(this);
        m.Process = process;
        m.Progress = progress;
        message = m;
        
        Publish(message);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (MonoSingleton<CameraController>.IsInitialized)
            {
                MonoSingleton<CameraController>.Instance.Tap -= this.OnCameraTap;
            }

            CollectionView.ProgressChanged -= OnCollectionView_ProgressChanged;
            CollectionView.ProgressCompleted -= OnCollectionView_ProgressCompleted;
        }

        base.Dispose(disposing);
    } 


    /// <summary>
    /// Taps that hit nothing, land outside any cell, or land on a cell that is already selected are
    /// ignored.
    /// </summary>
    private void OnFingerTap(TapGesture gesture)
    {
        GameObject selection = gesture.Selection;

        if (selection == null)
            return;

        UICollectionViewCell cell = selection.GetComponentInParent<UICollectionViewCell>();

        if (cell == null)
            return;

        if (cell.Selected)
            return;

        IndexPath indexPath = CollectionView.IndexPathForCell(cell);

        if (indexPath != null && CollectionView.AllowsSelection)
        {
            StructureView view = cell.GetComponent<StructureView>();
            if (view != null)
            {
                view.ShowTapEffect();
            }

            // Every other highlighted item is unhighlighted first. At most the tapped item stays
            // highlighted, and the source's single info-view slot is released before a new info
            // view can be spawned.
            foreach (IndexPath i in CollectionView.IndexPathsForHighlightedItems)
            {
                if (!indexPath.Equals(i))
                {
                    CollectionView.UnhighlightItem(i, true, true, false);
                }
            }

            // The item's view model decides the outcome. If it can act, its action runs. Otherwise
            // the tap toggles the highlight, e.g. a second tap on a highlighted cell unhighlights
            // it.
            if (CanPerformAction(CollectionView, null, indexPath, this))
            {
                PerformAction(CollectionView, null, indexPath, this);
            }
            else if (cell.Highlighted)
            {
                CollectionView.UnhighlightItem(indexPath, true, true, false);
            }
            else
            {
                CollectionView.HighlightItem(indexPath, true, Vector2.zero, true);
            }
        }
    } 

    /// <summary>
    /// A completed long press on an editable, unselected cell clears all highlights. It then
    /// switches the shared edit panel from its edit view to its progress view, placed over the
    /// pressed cell.
    /// </summary>
    private void OnFingerLongPress(LongPressGesture gesture)
    {
        GameObject selection = gesture.Selection;

        if (selection == null)
            return;

        UICollectionViewCell cell = selection.GetComponentInParent<UICollectionViewCell>();

        if (cell == null)
            return;

        if (cell.Selected)
            return;

        StructureView view = cell.GetComponent<StructureView>();
        if (!view.CanEdit())
            return;

        if (gesture.State == GestureRecognitionState.Ended)
        {
            foreach (IndexPath i in CollectionView.IndexPathsForHighlightedItems)
            {
                CollectionView.UnhighlightItem(i, true, true, false);
            }
            
            Source.CurrentEditView.EditView.gameObject.SetActive(false);
            Source.CurrentEditView.ProgressView.gameObject.SetActive(true);
            Source.CurrentEditView.Follow.Target = cell.ContentView;
       }
    }

    /// <summary>
    /// Uses the same filtering as the long press, then lets the gesture state drive the shared edit
    /// panel. InProgress fills the bar and flags the HUD as editing, Ended hides the bar and
    /// selects the cell, and Failed hides it, deselects the cell and clears the flag.
    /// </summary>
    private void OnFingerHoldPress(HoldPressGesture gesture)
    {
        var holdPressRecognizer = (gesture.Recognizer as HoldPressRecognizer);

        GameObject selection = gesture.Selection;

        if (selection == null)
            return;

        UICollectionViewCell cell = selection.GetComponentInParent<UICollectionViewCell>();

        if (cell == null)
            return;

        if (cell.Selected)
            return;


        StructureView view = cell.GetComponent<StructureView>();
        if (!view.CanEdit())
            return;


        var longPressRecognizer = MonoSingleton<CameraController>.Instance.GetComponent<LongPressRecognizer>();
        var longPressDragThreshold = longPressRecognizer.Duration;

        switch (gesture.State)
        {
            case GestureRecognitionState.Ended:

                Source.CurrentEditView.ProgressView.gameObject.SetActive(false);

                IndexPath i = CollectionView.IndexPathForCell(cell);
                CollectionView.SelectItem(i);

                break;
            case GestureRecognitionState.InProgress:

                // Measures the time past the long-press duration as a share of the remaining hold
                // duration; InverseLerp over 0..1 clamps it. For example, a long press of 0.5 and
                // a hold of 1.5 with 1.0 elapsed give (1.0-0.5)/(1.5-0.5) = 0.5, while 0.3 elapsed
                // gives a negative ratio that is clamped to 0.
                Source.CurrentEditView.ProgressBar.value = Mathf.InverseLerp(0f, 1f, (gesture.ElapsedTime - longPressDragThreshold) / (holdPressRecognizer.Duration - longPressDragThreshold));
                Mvx.Resolve<HUDViewModel>().IsEditing = true;
                break;
            case GestureRecognitionState.Failed:

                Source.CurrentEditView.ProgressView.gameObject.SetActive(false);

                IndexPath indexPath = CollectionView.IndexPathForCell(cell);
                CollectionView.DeselectItem(indexPath);

                Mvx.Resolve<HUDViewModel>().IsEditing = false;
                break;

        }
    }

	/// <summary>
	/// A hit on an object with no StructureView on itself or its parents counts as empty too, so
	/// all highlighted items are unhighlighted.
	/// </summary>
	void OnCameraTap (Gesture gesture)
	{
		// tap empty, hide all popover views
		if (gesture.Selection == null || (gesture.Selection != null && gesture.Selection.GetComponentInParent<StructureView>() == null)) {
			foreach (IndexPath indexPath in CollectionView.IndexPathsForHighlightedItems) {
				CollectionView.UnhighlightItem (indexPath, false, true, false);
			}
		}
	}
}
