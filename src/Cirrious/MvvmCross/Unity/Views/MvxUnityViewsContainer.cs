using System;
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using UnityEngine;

namespace Cirrious.MvvmCross.Unity.Views
{
	/// <summary>
	/// Makes the view of a view model from the prefab its view class names in [MvxUnityView].
	/// </summary>
	public class MvxUnityViewsContainer : MvxViewsContainer
	{
		private static string GetUrl(Type viewType)
		{
			// inherit is false, so a view class must carry its own [MvxUnityView]; one on a base
			// class is not found.
			var attributes = viewType.GetCustomAttributes(typeof(MvxUnityViewAttribute), false);
			return attributes.Length == 0 ? null : ((MvxUnityViewAttribute)attributes[0]).Url;
		}

		/// <summary>
		/// The prefab path of the view shown for that view model type; null where it has no view or no path.
		/// </summary>
		public string GetViewUrl(Type viewModelType)
		{
			var viewType = FindViewType(viewModelType);
			return viewType == null ? null : GetUrl(viewType);
		}

		/// <summary>
		/// The view instantiated from its prefab, with the request handed to it; null where no prefab loads.
		/// </summary>
		public virtual IMvxUnityView CreateView(MvxViewModelRequest request)
		{
			var viewType = FindViewType(request.ViewModelType);
			var url = viewType == null ? null : GetUrl(viewType);
			// Resources.Load gives null for a missing path, and "as" turns an asset that is not a
			// GameObject into null too.
			var prefab = url == null ? null : Resources.Load(url) as GameObject;
			if (prefab == null)
			{
				return null;
			}

			var instance = (GameObject)UnityEngine.Object.Instantiate(prefab);
			// GetComponent looks only on the instance's root object.
			var view = instance.GetComponent(viewType) as IMvxUnityView;
			if (view == null)
			{
				Mvx.TaggedError(GetType().Name, "Prefab {0} has no {1}", url, viewType.Name);
				return null;
			}

			// The request is kept so the view can load its view model later, in OnViewCreate.
			view.Request = request;
			return view;
		}

		private Type FindViewType(Type viewModelType)
		{
			try
			{
				// GetViewType throws KeyNotFoundException for a view model that has no view; it
				// becomes null here so callers can test for null.
				return GetViewType(viewModelType);
			}
			catch (KeyNotFoundException)
			{
				return null;
			}
		}
	}
}
