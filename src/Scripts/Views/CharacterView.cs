/*
 * Base view for one character cell. Once a view model is available, it gets the character art
 * either by spawning a pooled prefab or through an ArtLoader; if loading fails, only a capsule
 * placeholder is placed. When the art is ready it is positioned, given a gesture trigger collider,
 * a blob shadow and an AI rig from a second pool. The AI rig may wait until the start screen
 * reports that its structures have loaded. Property changes on the character object are copied
 * into the AI's working memory, and OnDestroy unhooks events and returns the rig to its pool.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using Vectrosity;
using System;
using System.Timers;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using PathologicalGames;
using Cirrious.MvvmCross.ViewModels;
using UnityEngine;

/// <summary>
/// Clicks on the child art in the scene view select this object in the editor.
/// </summary>
[SelectionBase]
public abstract class CharacterView : BaseCollectionViewCell<UserCharacterViewModel>
{
    /// <summary>
    /// Looked up in Awake; AddAI spawns rigs from it and OnDestroy despawns them back into it.
    /// </summary>
    protected SpawnPool _aiSpawnPool;
    
    private Transform _CachedTransform;
    private CapsuleCollider _fingerCollider;
    /// <summary>
    /// Start view model holding AddAI on its OnStructureLoaded event, kept so OnDestroy can remove
    /// that handler.
    /// </summary>
    private StartViewModel _structureLoadedSource;
    /// <summary>
    /// Assigned to the art's Animator in AddAI.
    /// </summary>
    public RuntimeAnimatorController DefaultAnimatorController;
    /// <summary>
    /// Added to the art's GameObject at the end of AddAI.
    /// </summary>
    public BrineTor.Controllers.AttachmentController AttachmentController;

    protected Transform CachedTransform
    {
        get
        {
            return _CachedTransform;
        }
    }
    
    /// <summary>
    /// Created on ContentView only when the pool has no prefab for this character.
    /// </summary>
    public ArtLoader CharacterArtLoader {get;set;}
    public Transform CharacterArt {get;set;}
    public Transform CharacterBlob {get;set;}
    /// <summary>
    /// If set before the art completes, its follow target is pointed at the art.
    /// </summary>
    public CharacterPopoverView PopoverView {get;set;}

    /// <summary>
    /// Null until AddAI runs, which is why the memory handlers test it first.
    /// </summary>
    public RAIN.Core.AIRig AIRig {get;set;}
    public Transform AITransform {get;set;}
    /// <summary>
    /// These read through AIRig and cast with as, so they are valid only after AddAI and give null
    /// if the component has another type.
    /// </summary>
    public RAIN.Minds.BasicMind AIMind
    {
        get
        {
            return AIRig.AI.Mind as RAIN.Minds.BasicMind;
        }
    }
    public RAIN.Memory.BasicMemory AIMemory
    {
        get
        {
            return AIRig.AI.WorkingMemory as RAIN.Memory.BasicMemory;
        }
    }
    public RAIN.Navigation.AstarNavigator AINavigator
    {
        get
        {
            return AIRig.AI.Navigator as RAIN.Navigation.AstarNavigator;
        }
    }
    public RAIN.Motion.CharacterMotor AIMotor
    {
        get
        {
            return AIRig.AI.Motor as RAIN.Motion.CharacterMotor;
        }
    }

    protected override void Awake()
    {
		base.Awake();

		_CachedTransform = transform;
        // The indexer looks the pool up by name, so a missing pool fails here during Awake.
        _aiSpawnPool = PoolManager.Pools["SpawnPool (AI)"];

        // ViewModel is needed by everything below, so this work waits until a data context is set.
        this.DelayBind(() => {
            var set = this.CreateBindingSet<CharacterView, UserCharacterViewModel>();
            set.Apply();
            
            InitCharacterArt();

            // Weak subscriptions; the tokens go to AddDisposable so they end with the view.
            AddDisposable(ViewModel.UserCharacterObject.WeakSubscribe(
                () => ViewModel.UserCharacterObject.ActionType, OnActionTypeChanged));
            AddDisposable(ViewModel.UserCharacterObject.WeakSubscribe(
                () => ViewModel.UserCharacterObject.ActionUserStructureId, OnActionUserStructureIdChanged));
        });
	}

    /// <summary>
    /// Parameters default to null so the handler can also be called directly; a change made before
    /// AddAI is not pushed until the property changes again.
    /// </summary>
    void OnActionTypeChanged(System.Object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        if((AIRig != null))
        {
            AIMemory.SetItem<string>("action_type", ViewModel.UserCharacterObject.ActionType);
        }
    }
    void OnActionUserStructureIdChanged(System.Object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        if((AIRig != null))
        {
            AIMemory.SetItem<int>("action_user_structure_id", ViewModel.UserCharacterObject.ActionUserStructureId);
        }
    }

    /// <summary>
    /// The capsule is centered at y 1 with height 2, so in art space it spans y 0 to 2 with radius
    /// 0.5; gestures on it are forwarded to the view controller's GameObject.
    /// </summary>
    protected void CreateFingerCollider()
    {
        _fingerCollider = CharacterArt.gameObject.AddComponent<CapsuleCollider>();
        _fingerCollider.isTrigger = true;
        _fingerCollider.center = new Vector3(0f, 1f, 0f);
        _fingerCollider.radius = 0.5f;
        _fingerCollider.height = 2f;

        _fingerCollider.AddGestureForwardEvents(CollectionView.ViewController.gameObject);
    }

    /// <summary>
    /// CreateFingerCollider must have run first, since _fingerCollider is only set there.
    /// </summary>
    public void SetFingerCollider(bool enabled)
    {
        _fingerCollider.enabled = enabled;
    }

    private SpawnPool _CharacterSpawnPool;
    /// <summary>
    /// The pool is looked up on first access and cached afterwards.
    /// </summary>
    public SpawnPool CharacterSpawnPool
    {
        get
        {
            return _CharacterSpawnPool == null ?
                (_CharacterSpawnPool = PoolManager.Pools["SpawnPool (Character)"]) : _CharacterSpawnPool;
        }
    }
    
    /// <summary>
    /// The pool key is the character name without spaces, e.g. "Old Man" becomes "OldMan". A pooled
    /// hit calls the completion or failure handler directly; otherwise the loader's events call the
    /// same handlers.
    /// </summary>
    void InitCharacterArt()
    {
        if (CharacterSpawnPool.prefabs[ViewModel.UserCharacterObject.CharacterName.Replace(" ", string.Empty)])
        {
            CharacterArt = CharacterSpawnPool.Spawn(ViewModel.UserCharacterObject.CharacterName.Replace(" ", string.Empty));
            if(CharacterArt)
            {
                OnCharacterArt_LoadCompleted();
            }
            else
            {
                OnCharacterArt_LoadFailed();
            }
        }
        else
        {
            // The loader and its event handlers are set up once, so later calls reuse them without
            // adding duplicate handlers.
            if (CharacterArtLoader == null)
            {
                CharacterArtLoader = ContentView.gameObject.AddComponent<ArtLoader>();
                CharacterArtLoader.LoadCompleted += OnCharacterArt_LoadCompleted;
                CharacterArtLoader.LoadFailed += OnCharacterArt_LoadFailed;
            }
            CharacterArtLoader.AssetBundleName = ViewModel.UserCharacterObject.BundleName;
            CharacterArtLoader.PrefabName = ViewModel.UserCharacterObject.PrefabPath;
            
            CharacterArtLoader.Load();
        }
    }

    /// <summary>
    /// Loader art takes precedence when present; the pooled path keeps the spawned CharacterArt.
    /// The art must be parented and placed before AddAI, which parents the AI rig under it.
    /// </summary>
    protected virtual void OnCharacterArt_LoadCompleted(System.Object sender = null, System.EventArgs e = null)
    {
        if (CharacterArtLoader != null && CharacterArtLoader.Art != null)
        {
            CharacterArt = CharacterArtLoader.Art;
        }

        CharacterArt.parent = ContentView;
        CharacterArt.localPosition = new Vector3(
            ViewModel.UserCharacterObject.PositionX,
            0f,
            ViewModel.UserCharacterObject.PositionZ);
        // This sets world-space yaw from Rotation, unlike the local position above.
        CharacterArt.eulerAngles = new Vector3(
            0f,
            ViewModel.UserCharacterObject.Rotation,
            0f);
        CharacterArt.localScale = Vector3.one;
        if (PopoverView != null)
        {
            PopoverView.Follow.Target = CharacterArt;
        }

        CreateFingerCollider();
        
        // The exact-type test means subclasses of StartViewModel take the immediate AddAI path.
        var startViewModel = default(StartViewModel);
        var visibleViewModel = ViewModel.GetVisibleViewModel();
        if(visibleViewModel.GetType().Equals(typeof(StartViewModel)))
            startViewModel = visibleViewModel as StartViewModel;

        if(startViewModel != null && !startViewModel.LoadedStructure)
        {
            startViewModel.OnStructureLoaded += AddAI;
            _structureLoadedSource = startViewModel;
        }
        else
        {
            AddAI();
        }

        // Prepare to display blob.
        var prefab = Resources.Load("Shadows/Blob") as GameObject;
        var blobObject = GameObject.Instantiate(
            prefab,
            Vector3.zero,
            Quaternion.identity) as GameObject;
        blobObject.transform.parent = CharacterArt;
        // The blob is raised 0.01 so it sits just above the art's ground plane at y 0.
        blobObject.transform.localPosition = new Vector3(0f, 0.01f, 0f);
        blobObject.transform.localRotation = Quaternion.identity;
        blobObject.transform.localScale = Vector3.one;
        blobObject.layer = LayerMask.NameToLayer("Default");
        blobObject.name = "Blob";
        CharacterBlob = blobObject.transform;
    }
    /// <summary>
    /// The pool prefab name comes from the view model's type name, e.g. a type named GuestViewModel
    /// gives "Guest" and spawns "GuestAI".
    /// </summary>
    public void AddAI()
    {
        string aiName = ViewModel.GetType().ToString().Replace("ViewModel", string.Empty);

        AITransform = _aiSpawnPool.Spawn(aiName+"AI");
        AITransform.parent = CharacterArt;
        AITransform.localPosition = Vector3.zero;
        AITransform.localRotation = Quaternion.identity;
        AITransform.localScale = Vector3.one;
        
        AIRig = AITransform.GetComponentInChildren<RAIN.Core.AIRig>();
        AIRig.AI.Body = CharacterArt.gameObject;
        AIRig.UseUnityMessages = true;
        
        AIMotor.UnityAnimator = AIRig.AI.Body.GetComponentInChildren<Animator>();
        AIMotor.UnityAnimator.runtimeAnimatorController = DefaultAnimatorController;
        // The navigator's target starts where the character already stands.
        AINavigator.pathFinder.TargetPosition = CharacterArt.localPosition;

        AttachmentController = CharacterArt.gameObject.AddComponent<BrineTor.Controllers.AttachmentController>();
    }

    /// <summary>
    /// The default capsule is 2 tall, so placing its center at y 1 rests it on y 0. This path sets
    /// no finger collider, AI or blob.
    /// </summary>
    protected virtual void OnCharacterArt_LoadFailed(System.Object sender = null, System.EventArgs e = null)
    {
        var primitive = GameObject.CreatePrimitive(PrimitiveType.Capsule);
        GameObject.Destroy(primitive.collider);
        primitive.transform.parent = ContentView;
        primitive.transform.localPosition = new Vector3(0f, 1f, 0f);

        CharacterArt = primitive.transform;
    }

    protected override void OnDestroy()
    {
        if (CharacterArtLoader != null)
        {
            CharacterArtLoader.LoadCompleted -= OnCharacterArt_LoadCompleted;
            CharacterArtLoader.LoadFailed -= OnCharacterArt_LoadFailed;
            CharacterArtLoader = null;
        }

        if (_structureLoadedSource != null)
        {
            _structureLoadedSource.OnStructureLoaded -= AddAI;
            _structureLoadedSource = null;
        }

        // The rig is cleared of body, memory, behavior and Unity messages before despawning, so a
        // reused rig keeps no state from this character.
        if(_aiSpawnPool && AITransform)
        {
            AIRig.AI.Body = null;
            AIRig.AI.WorkingMemory.Clear();
            (AIRig.AI.Mind as RAIN.Minds.BasicMind).ResetBehavior();
            AIRig.UseUnityMessages = false;
            _aiSpawnPool.Despawn(AITransform);
            // The AI rig was parented under the art, so it is moved back under the pool's
            // transform.
            AITransform.parent = _aiSpawnPool.transform;
        }

		base.OnDestroy();
    }
}
