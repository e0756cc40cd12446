/*
 * Spawns pooled visual feedback effects and drives each one with a DOTween sequence that moves,
 * scales or fades it and then returns it to the pool. Every effect goes through Spawn, which takes
 * an instance from the "SpawnPool (InteractEffect)" pool and registers it with the pool's
 * InteractEffectController; Despawn reverses both steps. World positions are turned into UI-space
 * positions by passing through viewport coordinates of the main camera and then the UI camera.
 * Persistent effects (resource ready, animal idle, order board) are keyed by an id string in the
 * controller, so repeat calls do nothing. The highlight, drag arrow and item info effects each
 * keep one shared instance in fields, so only one of each exists at a time.
 */
using UnityEngine;
using PathologicalGames;
using DG.Tweening;
using System.Collections.Generic;
using System;
using Cirrious.CrossCore;

namespace BrineTor.InteractEffect
{
    /// <summary>
    /// Not a MonoBehaviour; the tagged scene objects it depends on are looked up lazily and cached
    /// in fields.
    /// </summary>
    public class InteractEffect
    { 
        /// <summary>
        /// Parameterless completion hook; some methods take System.Action instead, with the same
        /// meaning.
        /// </summary>
        public delegate void Callback();

        /// <summary>
        /// Each constant is both a prefab name in the spawn pool and, for keyed effects, the prefix
        /// of the id stored in InteractEffectController.
        /// </summary>
        public const string TextPopUpEffectPrefab="TextPopUpEffect";
        public const string EarnEffectPrefab="EarnEffect";
        public const string EarnItemEffectPrefab="EarnItemEffect";
        public const string EarnExpansionItemEffectPrefab = "EarnExpansionItemEffect";
        public const string SpendEffectPrefab="SpendEffect";
        public const string ItemInEffectPrefab="ItemInEffect";
        public const string HighlightEffectPrefab="HighlightEffect";
        public const string SpendItemEffectPrefab="SpendItemEffect";
        public const string AnimalIdleEffectPrefab = "AnimalIdleEffect";
        public const string DragArrowEffectPrefab = "DragArrowEffect";
        public const string ItemInfoEffectPrefab = "ItemInfoEffect";
        public const string ResourceReadyEffectPrefab = "ResourceReadyEffect";
        public const string OrderBoardReadyEffectPrefab = "OrderBoardReadyEffect";
        public const string RepairCompleteEffectPrefab = "RepairCompleteEffect";
        /// <summary>
        /// Needs an object tagged "UICamera" with a Camera when constructed. Both cameras are
        /// static, so the latest instance built sets them for every instance.
        /// </summary>
        public InteractEffect()
        {
            _uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
            _mainCamera = Camera.main;
        }

        GameObject _Parent = null;
        /// <summary>
        /// Container that Spawn uses as the default parent. The tag lookup runs again whenever the
        /// cached value compares equal to null, which in Unity includes a destroyed object.
        /// </summary>
        protected GameObject Parent
        {
            get
            {
                if (_Parent == null)
                {
                    _Parent = GameObject.FindGameObjectWithTag("InteractEffectView");

                }
                return _Parent;
            }

        }
        GameObject _ItemEffectTarget = null;
        /// <summary>
        /// Screen point that earned items fly to; its world position is read when the tween is
        /// built, not when it runs.
        /// </summary>
        protected GameObject ItemEffectTarget
        {
            get
            {
                if (_ItemEffectTarget == null)
                {
                    _ItemEffectTarget = GameObject.FindGameObjectWithTag("ItemEffectTarget");

                }
                return _ItemEffectTarget;
            }

        }
        GameObject _StorageIcon = null;
        /// <summary>
        /// Icon that pulses when an earned item arrives.
        /// </summary>
        protected GameObject StorageIcon
        {
            get
            {
                if (_StorageIcon == null)
                {
                    _StorageIcon = GameObject.FindGameObjectWithTag("StorageIcon");

                }
                return _StorageIcon;
            }

        }
        InteractEffectController _InteractEffectController;
        /// <summary>
        /// Resolved from the spawn pool's own GameObject, so it is only available once the pool
        /// exists.
        /// </summary>
        protected InteractEffectController InteractEffectController
        {
            get
            {
                if (_InteractEffectController == null)
                {
					_InteractEffectController = InteractEffectSpawnPool.GetComponent<InteractEffectController>();
                }
                return _InteractEffectController;
            }
        }
        SpawnPool _InteractEffectSpawnPool;
        static Camera _uiCamera;
        static Camera _mainCamera;

        /// <summary>
        /// Fetched from PoolManager by its registered name and cached after the first access.
        /// </summary>
        public SpawnPool InteractEffectSpawnPool
        {
            get
            {
                if (_InteractEffectSpawnPool == null)
                {
                    _InteractEffectSpawnPool = PoolManager.Pools["SpawnPool (InteractEffect)"];
                }
                return _InteractEffectSpawnPool;
            }
        }
        /// <summary>
        /// Without an explicit parent the effect goes under Parent, or stays unparented if that tag
        /// is missing. Rotation and scale are reset so a reused instance does not keep a pose from
        /// earlier use. The id (null for most effects) is what Contains and GetEffectByName later
        /// look up.
        /// </summary>
        GameObject Spawn(string prefabName, Transform parent = null, string id = null)
        {
            if (parent == null)
            {
                parent = Parent == null ? null : Parent.transform;
            }
            GameObject effect = InteractEffectSpawnPool.Spawn(prefabName, parent).gameObject;
            effect.transform.localPosition = Vector3.one;
            effect.transform.localRotation = Quaternion.identity;
            effect.transform.localScale = Vector3.one;
            InteractEffectController.Add(effect, id);
            return effect;

        }
        /// <summary>
        /// Hands the instance back to the pool and reparents it under the pool's transform, then
        /// removes it from the controller so an id-keyed check will allow a new spawn.
        /// </summary>
        public void Despawn(GameObject objectInstance)
        {
            InteractEffectSpawnPool.Despawn(objectInstance.transform, InteractEffectSpawnPool.transform);
            InteractEffectController.Remove(objectInstance);

        }
        /// <summary>
        /// Recursive, so every descendant ends up on the same layer and is drawn by the camera that
        /// renders that layer.
        /// </summary>
        void ChangeLayer(GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                ChangeLayer(child.gameObject, layer);
            }
        }
        /// <summary>
        /// The effect is spawned under Parent and then moved under the given parent, so position is
        /// local to that parent. It rises 40 units over 1.5 s; the despawn and callback run when
        /// the sequence ends.
        /// </summary>
        public void TextPopUpEffect(Transform parent, Vector3 position, string text, Callback callback = null)
        {
            GameObject effectGameObject = Spawn(TextPopUpEffectPrefab);
            effectGameObject.transform.parent = parent;
            effectGameObject.transform.localPosition = position;
            // Includes inactive children; the first label found receives the text.
            UILabel[] labels = effectGameObject.GetComponentsInChildren<UILabel>(true);
            labels[0].text = text;
            ChangeLayer(effectGameObject, LayerMask.NameToLayer("UI"));
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(effectGameObject.transform.DOLocalMoveY(effectGameObject.transform.localPosition.y + 40f, 1.5f).SetEase(Ease.Linear));
            mySequence.AppendCallback(() =>
            {
                Despawn(effectGameObject);
                if (callback != null)
                {
                    callback();
                }
            });
            mySequence.Play();



        }
        /// <summary>
        /// uiPosition is already in UI-camera world space, so no conversion is done. Only the root
        /// object takes Parent's layer here; children keep their prefab layers.
        /// </summary>
        public void UIEarnEffect(Vector3 uiPosition, string effectName, int amount, Callback callback = null)
        {

            GameObject effectGameObject = this.Spawn(EarnEffectPrefab);
            effectGameObject.transform.position = uiPosition;
            effectGameObject.layer = Parent.gameObject.layer;
            ShowEarnEffect(effectGameObject, effectName, amount, callback);
        }
        /// <summary>
        /// Example of the conversion: a world point at the centre of the main camera's view gives
        /// viewport (0.5, 0.5, depth), which the UI camera maps back to the centre of its own view.
        /// </summary>
        public void EarnEffect(Vector3 worldPosition, string effectName, int amount, Callback callback = null)
        {

            GameObject effectGameObject = Spawn(EarnEffectPrefab);
            effectGameObject.layer = Parent.gameObject.layer;
            effectGameObject.transform.parent = Parent.transform;
            var screenPoint = _mainCamera.WorldToViewportPoint(worldPosition);
            var uiPoint = _uiCamera.ViewportToWorldPoint(screenPoint);
            // The depth from the first conversion is discarded and a fixed z is used so every earn
            // effect sits on the same UI plane.
            uiPoint.z = -0.00625f;
            effectGameObject.transform.position = uiPoint;

            ShowEarnEffect(effectGameObject, effectName, amount, callback);
        }
        /// <summary>
        /// Places the effect in the local space of a caller-chosen parent instead of converting
        /// from the world.
        /// </summary>
        public void EarnEffect(Transform parent, Vector3 localPosition, string effectName, int amount, Callback callback = null)
        {

            GameObject effectGameObject = this.Spawn(EarnEffectPrefab);
            effectGameObject.layer = Parent.gameObject.layer;
            effectGameObject.transform.parent = parent;
            effectGameObject.transform.localPosition = localPosition;
            ShowEarnEffect(effectGameObject, effectName, amount, callback);
        }
        /// <summary>
        /// The same name drives both the label and the sprite, e.g. effectName "Gold" with amount 5
        /// shows "Gold +5" next to the sprite named "Gold". The effect rises 40 units over 0.8 s
        /// and is then despawned before the callback runs.
        /// </summary>
        void ShowEarnEffect(GameObject effectGameObject, string effectName, int amount, Callback callback = null)
        {

            effectGameObject.GetComponentInChildren<UILabel>().text = effectName + " +" + amount;
            effectGameObject.GetComponentInChildren<UISprite>().spriteName = effectName;
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(effectGameObject.transform.DOLocalMoveY(effectGameObject.transform.localPosition.y + 40f, 0.8f).SetEase(Ease.Linear));
            mySequence.AppendCallback(() =>
            {
                Despawn(effectGameObject);
                if (callback != null)
                {
                    callback();
                }
            });
            mySequence.Play();
        }

        /// <summary>
        /// Sets the whole hierarchy to the "UI" layer, unlike the world-position overload, which
        /// keeps the prefab's layers.
        /// </summary>
        public void UIEarnItemEffect(Vector3 uiPosition, string iconName, int quantity, float delay = 0)
        {

            GameObject effectGameObject = this.Spawn(EarnItemEffectPrefab);
            ChangeLayer(effectGameObject, LayerMask.NameToLayer("UI"));
            effectGameObject.transform.position = uiPosition;
            ShowEarnItemEffect(effectGameObject, iconName, quantity, delay);
        }

        /// <summary>
        /// The world point goes through the same viewport conversion as EarnEffect before the
        /// shared flight animation runs.
        /// </summary>
        public void EarnItemEffect(Vector3 worldPosition, string iconName, int quantity, float delay = 0)
        {

            GameObject effectGameObject = this.Spawn(EarnItemEffectPrefab);
            var screenPoint = _mainCamera.WorldToViewportPoint(worldPosition);
            var uiPoint = _uiCamera.ViewportToWorldPoint(screenPoint);
            uiPoint.z = -0.00625f;

            effectGameObject.transform.position = uiPoint;

            ShowEarnItemEffect(effectGameObject, iconName, quantity, delay);
        }
        /// <summary>
        /// Timing for a delay d: the X move runs from d to d+2 with an InQuad ease, the Y move runs
        /// over the same span, and the shrink to 0.6 runs from d+1.5 to d+2. With d = 0.5 the
        /// flight ends at 2.5 s and the end callback fires then. Any exception is logged as a
        /// warning and not passed to the caller.
        /// </summary>
        void ShowEarnItemEffect(GameObject effectGameObject, string iconName, int quantity, float delay)
        {
			try
			{
	            effectGameObject.GetComponentInChildren<UILabel>().text = "+" + quantity;
	            effectGameObject.GetComponentInChildren<UISprite>().spriteName = iconName;
	            Sequence mySequence = DOTween.Sequence();
	            mySequence.AppendInterval(delay);
	            mySequence.Append(effectGameObject.transform.DOMoveX(this.ItemEffectTarget.transform.position.x, 2f).SetEase(Ease.InQuad));
	            mySequence.Insert(delay, effectGameObject.transform.DOMoveY(this.ItemEffectTarget.transform.position.y, 2f));
	            mySequence.Insert(delay + 1.5f, effectGameObject.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.5f));
	            // The instance is despawned at once, while the item count is added only after the
	            // storage icon's 0.2 s pulse (0.1 s up and 0.1 s back) finishes.
	            mySequence.AppendCallback(delegate()
	            {
	                this.StorageIcon.transform.DOScale(1.1f, .1f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
	                {
	                    Mvx.Resolve<HUDViewModel>().AddUserItemCount(quantity);
	                });
	                Despawn(effectGameObject);
	            });
	            mySequence.SetId(effectGameObject.name).Play();
	            // Runs right after the sequence starts, not when it ends; the expansion variant
	            // passes true here instead.
	            Mvx.Resolve<HUDViewModel>().InitShowStorageContainer(false);
			}
			catch (System.Exception ex)
			{
				Debug.LogWarning(ex);
			}
        }

        /// <summary>
        /// Unlike UIEarnItemEffect, the layer is not changed here; ShowEarnExpansionItemEffect
        /// copies Parent's layer onto the hierarchy instead.
        /// </summary>
        public void UIEarnExpansionItemEffect(Vector3 uiPosition, string iconName, int quantity, float delay = 0)
        {

            GameObject effectGameObject = this.Spawn(EarnExpansionItemEffectPrefab);
            effectGameObject.transform.position = uiPosition;
            ShowEarnExpansionItemEffect(effectGameObject, iconName, quantity, delay);
        }

        /// <summary>
        /// Uses the same viewport conversion as the other world-position variants.
        /// </summary>
        public void EarnExpansionItemEffect(Vector3 worldPosition, string iconName, int quantity, float delay = 0)
        {

            GameObject effectGameObject = this.Spawn(EarnExpansionItemEffectPrefab);
            var screenPoint = _mainCamera.WorldToViewportPoint(worldPosition);
            var uiPoint = _uiCamera.ViewportToWorldPoint(screenPoint);
            uiPoint.z = -0.00625f;
            effectGameObject.transform.position = uiPoint;

            ShowEarnExpansionItemEffect(effectGameObject, iconName, quantity, delay);
        }
        /// <summary>
        /// Two stages for a delay d: from d to d+0.8 the icon moves to the centre of the UI
        /// camera's view and grows to scale 2; from d+2.2 to d+3.2 it flies to ItemEffectTarget,
        /// shrinking to 0.6 between d+2.4 and d+3.0. The end callback therefore fires at d+3.2.
        /// </summary>
        void ShowEarnExpansionItemEffect(GameObject effectGameObject, string iconName, int quantity, float delay)
        {
			try
			{
				ChangeLayer(effectGameObject, this.Parent.layer);
	            UISprite iconSprite=effectGameObject.GetComponentInChildren<UISprite>();
	            iconSprite.spriteName = iconName;
                // The icon's first child is a background that spins for as long as the instance
                // lives. Existing tweens on it are killed and its rotation reset first, so a
                // reused instance does not stack a second endless spin.
                var spriteBackground = iconSprite.transform.GetChild(0);
                spriteBackground.rotation = Quaternion.identity;
                spriteBackground.DOKill();
                // Spins through 359 degrees every 8 s, looping forever; the transform itself is
                // the tween id.
                spriteBackground.DORotate(new Vector3(0, 0, 359), 8, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear).SetId(spriteBackground).Play();

	            Sequence mySequence = DOTween.Sequence();
	            mySequence.AppendInterval(delay);
				// Viewport (0.5, 0.5) is the middle of the UI camera's view; in Unity the z
				// argument is a distance from the camera.
				var target = _uiCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, -0.00625f));
	            mySequence.Append(effectGameObject.transform.DOMoveX(target.x, 0.8f));
	            mySequence.Insert(delay, effectGameObject.transform.DOMoveY(target.y, 0.8f));
	            mySequence.Insert(delay, effectGameObject.transform.DOScale(new Vector3(2, 2, 2), 0.8f));
	            mySequence.Insert(delay + 2.5f - 0.3f, effectGameObject.transform.DOMoveX(this.ItemEffectTarget.transform.position.x, 1f));
	            mySequence.Insert(delay + 2.5f - 0.3f, effectGameObject.transform.DOMoveY(this.ItemEffectTarget.transform.position.y, 1f));
	           
	            mySequence.Insert(delay + 2.5f - 0.3f+0.2f, effectGameObject.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.6f));
	            // Here the count is added before the storage icon pulses, and the icon's pulse has
	            // no completion handler.
	            mySequence.AppendCallback(delegate()
	            {
	                Mvx.Resolve<HUDViewModel>().AddUserItemCount(quantity);
	                this.StorageIcon.transform.DOScale(1.1f, .1f).SetLoops(2, LoopType.Yoyo);
	                Despawn(effectGameObject);
	            });
	            mySequence.Play();
	            Mvx.Resolve<HUDViewModel>().InitShowStorageContainer(true);

			}
			catch (Exception ex)
			{
				Debug.LogWarning(ex);
			}
        }

        /// <summary>
        /// Takes the parent's layer for the whole hierarchy, then positions the effect in that
        /// parent's local space.
        /// </summary>
        public void SpendItemEffect(Transform parent, Vector3 position, string iconName, int quantity, System.Action callback = null)
        {
            GameObject effectGameObject = this.Spawn(SpendItemEffectPrefab);
            ChangeLayer(effectGameObject, parent.gameObject.layer);
            effectGameObject.transform.parent = parent;
            effectGameObject.transform.localPosition = position;
            ShowSpendItemEffect(effectGameObject, iconName, quantity, callback);

        }
        /// <summary>
        /// Layer 0 is Unity's Default layer; the position comes from the same viewport conversion
        /// as the other world-position methods.
        /// </summary>
        public void SpendItemEffect(Vector3 worldPosition, string iconName, int quantity, Action callback = null)
        {

            GameObject effectGameObject = Spawn(SpendItemEffectPrefab);
            ChangeLayer(effectGameObject, 0);
            var screenPoint = _mainCamera.WorldToViewportPoint(worldPosition);
            var uiPoint = _uiCamera.ViewportToWorldPoint(screenPoint);
            uiPoint.z = -0.00625f;
            effectGameObject.transform.position = uiPoint;

            ShowSpendItemEffect(effectGameObject, iconName, quantity, callback);
        }
        /// <summary>
        /// The sprite's position, scale and alpha are reset on every call, because both tweens
        /// below move it away from those values. Over 1 s it scales to 0 and moves to local Y 1,
        /// with both eases taken from curves on InteractEffectController. The despawn and callback
        /// follow at 1 s.
        /// </summary>
        public void ShowSpendItemEffect(GameObject effectGameObject, string iconName, int quantity, Action callback = null)
        {
            GameObject temp = effectGameObject;
            UISprite mySpriteSprite = temp.GetComponentInChildren<UISprite>();
            mySpriteSprite.spriteName = iconName;
            mySpriteSprite.transform.localPosition = new Vector3(0, 11, 0);
            mySpriteSprite.transform.localScale = Vector3.one;
            mySpriteSprite.alpha = 1;

            Sequence mySequence = DOTween.Sequence();
            mySequence.Insert(0, mySpriteSprite.transform.DOScale(0, 1f).SetEase(InteractEffectController.ItemSpendScaleCurve));
            mySequence.Insert(0, mySpriteSprite.transform.DOLocalMoveY(1f, 1).SetEase(InteractEffectController.ItemSpendPositionCurve));
            mySequence.AppendCallback(() =>
            {
                Despawn(temp);
                if (callback != null)
                {
                    callback();
                }
            });
            mySequence.Play();
        }
        /// <summary>
        /// The label reads like "Gold -5" for effectName "Gold" and amount 5.
        /// </summary>
        public void SpendEffect(Transform parent, Vector3 position, string effectName, int amount, Callback callback = null)
        {

            GameObject effectGameObject = this.Spawn(SpendEffectPrefab);
            effectGameObject.transform.parent = parent;
            effectGameObject.layer = parent.gameObject.layer;
            effectGameObject.transform.localPosition = position;
            effectGameObject.GetComponentInChildren<UILabel>().text = effectName + " -" + amount;
            effectGameObject.GetComponentInChildren<UISprite>().spriteName = effectName;
            Sequence mySequence = DOTween.Sequence();
            // From(true) makes the start relative: the effect begins 20 units above its set
            // position and slides down to it over 1.2 s.
            mySequence.Append(effectGameObject.transform.DOLocalMoveY(20f, 1.2f).From(true));
            // The shrink to 0.95 starts at 0.1 s and lasts 1.1 s, so it ends with the 1.2 s move
            // and the callback runs at 1.2 s.
            mySequence.Insert(0.1f, effectGameObject.transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 1.1f));
            mySequence.AppendCallback(() =>
            {
                Despawn(effectGameObject);
                if (callback != null)
                {
                    callback();
                }
            });
            mySequence.Play();
        }


        /// <summary>
        /// Position is in UI-camera world space; the icon shrinks to 0.1 over 1 s and is then
        /// despawned before the callback runs.
        /// </summary>
        public void UIItemInEffect(Vector3 uiPosition, string iconName, Callback callback)
        {

            GameObject effectGameObject = this.Spawn(ItemInEffectPrefab);
            effectGameObject.transform.position = uiPosition;
            ShowItemInEffect(effectGameObject, iconName, callback);
        }
        void ShowItemInEffect(GameObject effectGameObject, string iconName, Callback callback)
        {
            effectGameObject.GetComponentInChildren<UISprite>().spriteName = iconName;
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(effectGameObject.transform.DOScale(new Vector3(0.1f, 0.1f, 0.1f), 1f));
            mySequence.AppendCallback(() =>
            {
                Despawn(effectGameObject);
                if (callback != null)
                {
                    callback();
                }
            });
            mySequence.Play();
        }
        /// <summary>
        /// Only one highlight can exist, because its state lives in shared fields. Turning it off
        /// only acts while a tween with the HighlightEffectPrefab id is running, and in that case
        /// restores everything the on path changed. Turning it on spawns a clipped panel over the
        /// button, sweeps a sprite across it, and pulses the panel, the tween target and the button
        /// label together.
        /// </summary>
        public void ShowHightlightEffect(UIButton button, bool LightOn)
        {

            if (LightOn == false)
            {
                // If nothing is highlighted, the teardown below is skipped and the target scale is
                // not restored.
                if (!DOTween.IsTweening(HighlightEffectPrefab))
                {
                    return;
                }
                DOTween.Kill(HighlightEffectPrefab);
                if (_ButtonPressSequence != null)
                {
                    _ButtonPressSequence.Kill();
                    _ButtonPressSequence = null;
                }
                if (_HighlightGameObject != null)
                {
                    // The highlight was spawned under the button, so its parent chain leads back
                    // to that button; the press handler is removed and the button's own scale
                    // behaviour is turned back on.
                    var src=_HighlightGameObject.GetComponentInParent<UIButton>();
                    if (src != null)
                    {
                        UIEventListener.Get(src.gameObject).onPress -= OnPress;
						
						var btnScale=src.GetComponent<UIButtonScale>();
						if(btnScale!=null)
						{
							btnScale.enabled=true;
						}
					}
                    Despawn(_HighlightGameObject);
                    _HighlightGameObject = null;
                    // The label was moved into this panel when the highlight was switched on; the
                    // panel's children go back to the panel's parent before the panel is
                    // destroyed.
                    if (_AttachedPanelGameObject != null)
                    {
                        _AttachedPanelGameObject.transform.localScale = Vector3.one;
                        int childCount = _AttachedPanelGameObject.transform.childCount;
                        for (var i = 0; i < childCount; ++i)
                        {
                            var child = _AttachedPanelGameObject.transform.GetChild(i);
                            child.parent = _AttachedPanelGameObject.transform.parent;
                        }
                        GameObject.Destroy(_AttachedPanelGameObject);
                    }

                }
                if (_HighlightTarget != null)
                {
                    // Restores the target's scale as saved in OrginButtonScale when the highlight
                    // was switched on.
                    _HighlightTarget.transform.localScale = OrginButtonScale;
                }
            }
            else
            {
                if (button.tweenTarget == null)
                {
                    Debug.LogError("No target attached!!");
                    return;
                }
                // Asking for the same target again while the loop is running is a no-op, so a
                // repeat call does not restart the animation.
                if (_HighlightTarget != null && _HighlightTarget == button.tweenTarget && DOTween.IsTweening(HighlightEffectPrefab))
                {
                    return;
                }
                // UIButtonScale is disabled so it does not animate the same scale the highlight
                // loop is driving.
                var src=button.GetComponent<UIButtonScale>();
                if(src!=null)
                {
                    src.enabled=false;
                }
                _HighlightGameObject = Spawn(HighlightEffectPrefab, button.transform);
                ChangeLayer(_HighlightGameObject, button.gameObject.layer);
                _HighlightPanel = _HighlightGameObject.GetComponentInChildren<UIPanel>();
                _HighlightSprite = _HighlightGameObject.GetComponentInChildren<UISprite>();
                _HighlightTarget = button.tweenTarget;

                // The button's world scale and position are expressed in the highlight's local
                // space, so the clip region and panel line up with the button whatever its
                // parents' scales are.
                var convertScale = _HighlightGameObject.transform.InverseTransformVector(button.transform.lossyScale);
                var convertPosition = _HighlightGameObject.transform.InverseTransformPoint(button.transform.position);
                _HighlightPanel.transform.localPosition = convertPosition;

                var widgetTarget = button.tweenTarget.GetComponent<UIWidget>();
                var widgetPanel = widgetTarget.GetComponentInParent<UIPanel>();
                // Drawing one depth above the target's panel puts the highlight over the button.
                if (widgetTarget != null && widgetPanel != null)
                {
                    _HighlightPanel.depth = widgetPanel.depth + 1;
                }

                UISprite myBackground = _HighlightTarget.GetComponent<UISprite>();
                OrginButtonScale = myBackground.transform.localScale;


                var collide = button.transform.GetComponent<BoxCollider>();
                // The clip rectangle is the button's collider box scaled into local units. The
                // sweep sprite starts half a collider width to the left of centre; for a width of
                // 200 it starts at -100 and moves to 200 over 1.4 s.
                _HighlightPanel.baseClipRegion = new Vector4(collide.center.x, collide.center.y, collide.size.x * convertScale.x, collide.size.y * convertScale.y);
                _HighlightSprite.transform.localPosition = new Vector3(-(collide.size.x / 2f), 0, 0);
                UILabel label = button.GetComponentInChildren<UILabel>();
                Sequence mySequence = DOTween.Sequence();

                if (label != null)
                {
                    // Pulls the button label into its own panel, one depth above the highlight, so
                    // the label draws on top of the highlight and can pulse with it.
                    _AttachedPanelGameObject = new GameObject("_AttachedPanel");
                    _AttachedPanelGameObject.layer = _HighlightPanel.gameObject.layer;
                    UIPanel attachedPanel = _AttachedPanelGameObject.AddComponent<UIPanel>();


                    attachedPanel.depth = _HighlightPanel.depth + 1;

                    attachedPanel.transform.parent = button.transform;
                    attachedPanel.transform.localPosition = Vector3.zero;
                    attachedPanel.transform.localScale = Vector3.one;
                    label.transform.parent = attachedPanel.transform;

                    // The target's panel is turned off and on again after the label changes
                    // parent.
                    widgetPanel.gameObject.SetActive(false);
                    widgetPanel.gameObject.SetActive(true);
                    // Scaling to 1.2 and back takes 0.7 s each way, 1.4 s in all, which matches
                    // the sweep, so each loop of the sequence ends with everything back at its
                    // start.
                    mySequence.Insert(0, attachedPanel.transform.DOScale(1.2f, .7f).SetLoops(2, LoopType.Yoyo));
                }
                else
                {
                    Debug.LogWarning("cannot find label");
                }
                mySequence.Insert(0, _HighlightSprite.transform.DOLocalMoveX(collide.size.x, 1.4f));
                mySequence.Insert(0, _HighlightPanel.transform.DOScale(1.2f, .7f).SetLoops(2, LoopType.Yoyo));
                mySequence.Insert(0, _HighlightTarget.transform.DOScale(1.2f, .7f).SetLoops(2, LoopType.Yoyo));
                // Loops with no end; the id lets the off path find it through IsTweening and Kill.
                mySequence.SetLoops(-1);
                mySequence.SetId(HighlightEffectPrefab);
                UIEventListener.Get(button.gameObject).onPress += OnPress;
            }
        }
        /// <summary>
        /// Built on first access from the current highlight sprite, panel and target, so the
        /// highlight must already be on. Auto-kill is off so the 0.1 s press-down to 0.9 can be
        /// replayed; the off path kills it and clears the field.
        /// </summary>
        public Sequence ButtonPressSequence
        {
            get
            {
                if (_ButtonPressSequence != null)
                {
                    return _ButtonPressSequence;
                }
                _ButtonPressSequence = DOTween.Sequence();
                _ButtonPressSequence.Insert(0, _HighlightSprite.transform.DOScale(0.9f, .1f));
                _ButtonPressSequence.Insert(0, _HighlightPanel.transform.DOScale(0.9f, .1f));
                _ButtonPressSequence.Insert(0, _HighlightTarget.transform.DOScale(0.9f, .1f));
                _ButtonPressSequence.SetAutoKill(false);
                _ButtonPressSequence.SetId(ButtonPressSequence);

                return _ButtonPressSequence;
            }
        }
        private void OnPress(GameObject gameObject, bool press)
        {
        }
        /// <summary>
        /// The id combines prefab name and structure id, e.g. structure 42 gives
        /// "ResourceReadyEffect42", so each structure has at most one. The particle renderer is
        /// registered with the SortOrderModifier above the parent while the effect is shown and
        /// removed before despawn; the parent must have one in its ancestors.
        /// </summary>
        public void ResourceReadyEffect(Transform parent, int UserStructureId, bool enable = true)
        {
            string id = ResourceReadyEffectPrefab + UserStructureId;
            if (!enable)
            {
				if(this.InteractEffectController.Contains(id))
				{
					var effect=this.InteractEffectController.GetEffectByName(id);
					parent.GetComponentInParent<SortOrderModifier>().RemoveRenderer(effect.GetComponentInChildren<ParticleSystem>().renderer);
                	Despawn(effect);
				}
				return;
            }
			// Already shown for this structure, so a second enable does nothing.
			if(this.InteractEffectController.Contains(id))
			{
				return;
			}
            GameObject effectGameObject = this.Spawn(ResourceReadyEffectPrefab, parent, id);
            effectGameObject.layer = 0;
            parent.GetComponentInParent<SortOrderModifier>().AddRenderer(effectGameObject.GetComponentInChildren<ParticleSystem>().renderer);
            effectGameObject.transform.localPosition = Vector3.zero;
            
        }
        /// <summary>
        /// One-shot effect keyed like ResourceReadyEffect, so a repeat call while it plays is
        /// ignored.
        /// </summary>
        public void RepairCompleteEffect(Transform parent, int UserStructureId)
        {
            string id = RepairCompleteEffectPrefab + UserStructureId;
            if(this.InteractEffectController.Contains(id))
			{
				return;
			}
            GameObject effectGameObject = this.Spawn(RepairCompleteEffectPrefab, parent, id);
            ChangeLayer(effectGameObject, parent.gameObject.layer);
            var particleSystems = effectGameObject.GetComponentsInChildren<ParticleSystem>(true);
            parent.GetComponentInParent<SortOrderModifier>().AddRenderer(particleSystems[0].renderer);
            effectGameObject.transform.localPosition = Vector3.zero;
            var mySequence = DOTween.Sequence();
            // Removes the effect once the first particle system has played out plus 0.5 s; for
            // lifetime 1, delay 0 and duration 2 it is despawned after 3.5 s.
            mySequence.InsertCallback(particleSystems[0].startLifetime + particleSystems[0].startDelay + particleSystems[0].duration + 0.5f, () =>
                {
                    Despawn(effectGameObject);
                });
            mySequence.Play();
        }
        /// <summary>
        /// Same enable, disable and duplicate handling as ResourceReadyEffect, but the spawned
        /// object keeps the prefab's layer.
        /// </summary>
        public void AnimalIdleEffect(Transform parent, int UserStructureId, bool enable = true)
        {
            string id = AnimalIdleEffectPrefab + UserStructureId;
            if (!enable)
            {
				if(this.InteractEffectController.Contains(id))
				{
					var effect=this.InteractEffectController.GetEffectByName(id);
					parent.GetComponentInParent<SortOrderModifier>().RemoveRenderer(effect.GetComponentInChildren<ParticleSystem>().renderer);
                	Despawn(effect);
				}
				return;
            }
			if(this.InteractEffectController.Contains(id))
			{
				return;
			}
            GameObject effectGameObject = this.Spawn(AnimalIdleEffectPrefab, parent, id);
            parent.GetComponentInParent<SortOrderModifier>().AddRenderer(effectGameObject.GetComponentInChildren<ParticleSystem>().renderer);
            effectGameObject.transform.localPosition = Vector3.zero;
            
        }

        /// <summary>
        /// An enable request while the arrow's loop is running is ignored. A disable only clears
        /// IsDragArrowEnable; the running loop checks that flag at its 1 s callback, so the arrow
        /// finishes its current cycle and is despawned then.
        /// </summary>
        public void UIDragArrowEffect(GameObject go, bool isEnable, Vector2 offset)
        {
            if (DragArrowGameObject != null)
            {
                if (DOTween.IsTweening(DragArrowGameObject))
                {
                    if (isEnable)
                    {
                        return;
                    }
                }
            }
            IsDragArrowEnable = isEnable;
            if (isEnable)
            {
                // The single arrow instance is reused when it exists; it is placed at the object's
                // world position and then shifted by the offset in its own parent's space.
                DragArrowGameObject = DragArrowGameObject == null ? Spawn(DragArrowEffectPrefab) : DragArrowGameObject;
                DragArrowGameObject.transform.position = go.transform.position;
                DragArrowGameObject.transform.localPosition += (Vector3)offset;
                var sprite = DragArrowGameObject.GetComponentInChildren<UISprite>();
                if (DOTween.IsTweening(DragArrowGameObject))
                {
                    DOTween.Kill(DragArrowGameObject);
                }
                // Each cycle starts tilted 40 degrees about Z at full alpha and, over 1 s, turns
                // to -30, fades to 0 and scales to 1; Restart then jumps back to the start values.
                DragArrowGameObject.transform.GetChild(0).localRotation = Quaternion.AngleAxis(40, new Vector3(0, 0, 1));
                sprite.alpha = 1;
                var sequence = DOTween.Sequence();
                sequence.Insert(0f, DragArrowGameObject.transform.GetChild(0).DORotate(new Vector3(0, 0, -30), 1, RotateMode.FastBeyond360));
                sequence.Insert(0f, DOTween.To(
                    () => sprite.alpha,
                    (x) => sprite.alpha = x,
                    0, 1));
                sequence.Insert(0f, DragArrowGameObject.transform.DOScale(1f, 1f));
                sequence.InsertCallback(1, () =>
                {
                    if (!this.IsDragArrowEnable && DragArrowGameObject != null)
                    {
                        Despawn(DragArrowGameObject);
                        DragArrowGameObject = null;
                    }
                });
                sequence.SetLoops(-1, LoopType.Restart);
                // The arrow object is the tween id, which is what the IsTweening and Kill checks
                // above look up.
                sequence.SetId(DragArrowGameObject);
                sequence.Play();
            }
        }
        /// <summary>
        /// Shows or hides the one shared item info popup and returns its InnerElementView, or null
        /// when there is none. Showing grows it from scale 0 and alpha 0 to 1 over 0.3 s. Hiding
        /// reverses that over 0.3 s and then despawns it, so the view returned on hide is already
        /// being removed.
        /// </summary>
        public InnerElementView ItemInfoEffect(GameObject go, string text, string time, string spriteName, bool isEnable, Vector2 offset)
        {
            IsItemInfoEnable = isEnable;
            if (isEnable)
            {
                // A popup still tweening, for example halfway through hiding, is killed and
                // despawned so the new one starts clean.
                if (ItemInfoGameObject != null)
                {
                    if (DOTween.IsTweening(ItemInfoGameObject))
                    {
                        DOTween.Kill(ItemInfoGameObject);
                        Despawn(ItemInfoGameObject);
                        ItemInfoGameObject = null;
                    }
                }

                ItemInfoGameObject = ItemInfoGameObject == null ? Spawn(ItemInfoEffectPrefab) : ItemInfoGameObject;
                ChangeLayer(ItemInfoGameObject, go.layer);

                ItemInfoGameObject.transform.position = go.transform.position;
                ItemInfoGameObject.transform.localPosition += (Vector3)(offset);
                var ItemInfoView = ItemInfoGameObject.GetComponentInChildren<InnerElementView>();
                // A prefab without an InnerElementView is returned to the pool at once and the
                // call reports null.
                if (ItemInfoView == null)
                {
                    Despawn(ItemInfoGameObject);
                    DOTween.Kill(ItemInfoGameObject);
                    ItemInfoGameObject = null;
                    return null;
                }

                
                // A null or empty time clears the cooldown label instead of running the timer
                // converter.
                ItemInfoView.CooldownLabel.text = !string.IsNullOrEmpty(time) ? Converters.TimerText.Convert(time,null,null,null).ToString() : string.Empty;
               
                // With no sprite, the text goes in the information label under a blank icon; with
                // a sprite, it goes in the detail label instead.
                if (string.IsNullOrEmpty(spriteName))
                {
                    ItemInfoView.ItemIcon.spriteName = UI_Atlas.None;
                    ItemInfoView.InformationLabel.text = text;
                    ItemInfoView.DetailLabel.text = string.Empty;
                }
                else
                {
                    ItemInfoView.ItemIcon.spriteName = spriteName;
                    ItemInfoView.DetailLabel.text = text;
                    ItemInfoView.InformationLabel.text = string.Empty;
                }

                /// Set init scale
                ItemInfoView.transform.localScale = Vector3.zero;

                /// Set init alpha
                ItemInfoView.Panel.alpha = 0f;

                ///不先關閉 在下一幀時，spawn pool會對殘留的ItemInfoGameObject進行銷毀
                ItemInfoGameObject.SetActive(false);

                var mySequence = DOTween.Sequence();
                mySequence.Insert(0, ItemInfoView.transform.DOScale(1f, 0.3f));
                mySequence.Insert(0, DOTween.To(
                    () => ItemInfoView.Panel.alpha,
                    (x) => ItemInfoView.Panel.alpha = x,
                    1, 0.3f));
                // At 0.1 s the object is put back on the target's layer and reactivated, partway
                // through the grow and fade-in.
                mySequence.InsertCallback(0.1f, () =>
                    {
                        ChangeLayer(ItemInfoGameObject, go.layer);
                        ItemInfoGameObject.SetActive(true);
                    });

                var temp = go;
                // Runs only when the show animation ends; the bound-object rotation is set only
                // for objects registered in ItemInfoBehaviour.BehaviourInfoDic without a fixed
                // position.
                mySequence.OnComplete(() =>
                    {
                        if (ItemInfoBehaviour.BehaviourInfoDic.ContainsKey(temp) && !(ItemInfoBehaviour.BehaviourInfoDic[temp].IsFixedPosition))
                        {
                            UIController.Instance.SetBoundObjectRotation(ItemInfoView.ItemBackground.transform,ItemInfoView.Selected.transform);
                        }
                    });
                mySequence.SetId(ItemInfoGameObject).Play();

                return ItemInfoView;

            }
            else
            {
                // Hiding when nothing is shown does nothing and returns null.
                if (ItemInfoGameObject == null) return null;
                if (DOTween.IsTweening(ItemInfoGameObject))
                {
                    DOTween.Kill(ItemInfoGameObject);
                }
                var ItemInfoView = ItemInfoGameObject.GetComponentInChildren<InnerElementView>();
                if (ItemInfoView == null)
                {
                    Despawn(ItemInfoGameObject);
                    DOTween.Kill(ItemInfoGameObject);
                    ItemInfoGameObject = null;
                    return null;
                }
                var mySequence = DOTween.Sequence();
                mySequence.Insert(0, ItemInfoView.transform.DOScale(0f, 0.3f));
                mySequence.Insert(0, DOTween.To(
                    () => ItemInfoView.Panel.alpha,
                    (x) => ItemInfoView.Panel.alpha = x,
                    0, 0.3f));
                mySequence.SetId(ItemInfoGameObject);
                // When the fade-out ends the rotation set on show is reset and the instance is
                // despawned; the null check covers the field having been cleared in the meantime.
                mySequence.OnComplete(() =>
                    {
                        UIController.Instance.ResetBoundObjectRotation(ItemInfoView.ItemBackground.transform,ItemInfoView.Selected.transform);
                        if (ItemInfoGameObject != null)
                        {
                            Despawn(ItemInfoGameObject);
                            DOTween.Kill(ItemInfoGameObject);
                            ItemInfoGameObject = null;
                        }
                    }).Play();
                return ItemInfoView;
            }

        }




        /// <summary>
        /// State shared by ShowHightlightEffect and ButtonPressSequence; all of it describes the
        /// one current highlight.
        /// </summary>
        GameObject _HighlightGameObject = null;
        GameObject _HighlightTarget = null;
        GameObject _AttachedPanelGameObject = null;
        UIPanel _HighlightPanel = null;
        UISprite _HighlightSprite = null;
        /// <summary>
        /// Scale of the highlight target's background, saved on the on path and put back on the off
        /// path.
        /// </summary>
        Vector3 OrginButtonScale;

        Sequence _ButtonPressSequence = null;

        /// <summary>
        /// The single drag arrow instance, also used as its sequence's tween id.
        /// </summary>
        GameObject DragArrowGameObject = null;
        bool IsDragArrowEnable = false;
        GameObject ItemInfoGameObject = null;
        bool IsItemInfoEnable = false;


        /// <summary>
        /// The id has no per-object suffix, so at most one order board effect exists across the
        /// scene; disable and enable otherwise work like ResourceReadyEffect.
        /// </summary>
        public void OrderBoardReadyEffect(Transform parent, bool enable=true)
        {
            string id = OrderBoardReadyEffectPrefab;

            if (!enable)
            {
                if (this.InteractEffectController.Contains(id))
                {
                    var effect = this.InteractEffectController.GetEffectByName(id);
                    parent.GetComponentInParent<SortOrderModifier>().RemoveRenderer(effect.GetComponentInChildren<ParticleSystem>().renderer);
                    Despawn(effect);
                }
                return;
            }
            if (this.InteractEffectController.Contains(id))
            {
                return;
            }
            GameObject effectGameObject = this.Spawn(OrderBoardReadyEffectPrefab, parent, id);
            parent.GetComponentInParent<SortOrderModifier>().AddRenderer(effectGameObject.GetComponentInChildren<ParticleSystem>().renderer);
            effectGameObject.transform.localPosition = Vector3.zero;
        }
    }
}
