/*
 * Unity component that acts as a view. On Awake it caches its transform and the camera for its
 * layer. Adding or inserting a child reparents it, resets its local position and scale, orders it
 * among siblings, activates it and readjusts depth across the window. Removal parks the view,
 * inactive, under that camera. Hidden maps directly onto the GameObject's active state.
 */
using System;
using UnityEngine;

namespace UIKit
{
	/// <summary>
	/// A rectangular area on the screen where your app draws its content. The UIWindow class serves as the core container in which your app draws its content.
	/// </summary>
    public class UIView : MonoBehaviour, IDisposable
    {
        protected Transform cachedTransform;
		
		private UIViewController _ViewController;
		public UIViewController ViewController
		{
			get { return _ViewController; }
			set { _ViewController = value; }
		}
		
		private bool _Hidden = false;
		public bool Hidden
		{
			get { return _Hidden; }
			set
			{
				// Goes through cachedTransform, so Awake must have run; setting false activates
				// the object even if something else deactivated it.
				_Hidden = value;
				
				if (_Hidden)
				{
					cachedTransform.gameObject.SetActive(false);
				}
				else
				{
					cachedTransform.gameObject.SetActive(true);
				}
			}
		}
		
		private Camera _Camera;
		public Camera Camera
		{
			get { return _Camera; }
		}

		private UIWindow _Window;
		public UIWindow Window
		{
			get
			{
				if (_Window == null)
				{
					// Looked up on first use and cached; a null result is searched for again on
					// the next read.
					_Window = UIWindow.FindWindow();
				}
				return _Window;
			}
		}

		// MonoBehaviour methods

		protected virtual void Awake()
		{
			cachedTransform = transform;

			var cam = UICamera.FindCameraForLayer(gameObject.layer);
			if (cam != null)
			{
				_Camera = cam.camera;
			}
		}
		
		protected virtual void Start()
		{
		}
		
		protected virtual void OnEnable()
		{
			
		}
		
		protected virtual void OnDisable()
		{
			
		}
		
		protected virtual void OnDestroy()
		{
			// Destroying the component runs the dispose path, so subclasses release resources in
			// Dispose(bool).
			Dispose();
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		protected virtual void Dispose(bool disposing)
		{
			
		}

		// UIView methods

		public void AddChildView(UIView view)
		{
			// Using childCount as the index puts the view last; with two children it lands at
			// index 2.
			InsertChildView(view, cachedTransform.childCount);
		}

		public void InsertChildView(UIView view, int index)
		{

			view.transform.parent = cachedTransform;
			view.transform.localPosition = Vector3.zero;
			view.transform.localScale = Vector3.one;
			view.transform.SetSiblingIndex(index);
			view.gameObject.SetActive(true);
			
			UIWindow.AdjustDepth(this.Window.gameObject);
		}

		public void InsertChildViewAbove(UIView view, UIView siblingChildView)
		{
			// Above means one sibling index higher: a sibling at index 1 places the view at 2.
			InsertChildView(view, siblingChildView.transform.GetSiblingIndex() + 1);
		}

		public void InsertChildViewBelow(UIView view, UIView siblingChildView)
		{
			InsertChildView(view, siblingChildView.transform.GetSiblingIndex());
		}

		public void RemoveFromParentView()
		{
			// Requires a camera for this view's layer to have been found in Awake; the detached
			// view sits under it, inactive and last among its children.
			cachedTransform.parent = _Camera.transform;
			cachedTransform.localPosition = Vector3.zero;
			cachedTransform.localScale = Vector3.one;
			cachedTransform.gameObject.SetActive(false);
			cachedTransform.SetAsLastSibling();
		}
		
		public static UIView Create()
		{
			var go = new GameObject();
			go.name = typeof(UIView).Name;
			go.layer = LayerMask.NameToLayer("UI");
			var view = go.AddComponent<UIView>();
			
			return view;
		}
    }
}
