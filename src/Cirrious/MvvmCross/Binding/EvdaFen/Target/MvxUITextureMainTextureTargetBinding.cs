/*
 * One-way binding that loads a texture from a file path into an NGUI UITexture. SetValue attaches
 * a UITextureLoader to the widget's game object, registers OnTextureLoaded and then sets the
 * loader's FileName. When the loader reports a Texture2D, the callback clamps its wrap mode and
 * assigns it as the widget's mainTexture. Dispose destroys the loader component created here.
 */
using System;

using UnityEngine;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.EvdaFen.Target;

using EvdaFen.Loader;

namespace Cirrious.MvvmCross.Binding.EvdaFen.Target
{
	public class MvxUITextureMainTextureTargetBinding : MvxTargetBinding
	{
		private UITextureLoader _loader;

		public MvxUITextureMainTextureTargetBinding (UITexture target)
			: base (target)
		{
			if (target == null)
                MvxBindingTrace.Trace (Cirrious.CrossCore.Platform.MvxTraceLevel.Error, "Error - UITexture is null in MvxUITextureMainTextureTargetBinding");
		}

		protected UITexture View {
			get {
				return Target as UITexture;
			}
		}

		// One way only
		public override MvxBindingMode DefaultMode {
			get {
				return MvxBindingMode.OneWay;
			}
		}
		
		public override Type TargetType {
			get {
				return typeof(UITexture);
			}
		}
		
		public override void SetValue (object value)
		{
			var view = View;
			
			if (view == null) {
				return;
			}
						
			// A null value leaves the current texture in place.
			if (value == null) {
				return;
			}

			var filePath = value as string;

			// An empty path is ignored, as with null.
			if (filePath.Length > 0) {
                Mvx.TaggedTrace(GetType().Name, "{0} Binding SetValue", filePath);
                _loader = UITextureLoader.Get (View.gameObject);
				// Replaces any earlier callback on the loader, so only this binding's handler
				// receives the texture.
				_loader.TextureLoaded = new UITextureLoader.OnTextureDelegate (OnTextureLoaded);
				_loader.FileName = filePath;
			}
		}
		
		protected override void Dispose (bool isDisposing)
		{
			// _loader is null until a non-empty path has been set, so there may be nothing to
			// destroy.
			if (isDisposing && _loader != null) {
                Mvx.TaggedTrace(GetType().Name, "{0} Binding Dispose", _loader.FileName);
                GameObject.Destroy (_loader);
				_loader = null;
			}
			base.Dispose (isDisposing);
		}

		private void OnTextureLoaded (Texture2D texture)
		{			
			// Clamp keeps edge pixels from repeating across the widget.
			texture.wrapMode = TextureWrapMode.Clamp;
			
			// The widget may be gone by the time the load finishes, so it is checked again here.
			if (View != null) {
				View.mainTexture = texture;
			}
		}
	}
}
