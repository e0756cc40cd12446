/*
 * Animates the dismissal of a modal view controller. The sequence runs on unscaled time and first
 * switches off touch and mouse input on uiCamera. After a 0.01 s pause it moves or shrinks the
 * dismissed view according to its ModalTransitionStyle. When the tween ends, it turns input back
 * on, removes the shield view, destroys the controller's game object, detaches the controller and
 * completes the transition.
 */
using UnityEngine;
using UIKit;
using DG.Tweening;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Sound;

public class BaseViewControllerAnimatedDismissModalTransitioning : UIViewControllerAnimatedTransitioning
{
	UIViewController _dismissing;

	private IMvxSound _IMvxSound;

	public BaseViewControllerAnimatedDismissModalTransitioning (
		UIViewController dismissing)
	{
		_dismissing = dismissing;
	}

	/// <summary>
	/// Resolves the sound service from the Mvx container on first read and caches it in _IMvxSound
	/// for later reads.
	/// </summary>
	public IMvxSound IMvxSound{
		get{
			if(_IMvxSound == null)
				_IMvxSound = Mvx.Resolve<IMvxSound>();

			return _IMvxSound;
		}
	}
	
	#region implemented abstract members of UIViewControllerAnimatedTransitioning

	/// <summary>
	/// An animated context gets UIAnimationDuration and any other context gets 0, so non-animated
	/// dismissals finish right after the 0.01 s interval.
	/// </summary>
	public override float TransitionDuration (IUIViewControllerContextTransitioning transitionContext = null)
	{
		return transitionContext.IsAnimated ? UIAnimationDuration : 0f;
	}

	public override void AnimateTransition (IUIViewControllerContextTransitioning transitionContext = null)
	{
		UIView containerView = transitionContext.ContainerView;
		UIView shieldView = _dismissing.ShieldView;
		UIPanel shieldPanel = shieldView.GetComponent<UIPanel> ();

		Sequence mySequence = DOTween.Sequence();
		// Passing true makes DOTween update the sequence independently of Time.timeScale, so the
		// dismissal still plays while the game is paused.
		mySequence.SetUpdate(true);

		mySequence.OnStart(delegate {
			
			uiCamera.useTouch = false;
			uiCamera.useMouse = false;

		});

		// The 0.01 s interval delays the view tweens, which are inserted at that same offset,
		// until input has been disabled in OnStart.
		mySequence.AppendInterval(0.01f);

		switch (_dismissing.ModalTransitionStyle){
		case UIModalTransitionStyle.CoverFromBottom:
			mySequence.Insert(0.01f, _dismissing.View.transform.DOLocalMove(new Vector3(0f, -Screen.height, 0f), TransitionDuration(transitionContext)));
			break;
			
		case UIModalTransitionStyle.CoverFromTop:
			mySequence.Insert(0.01f, _dismissing.View.transform.DOLocalMove(new Vector3(0f, -Screen.height, 0f), TransitionDuration(transitionContext)));
			break;
		
		case UIModalTransitionStyle.CoverFromRight:
			mySequence.Insert(0.01f, _dismissing.View.transform.DOLocalMove(new Vector3(Screen.width, 0f, 0f), TransitionDuration(transitionContext)));
			break;
		
		case UIModalTransitionStyle.CoverFromLeft:
			mySequence.Insert(0.01f, _dismissing.View.transform.DOLocalMove(new Vector3(-Screen.width, 0f, 0f), TransitionDuration(transitionContext)));
			break;

		case UIModalTransitionStyle.Pop:
			mySequence.Insert(0.01f, _dismissing.View.transform.DOScale(new Vector3(0f, 0f, 0f), TransitionDuration(transitionContext)));
			break;
		
		// Custom adds no tween, so the sequence lasts only the 0.01 s interval and the view is
		// removed without moving.
		case UIModalTransitionStyle.Custom:

			break;
		}

		// Input comes back before teardown, and CompleteTransition is reported only after the
		// shield and the controller's game object are gone.
		mySequence.OnComplete(delegate {

			uiCamera.useTouch = true;
			uiCamera.useMouse = true;

			if (_dismissing != null) {
				shieldView.RemoveFromParentView ();
				Object.Destroy (_dismissing.gameObject);
				_dismissing.RemoveFromParentViewController ();
			}

			if (transitionContext != null) {
				transitionContext.CompleteTransition (true);
			}
		});

		mySequence.Play();
	}
	#endregion
}
