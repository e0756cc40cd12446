/*
 * Shows a facility structure together with event characters and an event prefab attached to its
 * art. After Awake, delayed binding creates two ArtLoader components, runs the refresh handlers
 * once and weakly subscribes to the view model's character list. Each refresh destroys the placed
 * characters and loads the list one entry at a time: each load completion places the art at its
 * event spot, adds a blob shadow and an animator state, then starts the next index through the
 * shared _loadIndex. When the structure art finishes loading, the refresh runs again, and
 * CheckLoadEventPrefab places an event prefab under the structure art.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BrineTor.Models;
using BrineTor.Controllers;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;

public class FacilityView : StructureView
{
	private DG.Tweening.Sequence _tweenSequence;
	/// <summary>
	/// Position of the character currently loading, shared by LoadEventCharacter and both loader
	/// callbacks; the next load starts only from the completion handler, so loads proceed one after
	/// another.
	/// </summary>
	private int _loadIndex = 0;

	/// <summary>
	/// Filled by InitializeBindings; the loader at position i loads EventCharacterObjectList[i].
	/// </summary>
	public List<ArtLoader> CharacterArtLoaderList = new List<ArtLoader> ();

	private Animator _animator {
		get;
		set;
	}

	public new FacilityViewModel ViewModel {
		get { return (FacilityViewModel)base.ViewModel;}
		set { base.ViewModel = value;}
	}

	public RuntimeAnimatorController DefaultAnimatorController;

	/// <summary>
	/// Character art placed by this view; destroyed and cleared on each list refresh.
	/// </summary>
	public List<Transform> EventCharacterArtList = new List<Transform> ();

	protected override void Awake ()
	{
		base.Awake ();

		// DelayBind defers InitializeBindings until a data context is set, since it reads
		// ViewModel.
		this.DelayBind (InitializeBindings);
	}

	/// <summary>
	/// Both refreshes rerun here because the spot lookup and the event prefab placement need
	/// StructureArt.
	/// </summary>
	protected override void OnStructureArt_LoadCompleted (object sender, EventArgs e)
	{
		base.OnStructureArt_LoadCompleted (sender, e);
		OnFacilityEventObjectChanged ();
		OnEventCharacterObjectListChanged ();
	}

	public void OnFacilityEventObjectChanged (object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		if (StructureArt == null) {
			return;
		}
	}

	/// <summary>
	/// Also the handler for list change notifications; it restarts loading from index 0 after
	/// destroying the existing characters.
	/// </summary>
	public void OnEventCharacterObjectListChanged (object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		UnloadEventCharacter ();
		_loadIndex = 0;
		LoadEventCharacter (_loadIndex);
		CheckLoadEventPrefab ();
	}

	/// <summary>
	/// Points the loader at this index to the entry's bundle and prefab and starts it. Returns
	/// without loading when there are no loaders or the list is null or too short, which ends the
	/// chain; with a list of 2, index 2 stops.
	/// </summary>
	private void LoadEventCharacter (int index)
	{
		if (CharacterArtLoaderList.Count == 0 || ViewModel.EventCharacterObjectList == null || ViewModel.EventCharacterObjectList.Count <= index) {
			return;
		}

		CharacterArtLoaderList [index].AssetBundleName = ViewModel.EventCharacterObjectList [index].AssetBundleName;
		CharacterArtLoaderList [index].PrefabName = ViewModel.EventCharacterObjectList [index].PrefabPath;
		CharacterArtLoaderList [index].Load ();
	}

	private void UnloadEventCharacter ()
	{
		foreach (var art in EventCharacterArtList) {
			UnityEngine.Object.Destroy (art.gameObject);
		}
		EventCharacterArtList.Clear ();
	}

	/// <summary>
	/// Runs when the loader at _loadIndex finishes; EventSpot 1 resolves "Object/EventSpot1" under
	/// the structure art, and the art is reset to that spot's local origin.
	/// </summary>
	private void OnCharacterArt_LoadCompleted (object sender, EventArgs e)
	{
		var spot = StructureArt.FindChild ("Object/EventSpot" + ViewModel.EventCharacterObjectList[_loadIndex].EventSpot.ToString ());
		var art = CharacterArtLoaderList[_loadIndex].Art;
		art.transform.parent = spot;
		art.transform.localPosition = Vector3.zero;
		art.transform.localRotation = Quaternion.identity;
		art.transform.localScale = Vector3.one;
		EventCharacterArtList.Add (art);

		// Blob shadow from Resources, parented to the character and raised 0.01 on local y.
		var shadowPrefab = Resources.Load ("Shadows/Blob") as GameObject;
		var shadowGO = UnityEngine.Object.Instantiate (shadowPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		shadowGO.transform.parent = art;
		shadowGO.transform.localPosition = new Vector3 (0f, 0.01f, 0f);
		shadowGO.transform.localRotation = Quaternion.identity;
		shadowGO.transform.localScale = Vector3.one;
		shadowGO.layer = LayerMask.NameToLayer ("Default");
		shadowGO.name = "Blob";

		// The character reuses the structure's animator controller and plays the state for its
		// spot, so EventSpot 1 plays "EventCharacter_01".
		var structureAnimatorController = StructureArt.GetComponent<Animator> ();
		_animator = art.gameObject.GetComponent<Animator> ();
		_animator.runtimeAnimatorController = structureAnimatorController.runtimeAnimatorController;
		_animator.Play ("EventCharacter_0" + ViewModel.EventCharacterObjectList [_loadIndex].EventSpot.ToString ());

		// Attachment uses the same state name and the structure id.
		var attachCtrl = art.gameObject.AddComponent<AttachmentController> ();
		attachCtrl.AttachGameObjectBySpot (_animator, ViewModel.UserStructureObject.StructureId, "EventCharacter_0" + ViewModel.EventCharacterObjectList [_loadIndex].EventSpot.ToString ());

		// Load next character
		LoadEventCharacter (_loadIndex += 1);
	}

	/// <summary>
	/// Logs a one-based number, so a failure at index 0 prints 1; no further load starts from here.
	/// </summary>
	private void OnCharacterArt_LoadFailed (object sender, EventArgs e)
	{
		Debug.Log ("Fail loading event character " + (_loadIndex + 1).ToString ());
	}

	protected override void OnDestroy ()
	{
		// Loader events are detached before the list is cleared.
		foreach (var artLoader in CharacterArtLoaderList) {
			artLoader.LoadCompleted -= OnCharacterArt_LoadCompleted;
			artLoader.LoadFailed -= OnCharacterArt_LoadFailed;
		}
		CharacterArtLoaderList.Clear ();
		base.OnDestroy ();
	}

	/// <summary>
	/// Event prefab instance parented under the structure art; null while none is shown.
	/// </summary>
	private GameObject _currentEventPrefab;

	/// <summary>
	/// With a facility event and nothing shown, loads "Event/" plus the event name without spaces,
	/// so "Harvest Fest" loads "Event/HarvestFest"; with an event already shown it returns early.
	/// When the resource is not found, any current prefab is destroyed.
	/// </summary>
	private void CheckLoadEventPrefab ()
	{
		if (StructureArt == null) {
			return;
		}

		string eventPrefab = string.Empty;
		// Switch prefab when necessary
		if (ViewModel.UserStructureObject.FacilityEventObject != null
			&& _currentEventPrefab == null) {
			eventPrefab = ViewModel.UserStructureObject.FacilityEventObject.EventName.Replace (" ", string.Empty);
		} else if (ViewModel.UserStructureObject.FacilityEventObject != null) {
			return;
		}

		var prefab = Resources.Load ("Event/" + eventPrefab) as GameObject;
		if (prefab == null) {
			UnloadEventPrefab ();
			return;
		}

		// Placed at the structure art's world position and rotation, then parented to it.
		var newEventGO = UnityEngine.Object.Instantiate (prefab, StructureArt.transform.position, StructureArt.transform.rotation) as GameObject;
		newEventGO.transform.parent = StructureArt.transform;
		_currentEventPrefab = newEventGO;
	}

	private void UnloadEventPrefab ()
	{
		if (_currentEventPrefab != null) {
			UnityEngine.Object.Destroy (_currentEventPrefab);
			_currentEventPrefab = null;
		}
	}

	/// <summary>
	/// Creates two loaders on this GameObject, wired to both character handlers, runs both
	/// refreshes once, then subscribes weakly so list changes rerun the character refresh;
	/// AddDisposable keeps the subscription.
	/// </summary>
	private void InitializeBindings ()
	{
		for (int i = 0; i < 2; i++) {
			var art = gameObject.AddComponent<ArtLoader> ();
			art.LoadCompleted += OnCharacterArt_LoadCompleted;
			art.LoadFailed += OnCharacterArt_LoadFailed;
			CharacterArtLoaderList.Add (art);
		}

		OnFacilityEventObjectChanged ();
		OnEventCharacterObjectListChanged ();

		AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.EventCharacterObjectList, OnEventCharacterObjectListChanged));
	}
}
