/*
 * Shows one user-owned structure as a cell of a grid-based collection view and drives its
 * placement, art, pathfinding footprint and edit mode. Awake adds a grid controller, and the
 * delayed binding then sizes and places it: a prebuild is dropped under the pointer and follows
 * drags, while an existing structure is registered at its saved spot. Art loads through an
 * ArtLoader; the completion handler finds state children and builds harnesses and sorting, and a
 * failed load puts a cube in its place. BeginEdit, then EndEdit or CancelEdit, bracket a move: the
 * grid is unregistered and walkability freed, then restored or committed. OnDestroy unhooks events
 * and marks the grid area walkable again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using DG.Tweening;
using EvdaFen;
using EvdaFen.Services;
using EvdaFen.Simulation;
using BrineTor.Messages;
using Pathfinding;
using UIKit;
using UnityEngine;
using UnityExtensions;
using BrineTor.Models;

/// <summary>
/// SelectionBase makes a click in the Unity editor on any child art select this cell's object
/// rather than the child.
/// </summary>
[SelectionBase]
public abstract class StructureView : BaseCollectionViewCell<UserStructureViewModel>
{
  /// <summary>
  /// A tween sequence that ShowTapEffect kills and clears whenever it is present.
  /// </summary>
  private DG.Tweening.Sequence mBounceSequence;
  private Transform mCachedTransform;
  /// <summary>
  /// Added to the art when loading completes; until then it is null, and position changes skip
  /// re-sorting.
  /// </summary>
  protected SortOrderModifier _sortOrderModifier;
  /// <summary>
  /// Created in Awake on the ContentView object; it holds the footprint size, position, rotation,
  /// dragging and intersection state.
  /// </summary>
  public BaseGridController GridController;
  /// <summary>
  /// Root of the loaded prefab or of the fallback cube; it stays null until a load finishes, which
  /// is why many methods check it first.
  /// </summary>
  public Transform StructureArt;
  public Transform StructureObject;
  public Transform StructureBlob;
  public Harness WorkerHarness;
  public CustomHarness GuestHarness;
  /// <summary>
  /// These state transforms are found under "Object/State_*" after a load, and any of them may be
  /// null if the prefab lacks it.
  /// </summary>
  protected Transform StatePending;
  protected Transform StateConstruction;
  protected Transform StateBroken;
  protected Transform State1;

  public StructurePopoverView PopoverView;

  /// <summary>
  /// Set by BeginEdit; EndEdit or the message handler unsubscribes it.
  /// </summary>
  private Cirrious.MvvmCross.Plugins.Messenger.MvxSubscriptionToken _removePreBuildToken;

  /// <summary>
  /// Re-read after each appearance update, because toggling state children can change which
  /// skeleton is found first.
  /// </summary>
  public SkeletonAnimation StructureAnimation;

  protected StructureView()
  {
  }

  /// <summary>
  /// Set in Awake, so it is null before Awake runs.
  /// </summary>
  protected Transform CachedTransform
  {
    get
    {
      return this.mCachedTransform;
    }
  }

  public ArtLoader StructureArtLoader { get; set; }

  /// <summary>
  /// Adds the grid controller right away but defers all view-model work until binding supplies a
  /// ViewModel.
  /// </summary>
  protected override void Awake()
  {
    base.Awake();
    this.mCachedTransform = this.transform;
    // EndEdit later reads ContentView's local position and rotation as the structure's stored
    // placement.
    this.GridController = ((UnityEngine.Component) this.ContentView).gameObject.AddComponent<BaseGridController>();
    this.BindingContext.DelayBind((System.Action) (() =>
    {
      var set = this.CreateBindingSet<StructureView, UserStructureViewModel>();
      // Links the controller's IsIntersect to the view model's IsIntersect.
      set.Bind<BaseGridController>(this.GridController).For(s => s.IsIntersect).To(vm => vm.IsIntersect);
      set.Apply();
      // Size must be set before the position is assigned, since Align and CheckIntersect below
      // depend on the footprint.
      InitGridController();
      GridController.PositionChanged += OnGridController_PositionChanged;
      GridController.RotationChanged += OnGridController_RotationChanged;

      // A fresh prebuild, other than a treasure box, is a new placement: the cell is selected and
      // placed at the pointer's ground hit rather than at stored coordinates.
      if(ViewModel.UserStructureObject.ActionType == "prebuild" && ViewModel.UserStructureObject.StructureType != "treasure_box")
      {
        IndexPath indexPathForCell = this.CollectionView.IndexPathForCell(this);
        this.CollectionView.SelectItem(indexPathForCell, true, (Vector2) Vector3.zero, true);
        GridController.Position = FindSuitablePosition();
        GridController.Align();
        GridController.CheckIntersect();
        // This handler stays attached until a drag or tap ends or fails; ClearGestureEvent then
        // removes it.
        FingerGestures.OnGestureEvent += OnFingerGestures_GestureEvent;
        GridController.AllowDragging = true;
      }
      else
      {
        // An existing structure goes to its saved X/Z and Y rotation and is registered with the
        // grid at once, whereas a prebuild is first registered in EndEdit.
        this.GridController.Position = new Vector3((float) this.ViewModel.UserStructureObject.PositionX, 0.0f, (float) this.ViewModel.UserStructureObject.PositionZ);
        this.GridController.Rotation = new Vector3(0.0f, (float) this.ViewModel.UserStructureObject.Rotation, 0.0f);
        this.GridController.Register();
      }

      // The art load starts only after placement, because the completion handler reads IsoPosition
      // to set the sorting order.
      this.InitStructureArt();

      // Each weak subscription is added as a disposable, so it ends with the cell instead of
      // keeping it alive.
      this.AddDisposable(this.ViewModel.WeakSubscribe<bool>((() => ViewModel.Selected), (System.EventHandler<PropertyChangedEventArgs>) this.OnSelectedChanged));
      this.AddDisposable(this.ViewModel.WeakSubscribe<bool>((() => ViewModel.Highlighted), (System.EventHandler<PropertyChangedEventArgs>) this.OnHighlightedChanged));
      this.AddDisposable(this.ViewModel.WeakSubscribe<bool>((() => ViewModel.IsFinishRepair), (System.EventHandler<PropertyChangedEventArgs>) this.PlayInteractEffect));
      this.AddDisposable(this.ViewModel.UserStructureObject.WeakSubscribe<string>((() => ViewModel.UserStructureObject.ActionType), (System.EventHandler<PropertyChangedEventArgs>) this.OnActionTypeChanged));
      this.AddDisposable(this.ViewModel.UserStructureObject.WeakSubscribe<int>((() => ViewModel.UserStructureObject.RemainActionTime), (System.EventHandler<PropertyChangedEventArgs>) this.OnRemainActionTimeChanged));
      this.AddDisposable(this.ViewModel.UserStructureObject.WeakSubscribe<int>((() => ViewModel.UserStructureObject.WorkerUserCharacterId), (System.EventHandler<PropertyChangedEventArgs>) this.OnWorkerUserCharacterIdChanged));
      this.AddDisposable(this.ViewModel.UserStructureObject.WeakSubscribe<int>((() => ViewModel.UserStructureObject.Rating), (System.EventHandler<PropertyChangedEventArgs>) this.OnRatingChanged));
      // Hook for subclasses, called once every binding and subscription above exists.
      OnDelayBindComplete();
    }));
  }

  /// <summary>
  /// Responds to a change of the Selected flag by asking the collection view to select this cell's
  /// index path; it does nothing when there is no collection view or selection is disabled.
  /// </summary>
  private void OnSelectedChanged(object sender, PropertyChangedEventArgs e)
  {
    if (!((Object) this.CollectionView != (Object) null) || !this.CollectionView.AllowsSelection)
      return;
    IndexPath indexPathForCell = this.CollectionView.IndexPathForCell(this);
    this.CollectionView.SelectItem(indexPathForCell, true, (Vector2) Vector3.zero, true);
  }

  private void OnHighlightedChanged(object sender, PropertyChangedEventArgs e)
  {
    if (!((Object) this.CollectionView != (Object) null) || !this.CollectionView.AllowsSelection)
      return;
    IndexPath indexPathForCell = this.CollectionView.IndexPathForCell(this);
    this.CollectionView.HighlightItem(indexPathForCell, true, (Vector2) Vector3.zero, true);
  }

  /// <summary>
  /// A new action type can change both the visible state child and where the worker should stand.
  /// </summary>
  protected virtual void OnActionTypeChanged(object sender, PropertyChangedEventArgs e)
  {
    this.UpdateStructureAppearance();
    this.UpdateSpot();
  }

  protected virtual void OnDelayBindComplete()
  {
  }

  private void OnRemainActionTimeChanged(object sender = null, PropertyChangedEventArgs e = null)
  {
    this.UpdateStructureAppearance();
  }

  /// <summary>
  /// Picks the visible state child from ActionType. For example, "prebuild" with worker id 5 and no
  /// State_Pending child shows State_Construction instead; with worker id 0 neither shows, so
  /// State_1 stays on.
  /// </summary>
  protected virtual void UpdateStructureAppearance()
  {
    if(!((Object) this.StructureArt != (Object) null))
    {
      return;
    }

    // Touch input is off for locked structures and while a guest is inside.
    this.StructureArt.GetTouchColliders().SetEnabled(ViewModel.UserStructureObject.ActionType != "locked" && !ViewModel.UserStructureObject.HasGuestInside);

    bool isPrebuild = ViewModel.UserStructureObject.ActionType == "prebuild" && ViewModel.UserStructureObject.WorkerUserCharacterId > 0;
    bool isBuilding = ViewModel.UserStructureObject.ActionType == "build";
    bool isBroken = ViewModel.UserStructureObject.ActionType == "broken" ||
        ViewModel.UserStructureObject.ActionType == "repair" ||
        ViewModel.UserStructureObject.ActionType == "locked";

    if(StatePending != null)
    {
      StatePending.gameObject.SetActive(isPrebuild);
    }
    if(StateConstruction != null)
    {
      StateConstruction.gameObject.SetActive(isBuilding || (StatePending == null && isPrebuild));
    }
    if(StateBroken != null)
    {
      StateBroken.gameObject.SetActive(isBroken);
    }

    // State1 is the fallback and is shown only when no other state child is active; this check
    // reads activeSelf after the three SetActive calls above, so it has to come after them.
    if(State1 != null)
    {
      if((StatePending != null && StatePending.gameObject.activeSelf) || (StateConstruction != null && StateConstruction.gameObject.activeSelf) || (StateBroken != null && StateBroken.gameObject.activeSelf))
      {
        State1.gameObject.SetActive(false);
      }
      else
      {
        State1.gameObject.SetActive(true);
      }
    }
    
    this.StructureAnimation = GetComponentInChildren<SkeletonAnimation>();
  }

  /// <summary>
  /// When a worker is assigned (id above zero), a WorkerJobMessage carrying the character id and
  /// this structure's worker harness is published; on clearing, only the appearance is refreshed.
  /// </summary>
  private void OnWorkerUserCharacterIdChanged(object sender, PropertyChangedEventArgs e)
  {
    if (this.ViewModel.UserStructureObject.WorkerUserCharacterId > 0)
    {
      WorkerJobMessage message = new WorkerJobMessage(this);
      message.UserCharacterId = this.ViewModel.UserStructureObject.WorkerUserCharacterId;
      message.Harness = this.WorkerHarness;
      this.Publish(message);
    }
    this.UpdateStructureAppearance();
  }

  /// <summary>
  /// A rating change reloads the art from the model's current bundle and prefab, so the completion
  /// handler runs again.
  /// </summary>
  private void OnRatingChanged(object sender, PropertyChangedEventArgs e)
  {
    this.StructureArtLoader.AssetBundleName = ViewModel.UserStructureObject.BundleName;
    this.StructureArtLoader.PrefabName = ViewModel.UserStructureObject.PrefabPath;
    this.StructureArtLoader.Load();
  }

  /// <summary>
  /// Runs on every IsFinishRepair change but plays the repair effect only when the flag is true,
  /// anchored at State1.
  /// </summary>
  public void PlayInteractEffect(object sender = null, PropertyChangedEventArgs e = null)
  {
    if(ViewModel.IsFinishRepair){
      ViewModel.InteractEffect.RepairCompleteEffect(State1, ViewModel.UserStructureObject.UserStructureId);
    }
    return;
  }

  /// <summary>
  /// The cast applies before the multiply: IsoPosition.x of 3.7 gives (int)3.7 * 10 = 30, so
  /// positions within the same whole unit share a sorting order.
  /// </summary>
  private void OnGridController_PositionChanged(object sender, System.EventArgs e)
  {
    if(!(_sortOrderModifier != null))
    {
      return;
    }
    _sortOrderModifier.SetSortingOrder((int) this.GridController.IsoPosition.x * 10);
  }

  private void OnGridController_RotationChanged(object sender, System.EventArgs e)
  {
    this.OnStructureObjectChanged();
  }

  /// <summary>
  /// Ending or failing drags and taps remove this subscription first, but the final drag is still
  /// forwarded below, so the grid controller sees its end state.
  /// </summary>
  private void OnFingerGestures_GestureEvent(Gesture gesture)
  {
    if(gesture is DragGesture || gesture is TapGesture)
    {
      if(gesture.State == GestureRecognitionState.Failed || gesture.State == GestureRecognitionState.Ended)
      {
        ClearGestureEvent();
      }
    }
            
    if(gesture is DragGesture)
    {
      // The gesture's selection is set to the content view before the drag is sent to the grid
      // controller by SendMessage, which does not fail if no receiver exists.
      gesture.Selection = this.ContentView.gameObject;
      this.GridController.SendMessage("OnFingerDrag", (object) gesture, SendMessageOptions.DontRequireReceiver);
    }
  }

    /// <summary>
    /// Removing a handler that is not attached is a no-op for C# events, so this can be called
    /// repeatedly.
    /// </summary>
    public void ClearGestureEvent()
    {
        FingerGestures.OnGestureEvent -= OnFingerGestures_GestureEvent;
    }

  protected override void OnDestroy()
  {
    FingerGestures.OnGestureEvent -= OnFingerGestures_GestureEvent;

    if(StructureArtLoader != null)
    {
      StructureArtLoader.LoadCompleted -= OnStructureArt_LoadCompleted;
      StructureArtLoader.LoadFailed -= OnStructureArt_LoadFailed;
      StructureArtLoader = null;
    }
    if(this.WorkerHarness != null)
    {
      this.WorkerHarness.RemoveFromWorkerHarnessDictionary();
    }
    if(this.GuestHarness != null)
    {
      this.GuestHarness.RemoveFromGuestHarnessDictionary();
    }
    if(this.GridController != null)
    {
      this.GridController.PositionChanged -= new System.EventHandler(this.OnGridController_PositionChanged);
      this.GridController.RotationChanged -= new System.EventHandler(this.OnGridController_RotationChanged);
    }
    // A prebuild was never registered, so only placed structures are unregistered and have their
    // footprint made walkable again.
    if (ViewModel.UserStructureObject.ActionType != "prebuild" && this.StructureArt != null && this.GridController != null && this.GridController.GridSystem != null)
    {
      this.GridController.Unregister();
            
      GraphUpdateObject guo = new GraphUpdateObject();
      // The bounds shrink by 0.1 on X and Z, matching the inset used for the touch collider and
      // fallback cube, so that neighbouring tiles are left alone.
      guo.bounds = new Bounds(this.GridController.LastPosition, new Vector3(this.GridController.LastScale.x - 0.1f, 0f, this.GridController.LastScale.z - 0.1f));
      guo.modifyWalkability = true;
      guo.setWalkability = true;
      guo.resetPenaltyOnPhysics = false;
      if (AstarPath.active != null)
      {
        AstarPath.active.UpdateGraphs(guo);
      }
    }
    base.OnDestroy();
  }

  /// <summary>
  /// The loader is created and hooked once; later calls reuse it, so the completion handlers are
  /// never attached twice.
  /// </summary>
  private void InitStructureArt()
  {
    if(StructureArtLoader == null)
    {
      StructureArtLoader = ((UnityEngine.Component) this.ContentView).gameObject.AddComponent<ArtLoader>();
      StructureArtLoader.LoadCompleted += OnStructureArt_LoadCompleted;
      StructureArtLoader.LoadFailed += OnStructureArt_LoadFailed;
    }

    StructureArtLoader.AssetBundleName = this.ViewModel.UserStructureObject.BundleName;
    StructureArtLoader.PrefabName = this.ViewModel.UserStructureObject.PrefabPath;
    StructureArtLoader.Load();
  }

  /// <summary>
  /// Points the worker harness's first slot at WorkerSpot1, or at RepairSpot for an "adventure"
  /// structure that is locked, broken or under repair; it acts only once a WorkerHarness child
  /// exists under the art.
  /// </summary>
  private void UpdateSpot()
  {
    string structureType = this.ViewModel.UserStructureObject.StructureType;
    string actionType = this.ViewModel.UserStructureObject.ActionType;

    if (this.StructureArt == null)
    {
      return;
    }
    Transform harnessTrans = this.StructureArt.Find("WorkerHarness");
    GameObject go = harnessTrans != null ? harnessTrans.gameObject : null;
    if (go != null)
    {
      Transform trans = this.StructureArt.FindChild("Object/WorkerSpot1");
      if (actionType == "locked" || actionType == "broken" || actionType == "repair")
      {
        if (structureType == "adventure")
        {
          trans = this.StructureArt.FindChild("Object/RepairSpot");
        }
      }
      
      if (trans != null && this.WorkerHarness != null)
      {
        ((CustomHarness) this.WorkerHarness).CustomPositions[0] = trans.transform;
      }
    }
  }


  /// <summary>
  /// Builds a child "WorkerHarness" object under the art: a CustomHarness at the worker spot when
  /// the prefab has one, otherwise a RingHarness around the footprint.
  /// </summary>
  protected virtual void InitStructureHarness()
  {
    string structureType = this.ViewModel.UserStructureObject.StructureType;
    string actionType = this.ViewModel.UserStructureObject.ActionType;
    
    GameObject go = new GameObject { name = "WorkerHarness" };
    go.transform.parent = this.StructureArt.gameObject.transform;
    go.transform.localPosition = Vector3.zero;
    go.transform.localRotation = Quaternion.identity;
    go.transform.localScale = Vector3.one;
    Transform WorkerSpot1 = this.StructureArt.FindChild("Object/WorkerSpot1");

    if (actionType == "locked" || actionType == "broken" || actionType == "repair")
    {
      if (structureType == "adventure")
      {
        WorkerSpot1 = this.StructureArt.FindChild("Object/RepairSpot");
      }
    }

    if(WorkerSpot1 != null)
    {
      WorkerHarness = go.AddComponent<CustomHarness>();
      WorkerHarness.RotatesWithObject = true;
      ((CustomHarness) WorkerHarness).CustomPositions[0] = WorkerSpot1.transform;

      
      Transform entrance = StructureArt.FindChild("Object/Entrance");
      if (entrance != null)
      {
        ((CustomHarness)WorkerHarness).Entrance = entrance.transform;
      }
    }
    else
    {
      WorkerHarness = go.AddComponent<RingHarness>();
      WorkerHarness.RotatesWithObject = false;
      ((RingHarness) WorkerHarness).PositionDistance = Mathf.Sqrt(this.ViewModel.UserStructureObject.SizeX / 2f * (this.ViewModel.UserStructureObject.SizeX / 2f) + this.ViewModel.UserStructureObject.SizeZ / 2f * (this.ViewModel.UserStructureObject.SizeZ / 2f));
      go.transform.localEulerAngles = new Vector3(0, 135f, 0);
    }
    WorkerHarness.UserStructureObject = ViewModel.UserStructureObject;
    // Exactly one worker position is offered.
    WorkerHarness.MaxPositions = 1;
    WorkerHarness.AddToWorkerHarnessDictionary();
    
    // Only these structure types get a guest harness with one slot per spot.
    if (structureType == "facility" ||
      structureType == "serving_spot" ||
      structureType == "special_wine_table" ||
      structureType == "pet_house")
    {
      go = new GameObject { name = "GuestHarness" };
      go.transform.parent = this.StructureArt.gameObject.transform;
      go.transform.localPosition = Vector3.zero;
      go.transform.localRotation = Quaternion.identity;
      go.transform.localScale = Vector3.one;
      GuestHarness = go.AddComponent<CustomHarness>();
      GuestHarness.RotatesWithObject = true;
      GuestHarness.UserStructureObject = ViewModel.UserStructureObject;
      GuestHarness.MaxPositions = ViewModel.UserStructureObject.SpotCount;
      // Prefab spots are named from 1 while slots are indexed from 0, so GuestSpot1 fills slot 0;
      // a missing spot is logged and its slot is left as it was.
      for (int i = 1; i <= ViewModel.UserStructureObject.SpotCount; i++)
      {
        Transform guestSpot = this.StructureArt.FindChild("Object/GuestSpot" + i);
        if (guestSpot != null)
        {
          GuestHarness.CustomPositions[i - 1] = guestSpot.transform;
        }
        else
        {
          Debug.LogError(string.Format("user structure {0} spot {1} not found!",
            ViewModel.UserStructureObject.UserStructureId,
            i));
        }
      }
      Transform entrance = StructureArt.FindChild("Object/Entrance");
      if (entrance != null)
      {
        GuestHarness.Entrance = entrance.transform;
      }
      else
      {
        Debug.LogError(string.Format("user structure {0} entrance not found!",
          ViewModel.UserStructureObject.UserStructureId));
      }
      GuestHarness.AddToGuestHarnessDictionary();
    }
  }

  /// <summary>
  /// Renderers under the object, inactive ones included, move to sorting layer 1 while selected and
  /// back to 0 otherwise; the sprites are then re-oriented.
  /// </summary>
  private void OnStructureObjectChanged()
  {
    if(!((Object) this.StructureObject != (Object) null))
    {
      return;
    }
    foreach (Renderer componentsInChild in this.StructureObject.GetComponentsInChildren<Renderer>(true))
    {
      if (Selected)
      {
        componentsInChild.sortingLayerID = 1;
      }
      else
      {
        componentsInChild.sortingLayerID = 0;
      }
    }
    RotateSprite();
  }

  /// <summary>
  /// After the art loads, gestures are forwarded, walkability is set, and the harnesses, state
  /// lookup, appearance and sorting are set up in that order.
  /// </summary>
  protected virtual void OnStructureArt_LoadCompleted(object sender, System.EventArgs e)
  {
    this.StructureArt = this.StructureArtLoader.Art;
    if(!((Object) this.StructureArt != (Object) null))
    {
      return;
    }

    this.StructureArt.GetTouchColliders().AddGestureForwardEvents(this.GridController.gameObject);
    this.StructureObject = this.StructureArt.FindChild("Object");

    StartViewModel startViewModel = null;
    var structureVM = this.ViewModel.GetVisibleViewModel();
    // This is an exact type match, so a subclass of StartViewModel is not treated as the start
    // screen.
    if (structureVM.GetType().Equals(typeof(StartViewModel)))
    {
        startViewModel = structureVM as StartViewModel;
    }

    // While the start screen's tile group has not loaded, walkability marking waits for its load
    // event; otherwise it runs now.
    if (startViewModel != null && !startViewModel.LoadedTileGroup)
    {
        startViewModel.OnTileGroupLoaded += OnStructureArtChanged;
    }
    else
    {
        OnStructureArtChanged();
    }

    this.OnStructureObjectChanged();
    this.InitStructureHarness();
    
    this.StatePending = this.StructureArt.FindChild("Object/State_Pending");
    this.StateConstruction = this.StructureArt.FindChild("Object/State_Construction");
    this.StateBroken = this.StructureArt.FindChild("Object/State_Broken");
    this.State1 = this.StructureArt.FindChild("Object/State_1");

    UpdateStructureAppearance();

    _sortOrderModifier = ((UnityEngine.Component) this.StructureArt).gameObject.AddComponent<SortOrderModifier>();
    _sortOrderModifier.SetSortingOrder((int) this.GridController.IsoPosition.x * 10);

    this.StructureAnimation = GetComponentInChildren<SkeletonAnimation>();

    if (this.StateConstruction != null)
    {
      // Removes the model rotation from the construction child's world Y angle, e.g. a world Y of
      // 90 with Rotation 90 gives a local Y of 0.
      this.StateConstruction.localEulerAngles = new Vector3(0.0f, this.StateConstruction.eulerAngles.y - this.ViewModel.UserStructureObject.Rotation, 0.0f);
      this.RotateSprite();
    }
  }

  /// <summary>
  /// Stands in a unit cube, raised 0.5 so its base is on the ground and inset 0.1 from the
  /// footprint, with its collider removed. StructureObject and the state children stay null here,
  /// so later appearance updates leave the cube unchanged.
  /// </summary>
  protected virtual void OnStructureArt_LoadFailed(object sender, System.EventArgs e)
  {
    GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Cube);
    Object.Destroy(obj.collider);
    obj.transform.parent = this.ContentView;
    obj.transform.localPosition = new Vector3(0.0f, 0.5f, 0.0f);
    obj.transform.localScale = new Vector3(this.ViewModel.UserStructureObject.SizeX - 0.1f, 1f, this.ViewModel.UserStructureObject.SizeZ - 0.1f);
    this.StructureArt = obj.transform;

    InitStructureHarness();
  }

  private void InitGridController()
  {
    this.GridController.Size = new Vector3((float) this.ViewModel.UserStructureObject.SizeX, 0.0f, (float) this.ViewModel.UserStructureObject.SizeZ);
    CreateFingerCollider();
  }

  private void CreateFingerCollider()
  {

    // The finger collider is inset 0.1 from the footprint, and its gestures go to the view
    // controller's object.
    var boxCollider = this.GridController.gameObject.CreateFingerCollider(new Vector3(this.ViewModel.UserStructureObject.SizeX - 0.1f, 0.0f, (this.ViewModel.UserStructureObject.SizeZ - 0.1f)));
    boxCollider.AddGestureForwardEvents(this.CollectionView.ViewController.gameObject);
  }

  /// <summary>
  /// Looks up the blob, then queues a pathfinding update that marks the art's pathfinding colliders
  /// unwalkable when the art is active, and flushes graph updates.
  /// </summary>
  private void OnStructureArtChanged()
  {
    StructureBlob = StructureArt.FindChild("Blob");
    AstarPath.RegisterSafeUpdate(() => 
        {
            if (this.StructureArt != null &&
                this.StructureArt.gameObject.activeSelf)
            {
              foreach (Collider childCollider in this.StructureArt.GetPathFindingColliders())
              {
                childCollider.SetWalkability(false);
              }
            }
            AstarPath.active.FlushGraphUpdates();
        }
    );
  }

  protected virtual void OnConstructionArtLoaded()
  {

  }
  private void OnConstructureArtChanged()
  {

  }

  private void OnIntersectChanged(object sender, System.EventArgs e)
  {

  }

  /// <summary>
  /// Stops any running bounce without completing it (Kill(false)) and clears the reference.
  /// </summary>
  public virtual void ShowTapEffect()
  {
    if(this.StructureArt == null)
    {
      return;
    }

    if (this.mBounceSequence != null)
    {
      this.mBounceSequence.Kill(false);
      this.mBounceSequence = null;
    }
    if(this.mBounceSequence != null && this.mBounceSequence.IsComplete())
    {
    }
  }

  /// <summary>
  /// Casts from the mouse position against the "Grid" layer up to 1000 units; a miss leaves the
  /// position at the origin.
  /// </summary>
  private Vector3 FindSuitablePosition()
  {
    var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
    RaycastHit hit;

    Vector3 pos = new Vector3();
    if (Physics.Raycast(ray, out hit, 1000, 1 << LayerMask.NameToLayer("Grid")))
    {
      pos = hit.point;
    }

    Vector3 position = new Vector3(pos.x, 0f, pos.z);

    return position;
  }

  /// <summary>
  /// Editing needs the initial tutorial done, the special wine tutorial done for a special wine
  /// factory, an idle or cooldown action, AllowEdit set, no worker waiting and no worker assigned.
  /// </summary>
  public bool CanEdit()
  {
    if(!ViewModel.UserDataService.IsInitTutorialFinished())
    {
      return false;
    }

    if(ViewModel.UserStructureObject.StructureType == "special_wine_factory" && !ViewModel.UserDataService.IsTutorialFinished("FinishCraftSpecialWine1"))
    {
        return false;
    }
    
    return (ViewModel.UserStructureObject.ActionType == "idle" || ViewModel.UserStructureObject.ActionType == "cooldown") &&
                (ViewModel.UserStructureObject.AllowEdit && !ViewModel.UserStructureObject.IsWaitingWorker) &&
                ViewModel.UserStructureObject.WorkerUserCharacterId == 0;
  }

  /// <summary>
  /// Lifts the structure out of the grid for moving; a placed structure is unregistered and its
  /// footprint made walkable while it is being dragged.
  /// </summary>
  public void BeginEdit()
  {
    if(ViewModel.UserStructureObject.ActionType != "prebuild")
    {
      GridController.Unregister();
    }
    GridController.AllowDragging = true;
    GridController.CheckIntersect();

    if(this.GuestHarness != null)
    {
      // Occupied guest spots are freed through the view model before the guest harness is hidden.
      if(this.GuestHarness.HasOccupiedSlot())
      {
        ViewModel.FreeSpotCommand.Execute(null);
      }
      this.GuestHarness.gameObject.SetActive(false);
    }

    if(this.StructureBlob != null)
    {
      this.StructureBlob.gameObject.SetActive(false);
    }

    // Raises the art 0.5 over 0.3 seconds as a lifted cue; EndEdit lowers it again.
    this.StructureArt.DOLocalMoveY(0.5f, 0.3f);

    if(ViewModel.UserStructureObject.ActionType != "prebuild")
    {
      AstarPath.RegisterSafeUpdate(() => 
          {
            if (this.StructureArt != null &&
                this.StructureArt.gameObject.activeSelf)
            {
              foreach (Collider childCollider in this.StructureArt.GetPathFindingColliders())
              {
                childCollider.SetWalkability(true);
              }
            }
            AstarPath.active.FlushGraphUpdates();
        }
      );
    }

    // Lets a remove-prebuild message cancel this edit while it is in progress.
    _removePreBuildToken = Subscribe<RemovePreBuildStructureMessage>(OnRemovePreBuildStructureMessage);

    OnStructureObjectChanged();
    
    Mvx.Resolve<HUDViewModel>().IsEditing = true;

    MonoSingleton<CameraController>.Instance.AllowUserInput = true;
  }

  /// <summary>
  /// Unsubscribes first so it runs once, and cancels only a structure still in prebuild and not
  /// waiting for a worker.
  /// </summary>
  private void OnRemovePreBuildStructureMessage(RemovePreBuildStructureMessage message)
  {
    Unsubscribe(_removePreBuildToken);
    if (ViewModel.UserStructureObject.ActionType != "prebuild" || ViewModel.UserStructureObject.IsWaitingWorker)
    {
      return;
    }
    this.CancelEdit();
  }

  /// <summary>
  /// Abandons a placement: it stops drag input, shows the blob again, deselects the cell and
  /// removes the prebuild through the view model.
  /// </summary>
  public void CancelEdit()
  {
    ClearGestureEvent();
    GridController.AllowDragging = false;

    if(this.StructureBlob != null)
    {
      this.StructureBlob.gameObject.SetActive(true);
    }

    this.DeselectSelf();
    OnStructureObjectChanged();
    ViewModel.RemovePreBuildCommand.Execute(null);

    Mvx.Resolve<HUDViewModel>().IsEditing = false;
  }

  /// <summary>
  /// Commits a move or placement; if the current spot intersects, the controller returns to its
  /// last saved transform before registering, so it is never registered on an overlapping spot.
  /// </summary>
  public void EndEdit(bool rush = false)
  {
    ClearGestureEvent();
    Unsubscribe(_removePreBuildToken);
    if (GridController.IsIntersect)
    {
      GridController.RestoreFromLastTransform();
    }
    GridController.Register();
    GridController.AllowDragging = false;

    StructureArt.DOLocalMoveY(0.0f, 0.2f).SetEase(Ease.InQuad);
    if (this.GuestHarness != null)
    {
      this.GuestHarness.gameObject.SetActive(true);
    }

    if(this.StructureBlob != null)
    {
      this.StructureBlob.gameObject.SetActive(true);
    }

    // Blocks the footprint for pathfinding again, the reverse of BeginEdit.
    AstarPath.RegisterSafeUpdate(() =>
    {
      if (this.StructureArt != null &&
          this.StructureArt.gameObject.activeSelf)
      {
        foreach (Collider childCollider in this.StructureArt.GetPathFindingColliders())
        {
          childCollider.SetWalkability(false);
        }
      }
      AstarPath.active.FlushGraphUpdates();
    }
    );

    ViewModel.UserStructureObject.PositionX = this.ContentView.localPosition.x;
    ViewModel.UserStructureObject.PositionZ = this.ContentView.localPosition.z;
    // The cast truncates, so a local Y angle of 269.9999 is stored as 269.
    ViewModel.UserStructureObject.Rotation = (int)this.ContentView.localEulerAngles.y;
    
    // A prebuild is sent to build, passing the rush flag; anything else is sent as a move.
    if(ViewModel.UserStructureObject.ActionType == "prebuild")
    {
      ViewModel.BuildCommand.Execute(rush);
    }
    else
    {
      ViewModel.MoveCommand.Execute(null);
    }

    this.DeselectSelf();

    Mvx.Resolve<HUDViewModel>().IsEditing = false;

    this.OnStructureObjectChanged();
  }

  /// <summary>
  /// True as soon as any child renderer is a sprite or uses the Spine skeleton shader.
  /// </summary>
  private bool Is2D
  {
    get
    {
      Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>();
      foreach (Renderer r in renderers)
      {
        if (r != null)
        {
          if (r is SpriteRenderer || r.sharedMaterial.shader.name == "Spine/Skeleton")
          {
            return true;
          }
        }
      }
      return false;
    }
  }

  /// <summary>
  /// Sprite-like state children are stretched to 1.2 on Y and face the camera in world space: a
  /// rotation of 90 gives 90/90 = 1, which is odd, so 45 degrees; 180 gives 2, which is even, so
  /// -135.
  /// </summary>
  private void RotateSprite()
  {
    var states = new System.Collections.Generic.List<GameObject>((IEnumerable<GameObject>) this.gameObject.FindChildren("State"));
    for (int i = 0; i < states.Count; i++)
    {
      Renderer renderer = states[i].GetComponentInChildren<Renderer>();
      if (renderer != null)
      {
        if (renderer is SpriteRenderer || renderer.sharedMaterial.shader.name == "Spine/Skeleton" || renderer.sharedMaterial.shader.name == "Unlit/Transparent Colored")
        {
          states[i].transform.localScale = new Vector3(1, 1.2f, 1);
          if(Mathf.RoundToInt(this.GridController.Rotation.y / 90f) % 2 == 0)
          {
            states[i].transform.eulerAngles = new Vector3(0, -135f, 0);
          }
          else
          {
            states[i].transform.eulerAngles = new Vector3(0, 45f, 0);
          }
        }
      }
    }
    return;
  }

  /// <summary>
  /// Turns the structure 90 degrees and saves the transform only if it does not intersect, so a
  /// later EndEdit can revert to the last valid rotation.
  /// </summary>
  public void RotateSelf()
  {
    ClearGestureEvent();

    float num = this.GridController.Rotation.y + 90f;
    this.GridController.Rotation = new Vector3(0f, num, 0f);
    this.GridController.Align();
    this.RotateSprite();
    this.GridController.UpdateMovePlane();
    if (this.GridController.CheckIntersect())
      return;
    this.GridController.SaveLastTransform();
  }

  /// <summary>
  /// Does nothing unless the cell is selected.
  /// </summary>
  public void DeselectSelf()
  {
    if(!Selected)
    {
      return;
    }
    IndexPath indexPathForCell = this.CollectionView.IndexPathForCell(this);
    this.CollectionView.DeselectItem(indexPathForCell, true, true);
  }

  /// <summary>
  /// Does nothing unless the cell is highlighted.
  /// </summary>
  public void UnhighlightSelf()
  {
    if(!Highlighted)
    {
      return;
    }
    IndexPath indexPathForCell = this.CollectionView.IndexPathForCell(this);
    this.CollectionView.UnhighlightItem(indexPathForCell, true, true, false);
  }
}
