/*
 * Binds an order-board panel to its view model and turns the view model's property changes into
 * NGUI widgets, including one spot view per numbered child slot of SpotContainer. When the spot
 * list changes, spots whose index is no longer listed are closed, and the listed ones are created
 * or refreshed. UpdateSpot sets a spot's cooldown or idle look and its progress bar, and
 * SelectSpot recolours the frames. Collecting a reward plays a DOTween sequence with the id this,
 * which is paused and resumed as the view hides and shows. While the panel is visible, any tap
 * runs Send, and the camera's gesture recognizers stop using SendMessage until the panel
 * disappears.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.CrossCore.Converters;
using BrineTor.Messages;
using BrineTor.Services;
using BrineTor.Models;
using EvdaFen;
using DG.Tweening;
using EvdaFen.Simulation;

[MvxUnityView("Views/UI/OrderBoardPanelView")]
public class OrderBoardPanelView : BaseCollectionViewController<OrderBoardPanelViewModel>
{
	/// <summary>
	/// Sprite names for spot frames. SelectSpot picks the centre or side variant by whether a frame
	/// child's lowercased name contains "center", and picks selected, unselected or cooldown by
	/// selection and remaining cooldown.
	/// </summary>
	public static readonly string SPOT_SELECTED_CENTER_BACKGROUND 		= UI_Atlas.BoardSelectedCenter;
	public static readonly string SPOT_UNSELECTED_CENTER_BACKGROUND	= UI_Atlas.BoardUnselectedCenter;
	public static readonly string SPOT_COOLDOWN_CENTER_BACKGROUND 		= UI_Atlas.BoardCooldownCenter;
	public static readonly string SPOT_SELECTED_BACKGROUND 			= UI_Atlas.BoardSelectedSide;
	public static readonly string SPOT_UNSELECTED_BACKGROUND 			= UI_Atlas.BoardUnselectedSide;
	public static readonly string SPOT_COOLDOWN_BACKGROUND 			= UI_Atlas.BoardCooldownSide;

	public MvxCollectionViewSource Source;
	public UIButton CloseButton;
	public UIButton SendButton;
	public UIButton RemoveButton;
	public UIButton RushButton;

	public Transform RewardContainer;
	public UIPanel CountdownPanel;
	public UIPanel ItemListPanel;
	public Transform SpotContainer;
	public GameObject SpotTemplate;
	public UILabel RewardCoin;
	public UILabel RewardXP;
	public UILabel RemainCountdownLabel;
	public UILabel RushCurrencyLabel;

	public UILabel UserCoinLabel;
	public UILabel UserGemLabel;
	public Transform InteractEffectContainer;

	public Transform ButtonContainer;
	public GameObject BoxContainer;
	public GameObject BoxTemp;
	public GameObject Heart;

	public UITexture CharacterImage;
	/// <summary>
	/// Maps a spot index, parsed from a slot's name in ViewDidLoad, to that slot transform. A slot
	/// holds at most one spot view, because CreateSpot only instantiates into a slot whose
	/// childCount is 0.
	/// </summary>
	private Dictionary<int, Transform> SpotList;

	public AnimationCurve ItemCollectPositionCurve;
	public AnimationCurve ItemCollectScaleCurve;
	public AnimationCurve BoxMoveCurve;
	/// <summary>
	/// Set for the whole collect animation so that OnSpotClick ignores selection clicks until the
	/// cleanup callback clears it.
	/// </summary>
	private bool IsCollectingReward = false;
	/// <summary>
	/// Records that ViewWillDisappear actually paused tweens with id this, so ViewWillAppear
	/// toggles them back only in that case.
	/// </summary>
	private bool IsPaused = false;
	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();
		var set = this.CreateBindingSet<OrderBoardPanelView, OrderBoardPanelViewModel>();

		// The source is created and attached before the bindings, so the RequirementItemList
		// binding targets this instance.
		Source = new MvxCollectionViewSource (CollectionView);
		CollectionView.Source = Source;

		set.Bind(Source).To(vm => vm.RequirementItemList);
		set.Bind (RemainCountdownLabel).To (vm => vm.CurrentCountdown).
		WithConversion (Converters.TimerText, null);
		set.Bind (CloseButton).To (vm => vm.CloseCommand);
		set.Bind (SendButton).To (vm => vm.SendCommand);
		set.Bind (RemoveButton).To (vm => vm.RemoveCommand);
		set.Bind (RushButton).To (vm => vm.RushCommand);

		set.Bind (UserCoinLabel).To (vm => vm.UserDataObject.UserCoin).
			WithConversion(Converters.StringFormat, "{0}");

		set.Bind (UserGemLabel).To (vm => vm.UserDataObject.UserGem).
			WithConversion(Converters.StringFormat, "{0}");
			
		set.Apply ();

		// Each handler reads the current value back from ViewModel rather than from the event
		// args, so it can also be called directly with no arguments.
		AddDisposable (ViewModel.WeakSubscribe<UserOrderBoardRecordObject> (() => this.ViewModel.SelectedOrderBoardSpot, OnSelectedOrderBoardSpotChanged));
		AddDisposable (ViewModel.WeakSubscribe<List<UserOrderBoardRecordObject>> (() => this.ViewModel.OrderBoardSpotList, OnOrderBoardSpotListChanged));
		AddDisposable (ViewModel.WeakSubscribe<bool> (() => this.ViewModel.IsRewardEnable, OnIsRewardEnableChanged));
		AddDisposable (ViewModel.WeakSubscribe<bool> (() => this.ViewModel.IsCountingDown, OnIsCountingDownChanged));
		AddDisposable (ViewModel.WeakSubscribe<int> (() => this.ViewModel.RushCurrency, OnRushCurrencyChanged));
		AddDisposable (ViewModel.WeakSubscribe<Action> (() => this.ViewModel.CollectEffectAction, OnCollectEffectActionChanged));
		AddDisposable (ViewModel.WeakSubscribe<UserOrderBoardRecordObject> (() => this.ViewModel.UpdateOrderSpot, OnUpdateSpotChanged));
		AddDisposable (ViewModel.UserDataService.UserItemQuantityChanged.WeakSubscribe (OnUserItemChangedOnSpot));
		AddDisposable (ViewModel.UserDataService.OrderBoardTimeChanged.WeakSubscribe (OnSpotTimeChanged));

		SpotList = new Dictionary<int, Transform> ();

		// Every slot child must be named with an integer: int.Parse throws on any other name, and
		// Dictionary.Add throws on a repeated index.
		for (int i = 0; i < SpotContainer.childCount; i++) 
		{
			Transform tr = SpotContainer.GetChild (i);
			SpotList.Add (int.Parse(tr.name), tr);
		}



		// Alpha is forced to 1 and both panels start hidden. OnIsCountingDownChanged later shows
		// exactly one of them.
		CountdownPanel.alpha = ItemListPanel.alpha = 1f;
		CountdownPanel.gameObject.SetActive (false);
		ItemListPanel.gameObject.SetActive (false);

		Heart.SetActive (false);
	}

	void OnUpdateSpotChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateSpot (ViewModel.UpdateOrderSpot); 
	}

	void OnCollectEffectActionChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// Clearing CollectEffectAction at the end of the animation raises this handler again, and
		// the null check keeps that from starting a second animation.
		if(ViewModel.CollectEffectAction == null)
			return;

		IsCollectingReward = true;
		CloseButton.isEnabled = false;
		ButtonContainer.gameObject.SetActive (false);

		Animator BoxIcon = ((GameObject)UnityEngine.GameObject.Instantiate (BoxTemp)).GetComponent<Animator>();

		BoxIcon.transform.parent = BoxContainer.transform;
		BoxIcon.transform.localPosition = Vector3.zero;
		BoxIcon.transform.localScale = Vector3.one;

		Vector3 OriginPosition = BoxIcon.transform.parent.position;
		BoxIcon.transform.parent.gameObject.SetActive (true);
		BoxIcon.Play ("start", -1, 0f);


		// The box flies to the view of CurrentOrderBoardSpot, so that spot must have a live spot
		// view for the position tweens below.
		InnerElementView itemelement = GetSpotView(ViewModel.CurrentOrderBoardSpot.Index);

		// Timeline with offset 0.1: at 0.1s each requirement item starts a 1s flight to the box
		// while shrinking to 0, at 1s the box plays "putin", at 2.7s the box moves to the spot for
		// 1s, at 3.7s it shrinks over 0.3s, and at 3.9s the reward callback runs.
		Sequence mySequence = DOTween.Sequence ();
		mySequence.InsertCallback (1, delegate() {BoxIcon.Play ("putin", -1, 0f);});
		float offset = 0.1f;

		foreach (var item in ViewModel.RequirementItemList) 
		{
			var item1 = item;
			// Each item is flagged as collecting before its MovePositionX/Y are tweened to the
			// world position of BoxContainer, where the box sits.
			item1.InitPosition = true;
			item1.IsCollecting = true;
			mySequence.Insert(1*offset, DOTween.To(()=> item1.MovePositionX,x=> item1.MovePositionX = x, BoxIcon.transform.parent.position.x, 1f));
			mySequence.Insert(1*offset, DOTween.To(()=> item1.MovePositionY,x=> item1.MovePositionY = x, BoxIcon.transform.parent.position.y, 1f));
			mySequence.Insert (1*offset, DOTween.To (() => item1.Scale, x => item1.Scale = x, 0, 1));
		}

		mySequence.Insert(1*offset+2.6f, BoxIcon.transform.DOMoveY(itemelement.transform.position.y+0.05f, 1f).SetEase(Ease.Linear));
		mySequence.Insert(1*offset+2.6f, BoxIcon.transform.DOMoveX(itemelement.transform.position.x, 1f).SetEase(BoxMoveCurve));
		mySequence.Insert (1*offset+3.6f, BoxIcon.transform.DOScale (0, 0.3f));
		mySequence.InsertCallback (1*offset+3.8f, delegate() 
		{
			// Uses the "_happy" sprite variant when the atlas has it and otherwise falls back to
			// the base icon name.
			string charIconPath = ViewModel.CurrentOrderBoardSpot.CharacterIconPath + "_happy";
			itemelement.CharacterIcon.spriteName = itemelement.CharacterIcon.atlas.GetSprite(charIconPath) != null?charIconPath: ViewModel.CurrentOrderBoardSpot.CharacterIconPath;

			ViewModel.InteractEffect.UIEarnEffect(itemelement.CharacterIcon.transform.position, "coin", ViewModel.CurrentOrderBoardSpot.RewardCoin);
			ViewModel.InteractEffect.UIEarnEffect(itemelement.CharacterIcon.transform.position+new Vector3(0,-0.1f,0), "xp", ViewModel.CurrentOrderBoardSpot.RewardXp);
			ViewModel.UserDataService.PlayAudio("sfx_sell_order");

			Heart.transform.position = itemelement.ItemButton.transform.position + new Vector3(0,0.08f,0f);
			Heart.SetActive (true);

			// Cleanup runs once the spot's effect fade ends: it removes the heart and box,
			// restores the buttons, invokes the pending action once and clears it, and re-enables
			// closing. Exceptions are logged as warnings rather than thrown out of the tween
			// callback.
			itemelement.ShowEffect(()=>{
				try{
					Heart.SetActive (false);
					GameObject.Destroy(BoxIcon.gameObject);
					ButtonContainer.gameObject.SetActive (true);

					if(ViewModel.CollectEffectAction != null)
					{
						ViewModel.CollectEffectAction();
						ViewModel.CollectEffectAction = null;
					}

					CloseButton.isEnabled = true;
					IsCollectingReward = false;
					
				}catch(Exception e){
					Debug.LogWarning(e);
				}
			});
		});


		// The id lets DOTween.TogglePause(this) in ViewWillDisappear and ViewWillAppear pause and
		// resume this sequence.
		mySequence.Play().SetId(this);
	}

	/// <summary>
	/// The default-null parameters let the handler be called directly as well as through the
	/// subscription.
	/// </summary>
	void OnRushCurrencyChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		RushCurrencyLabel.text = ViewModel.RushCurrency.ToString ();
	}

	void OnIsCountingDownChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		CountdownPanel.gameObject.SetActive (ViewModel.IsCountingDown);
		ItemListPanel.gameObject.SetActive (!ViewModel.IsCountingDown);
	}


	void OnIsRewardEnableChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		// The reward labels show CurrentOrderBoardSpot's values, not those of
		// SelectedOrderBoardSpot.
		RewardContainer.gameObject.SetActive (ViewModel.IsRewardEnable);
		if (ViewModel.IsRewardEnable) {
			RewardCoin.text = ViewModel.CurrentOrderBoardSpot.RewardCoin.ToString();
			RewardXP.text = ViewModel.CurrentOrderBoardSpot.RewardXp.ToString();
		}
	}

	void OnOrderBoardSpotListChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		// Views in slots whose index is absent from the list are destroyed at once. Then every
		// listed record is created or refreshed. Example: with slots 0 to 3 and records for 0 and
		// 2, the views in 1 and 3 are removed and those in 0 and 2 are built or updated.
		foreach (var kvp in SpotList) {
			if (IsWasteSpot(kvp.Key))
				CloseSpot (kvp.Key, ()=>{}, true);
		}

		foreach (var record in ViewModel.OrderBoardSpotList) 
		{
			CreateSpot (record);
		}
	}

	void OnSelectedOrderBoardSpotChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		// A null selection changes nothing, so the previous highlight stays.
		if(ViewModel.SelectedOrderBoardSpot != null)
		{
			SelectSpot (ViewModel.SelectedOrderBoardSpot.Index);
		}
	}


	void OnGestureEvent(Gesture gesture)
	{
		// FingerGestures raises this for taps anywhere on screen, so any tap sends the order while
		// the handler is attached.
		if (gesture is TapGesture)
		{
			ViewModel.SendCommand.Execute(null);
		}
	}

	public override void ViewWillAppear (bool animated)
	{
		base.ViewWillAppear (animated);
		// Only resumes when ViewWillDisappear reported pausing something, so tweens that were not
		// running are not toggled.
		if (IsPaused) {
			IsPaused = false;
			DOTween.TogglePause (this);
		}
	}

	public override void ViewDidAppear (bool animated)
	{
		// The spots are rebuilt right after InitCommand runs, without waiting for a
		// property-change notification.
		ViewModel.InitCommand.Execute(null);
		OnOrderBoardSpotListChanged ();

		if (ViewModel.UserDataService.IsInitTutorialFinished ()) {
			DialogCharacterObject dialogCharacterObject = ViewModel.UserDataService.GetDialogCharacterObject ("Jon", "Idle");
			Publish (new ShowDialogCharacterMessage (this) { 
				DialogCharacterObject = dialogCharacterObject
			});

			// The character render texture is used only where the platform supports render
			// textures, and otherwise the texture is null.
			CharacterImage.mainTexture = UnityEngine.SystemInfo.supportsRenderTextures ? RenderTextureCameraController.Instance.GetOrCreateRenderTexture () : null;
		}

		base.ViewDidAppear (animated);
		FingerGestures.OnGestureEvent += this.OnGestureEvent;
		// Stops these camera recognizers from broadcasting via SendMessage while the panel is up.
		// ViewDidDisappear sets them back to true.
		EvdaFen.Simulation.CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
		EvdaFen.Simulation.CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
		EvdaFen.Simulation.CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
		EvdaFen.Simulation.CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
		EvdaFen.Simulation.CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;

		// RemoveButton stays hidden until that tutorial step is finished, and nothing in this view
		// shows it again.
		if (!ViewModel.UserDataService.IsTutorialFinished ("OpenSellCrafted1")) {
			RemoveButton.gameObject.SetActive (false);
		}
	}

	public override void ViewWillDisappear (bool animated)
	{
		// TogglePause returns the number of tweens it toggled, so a positive count means running
		// tweens were paused.
		if (DOTween.TogglePause (this) > 0) {
			IsPaused = true;
		}
		base.ViewWillDisappear (animated);
	}

	public override void ViewDidDisappear (bool animated)
	{
		FingerGestures.OnGestureEvent -= this.OnGestureEvent;
		EvdaFen.Simulation.CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
		EvdaFen.Simulation.CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
		EvdaFen.Simulation.CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
		EvdaFen.Simulation.CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
		EvdaFen.Simulation.CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;

		// The render texture is destroyed on every disappear, whether or not ViewDidAppear
		// requested one.
		RenderTextureCameraController.Instance.DestroyRenderTexture ();
		base.ViewDidDisappear (animated);
	}



	/// <summary>
	/// Returns true when no record in OrderBoardSpotList uses this index. An empty list therefore
	/// marks every slot for removal.
	/// </summary>
	bool IsWasteSpot(int index)
	{
		foreach (var record in ViewModel.OrderBoardSpotList) 
		{
			if (index == record.Index)
				return false;
		}

		return true;
	}

	/// <summary>
	/// Finds a spot view by its GameObject name, which CreateSpot sets to the index string, and
	/// returns null when none matches.
	/// </summary>
	InnerElementView GetSpotView(int index)
	{
		InnerElementView[] itemelementlist = SpotContainer.GetComponentsInChildren<InnerElementView> ();

		foreach (var item in itemelementlist) 
		{
			if (item.name.Equals (index.ToString ())) {
				return item;
			}
		}

		return null;
	}

	void OnSpotClick(GameObject go)
	{
		if (IsCollectingReward)
			return;

		// The clicked object is a spot's ItemButton, so its parent must be the spot view named
		// with the index.
		SelectSpot(int.Parse(go.transform.parent.name));
	}

	/// <summary>
	/// Returns without calling back for an empty slot. Otherwise it unhooks the click first, then
	/// destroys the view at once or after a 0.5s shrink, hiding both panels if that spot was
	/// selected.
	/// </summary>
	void CloseSpot(int index, Action callBack = null, bool now = false)
	{
		if (SpotList[index].childCount == 0)
			return;

		InnerElementView itemelement = SpotList[index].GetComponentInChildren<InnerElementView> ();
		InnerElementView spotView = itemelement;
		UIEventListener.Get (spotView.ItemButton.gameObject).onClick -= OnSpotClick;

		if (now) {
			if (spotView.Selected.activeSelf) {
				CountdownPanel.gameObject.SetActive (false);
				ItemListPanel.gameObject.SetActive (false);
			}
			UnityEngine.GameObject.Destroy (spotView.gameObject);

			if(callBack != null)
				callBack.Invoke();
		} else {
			spotView.transform.DOScale (0, 0.5f).OnComplete(()=>
				{
					if (spotView.Selected.activeSelf) {
						CountdownPanel.gameObject.SetActive (false);
						ItemListPanel.gameObject.SetActive (false);
					}
					UnityEngine.GameObject.Destroy (spotView.gameObject);

					if(callBack != null)
						callBack.Invoke();
				});
		}


	}

	void UpdateSpot(UserOrderBoardRecordObject record, Action callBack = null)
	{
		int index = record.Index;

		// CreateSpot fills the slot before calling back into UpdateSpot, so this mutual call
		// happens only once per empty slot.
		if (SpotList[index].childCount == 0)
			CreateSpot (record);

		InnerElementView castle = GetSpotView(index);

		if (castle == null)
			return;

		// During cooldown only the Cooldown object is shown, and the labels and bar keep their old
		// values. The record is still stored in Extra below.
		if (record.RemainCooldownTime > 0) {
			castle.Idle.SetActive (false);
			castle.Cooldown.SetActive (true);
		} else {
			castle.Idle.SetActive (true);
			castle.Cooldown.SetActive (false);
		
			castle.Tick.gameObject.SetActive (record.HasEnoughItem);
			castle.CoinLabel.text = record.RewardCoin.ToString ();
			castle.XPLabel.text = record.RewardXp.ToString ();

			string charIconPath = record.CharacterIconPath + "_normal";
			castle.CharacterIcon.spriteName = castle.CharacterIcon.atlas.GetSprite (charIconPath) != null ? charIconPath : record.CharacterIconPath;

			// This command runs before UserOrderBoardItemObjectList is read, and the loop expects
			// that list to hold this record's requirements.
			ViewModel.UpdateRequirmentCommand.Execute (record);
			int c = 0;
			int t = 0;

			// Each requirement counts at most its required amount. Example: need 5 with 7 owned
			// gives 5, and need 3 with 1 owned gives 1, so c=6, t=8 and f=0.75 for a yellow bar.
			// Only f >= 1 turns it green, and with an empty list 0f/0f is NaN, which also stays
			// yellow.
			for (int i = 0; i < ViewModel.UserOrderBoardItemObjectList.Count; i++) 
			{
				t += ViewModel.UserOrderBoardItemObjectList [i].ItemRequirementObject.RequireQuantity;

				int need = ViewModel.UserOrderBoardItemObjectList [i].ItemRequirementObject.RequireQuantity;
				int owns = ViewModel.UserOrderBoardItemObjectList [i].ItemRequirementObject.UserItemObject.Quantity;

				if (owns >= need) {
					c = c+ need;
				} else {
					c= c + owns;
				}
			}

			float f = (float)c / (float)t;
			castle.SliderBar.value = f;
			(castle.SliderBar.foregroundWidget as UISprite).spriteName = f >= 1.0f ? UI_Atlas.BarGreen : UI_Atlas.BarYellow;
		}

		// Extra keeps the latest record, which SelectSpot and the item and time handlers cast back
		// to UserOrderBoardRecordObject.
		castle.Extra = record;
	}

	void CreateSpot(UserOrderBoardRecordObject record, Action callBack = null)
	{
		int index = record.Index;

		if (SpotList [index].childCount == 0) {
			// A new view starts at scale zero and grows to 1 over 1s with OutQuart easing before
			// callBack runs. A filled slot is only updated.
			GameObject spot = UnityEngine.GameObject.Instantiate (SpotTemplate) as GameObject;
			spot.transform.parent = SpotList [index].transform;

			InnerElementView spotView = spot.GetComponent<InnerElementView> ();
			spotView.gameObject.transform.localScale = Vector3.zero;
			spotView.gameObject.transform.localPosition = Vector3.zero;
			spotView.name = index.ToString();
			spotView.Effect.gameObject.SetActive (false);

			// ShowEffect floats the effect up 50 local units while fading it over 2s, then resets
			// its position and alpha, hides it and invokes cb once. The collect sequence passes
			// its cleanup here.
			spotView.ShowEffect = (System.Action cb)=>{
				spotView.Effect.gameObject.SetActive (true);
				spotView.Effect.transform.localScale = Vector3.zero;
				spotView.Effect.DOLocalMoveY (50f, 2f);

				UISprite sprite = spotView.Effect.GetComponentInChildren<UISprite> ();
				DOTween.To(()=>sprite.alpha,x=>sprite.alpha = x, 0f, 2f).OnComplete(()=>{
					spotView.Effect.localPosition = Vector3.zero;
					sprite.alpha = 1f;
					spotView.Effect.gameObject.SetActive(false);
					
					if(cb != null)
					{
						cb();
						cb = null;
					}
				});
			};

			UIEventListener.Get (spotView.ItemButton.gameObject).onClick += OnSpotClick;
			spot.transform.DOScale (1f, 1f).SetEase(Ease.OutQuart).OnComplete(()=>
				{
					if(callBack != null)
						callBack.Invoke();
				});
		}

		UpdateSpot (record);
	}

	/// <summary>
	/// Logs and returns false for an empty slot. Otherwise it walks every spot view and casts each
	/// Extra, so each view must already have been through UpdateSpot.
	/// </summary>
	bool SelectSpot(int index)
	{
		if (SpotList[index].childCount == 0)
		{
			Debug.LogWarning("No Spot to Select");
			return false;
		}

		InnerElementView[] itemelementlist = SpotContainer.GetComponentsInChildren<InnerElementView> ();

		foreach (var item in itemelementlist) 
		{
			UserOrderBoardRecordObject extra = (UserOrderBoardRecordObject)item.Extra;

			// The matching view is refreshed, framed as selected, passed to the view model and, if
			// it has a Spine animator, plays "selected".
			if (item.name.Equals (index.ToString())) {
				UpdateSpot (extra);

				foreach (Transform tr in item.Selected.transform) {
					UISprite sprite = tr.GetComponent<UISprite> ();
					sprite.spriteName = tr.name.ToLower ().Contains ("center") ? SPOT_SELECTED_CENTER_BACKGROUND : SPOT_SELECTED_BACKGROUND;
				}

				ViewModel.UpdateSelectedRequirmentCommand.Execute (item.Extra);

				if(item.SpineAnimator != null)
					item.SpineAnimator.Play("selected");
			} else {
				foreach (Transform tr in item.Selected.transform) {
					UISprite frame = tr.GetComponent<UISprite> ();
					// Other views get the unselected frame when RemainCooldownTime <= 0 and the
					// cooldown frame otherwise.
					frame.spriteName = tr.name.ToLower ().Contains ("center") ? (extra.RemainCooldownTime <= 0 ? SPOT_UNSELECTED_CENTER_BACKGROUND : SPOT_COOLDOWN_CENTER_BACKGROUND) : (extra.RemainCooldownTime <= 0 ? SPOT_UNSELECTED_BACKGROUND : SPOT_COOLDOWN_BACKGROUND) ;
				}
			}
		}

		return true;
	}


	void OnUserItemChangedOnSpot(object sender = null, UserItemQuantityChangedEventArgs e = null)
	{
		InnerElementView[] itemelementlist = SpotContainer.GetComponentsInChildren<InnerElementView> ();
		foreach (var item in itemelementlist) 
		{
			// Every spot is refreshed on any item quantity change. The command is also run
			// directly because UpdateSpot skips it for spots in cooldown.
			UpdateSpot ((UserOrderBoardRecordObject)item.Extra);
			ViewModel.UpdateRequirmentCommand.Execute (item.Extra);
		}
	}

	/// <summary>
	/// Matches the view by record id and sets its countdown label on every event. When the cooldown
	/// reaches zero, the selected spot is reselected so its frame drops the cooldown look, and any
	/// other spot is just updated.
	/// </summary>
	void OnSpotTimeChanged(object sender = null, UserDataService.OrderBoardTimeChangedEventArgs e = null){
		InnerElementView[] itemelementlist = SpotContainer.GetComponentsInChildren<InnerElementView> ();
		foreach (var item in itemelementlist) 
		{
			UserOrderBoardRecordObject extra = (UserOrderBoardRecordObject)item.Extra;
			if (e.UserOrderBoardRecordObject.UserOrderBoardRecordId == extra.UserOrderBoardRecordId) {
				if (e.UserOrderBoardRecordObject.RemainCooldownTime <= 0) {

					if (ViewModel.SelectedOrderBoardSpot != null && ViewModel.SelectedOrderBoardSpot.UserOrderBoardRecordId == extra.UserOrderBoardRecordId)
						SelectSpot (ViewModel.SelectedOrderBoardSpot.Index);
					else
						UpdateSpot (extra);
				}
				item.CooldownLabel.text = Converters.TimerText.Convert (e.UserOrderBoardRecordObject.RemainCooldownTime, null, null, null).ToString ();
			}
		}
	}
}
