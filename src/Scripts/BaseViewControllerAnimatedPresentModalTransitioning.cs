/*
 * Animates the presentation of a modal view controller. It places the presented view in the
 * container with its shield view just below it. It then sets an off-screen start position or a
 * tiny scale based on ModalTransitionStyle. A sequence on unscaled time blocks uiCamera input,
 * waits 0.01 s, and then tweens the view into place while the shield fades from 0 to 0.7 alpha.
 * When the sequence ends, input is restored, the presented controller is added as a child of the
 * presenting one and the transition completes. The open sound plays as soon as the sequence
 * starts.
 */
using UnityEngine;
using UIKit;
using DG.Tweening;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Sound;

public class BaseViewControllerAnimatedPresentModalTransitioning : UIViewControllerAnimatedTransitioning
{
	UIViewController _presented;
	UIViewController _presenting;
	UIViewController _source;

	private IMvxSound _IMvxSound;

	public BaseViewControllerAnimatedPresentModalTransitioning (
		UIViewController presented,
		UIViewController presenting,
		UIViewController source)
	{
		_presented = presented;
		_presenting = presenting;
		_source = source;
	}

	/// <summary>
	/// Resolved lazily from the Mvx container and then cached, so the first AnimateTransition call
	/// pays the lookup cost.
	/// </summary>
	public IMvxSound IMvxSound{
		get{
			if(_IMvxSound == null)
				_IMvxSound = Mvx.Resolve<IMvxSound>();

			return _IMvxSound;
		}
	}

	#region implemented abstract members of UIViewControllerAnimatedTransitioning

	public override float TransitionDuration (IUIViewControllerContextTransitioning transitionContext = null)
	{
		return transitionContext.IsAnimated ? UIAnimationDuration : 0f;
	}

	public override void AnimateTransition (IUIViewControllerContextTransitioning transitionContext = null)
	{
		UIView containerView = transitionContext.ContainerView;
		UIView shieldView = _presented.ShieldView;
		UIPanel shieldPanel = shieldView.GetComponent<UIPanel> ();

		containerView.AddChildView (_presented.View);
		// Inserting the shield below the presented view lets it dim what lies behind the modal
		// without covering the modal itself.
		containerView.InsertChildViewBelow(shieldView, _presented.View);

		Sequence mySequence = DOTween.Sequence();
		mySequence.SetUpdate (true);

		mySequence.OnStart(delegate {
			
			uiCamera.useTouch = false;
			uiCamera.useMouse = false;
			// Shield alpha resets to 0 when the sequence starts, and the tween inserted further
			// down raises it to 0.7.
			shieldPanel.alpha = 0f;

		});

		mySequence.AppendInterval(0.01f);

		switch (_presented.ModalTransitionStyle){
		case UIModalTransitionStyle.CoverFromBottom:
			// The start position is set before the tween is built. With Screen.height 1080, the
			// view starts at y = -1080 and slides to the origin.
			_presented.View.transform.localPosition = new Vector3(0f, -Screen.height, 0f);
			mySequence.Insert(0.01f, _presented.View.transform.DOLocalMove(Vector3.zero, TransitionDuration(transitionContext)));
			break;

		case UIModalTransitionStyle.CoverFromTop:
			_presented.View.transform.localPosition = new Vector3(0f, Screen.height, 0f);
			mySequence.Insert(0.01f, _presented.View.transform.DOLocalMove(Vector3.zero, TransitionDuration(transitionContext)));
			break;
		
		case UIModalTransitionStyle.CoverFromRight:
			_presented.View.transform.localPosition = new Vector3(Screen.width, 0f, 0f);
			mySequence.Insert(0.01f, _presented.View.transform.DOLocalMove(Vector3.zero, TransitionDuration(transitionContext)));
			break;
		
		case UIModalTransitionStyle.CoverFromLeft:
			_presented.View.transform.localPosition = new Vector3(-Screen.width, 0f, 0f);
			mySequence.Insert(0.01f, _presented.View.transform.DOLocalMove(Vector3.zero, TransitionDuration(transitionContext)));
			break;

		case UIModalTransitionStyle.Pop:
			// Scale starts at 0.01 in x and y and 1 in z, then grows to Vector3.one.
			_presented.View.transform.localScale = new Vector3 (0.01f, 0.01f, 1f);
			mySequence.Insert(0.01f, _presented.View.transform.DOScale(Vector3.one, TransitionDuration(transitionContext)));
			break;

		case UIModalTransitionStyle.Custom:
				
			break;
		}

		// The shield fade is inserted at the same 0.01 s offset as the view tween, so both run in
		// parallel. The whole sequence lasts 0.01 s plus TransitionDuration.
		mySequence.Insert(0.01f, DOTween.To(()=> shieldPanel.alpha, x=> shieldPanel.alpha = x, 0.7f, TransitionDuration(transitionContext)));

		mySequence.OnComplete(delegate {

			uiCamera.useTouch = true;
			uiCamera.useMouse = true;

			// The presented controller becomes a child of the presenting one only after the
			// animation has finished.
			_presenting.AddChildViewController(_presented);
			transitionContext.CompleteTransition(true);
		});

		mySequence.Play();

		// The sound plays when the sequence is started, not when it completes.
		IMvxSound.Play("open_panel");
	}
	#endregion
}
