/*
 * One-way binding that feeds a file path into an NGUI UIAtlas, and the target name given at
 * construction decides what the path loads. With "mainTexture", SetValue attaches a
 * UITextureLoader to the atlas's game object. When the loader's texture list arrives, that list
 * goes to NGUIAtlasHelper.LoadAtlasTextures. With "data", the file is read through FileRequest,
 * decoded as text and passed to NGUIAtlasHelper.LoadSpriteData. Dispose destroys the loader
 * component, which only the texture branch creates.
 */
using System;
using System.Text;

using UnityEngine;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.EvdaFen.Target;

using EvdaFen.Loader;
using EvdaFen.IO;

namespace Cirrious.MvvmCross.Binding.EvdaFen.Target
{
	public class MvxUIAtlasChangeContentTargetBinding : MvxTargetBinding
	{
		private UITextureLoader _loader;
		/// <summary>
		/// Selects the branch in SetValue and Dispose; any name other than "mainTexture" or "data"
		/// makes SetValue do nothing.
		/// </summary>
		private string _targetName;

	    public MvxUIAtlasChangeContentTargetBinding (UIAtlas target, string targetName)
			: base (target)
		{
			// A null atlas is only traced, not thrown; later SetValue calls then return early
			// because UIAtlas is null.
			if (target == null)
                MvxBindingTrace.Trace (Cirrious.CrossCore.Platform.MvxTraceLevel.Error, "Error - UIAtlas is null in MvxUIAtlasChangeContentTargetBinding");

			_targetName = targetName;
		}

		protected UIAtlas UIAtlas {
			get {
				return Target as UIAtlas;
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
				return typeof(UIAtlas);
			}
		}
		
		public override void SetValue (object value)
		{
			var atlas = UIAtlas;
			
			if (atlas == null) {
				return;
			}

			var filePath = value as string;

			// Null, empty and non-string values are ignored, so the atlas keeps whatever it last
			// loaded.
			if (string.IsNullOrEmpty (filePath)) {
				return;
			}

			switch (_targetName) {
				case "mainTexture":
					if (filePath.Length > 0) {
                        Mvx.TaggedTrace(GetType().Name, "{0} Binding SetValue", filePath);
                        _loader = UITextureLoader.Get(atlas.gameObject);
						// Each SetValue replaces this callback, so only the latest assignment
						// handles the loaded texture list.
						_loader.TextureListLoaded = (textures) => {
							NGUIAtlasHelper.LoadAtlasTextures(atlas, textures);
						};
						_loader.FileName = filePath;
					}
					break;
					
				case "data":
					var request = new FileRequest ();
					request.Load (filePath);
					// If the request does not report Loaded, the sprite data is left unchanged and
					// nothing is logged.
					if (request.Loaded) {					
						// Encoding.Default is the platform's default encoding, so the file's bytes
						// are decoded with it rather than a fixed one.
						string xml = Encoding.Default.GetString (request.Data);
						NGUIAtlasHelper.LoadSpriteData (atlas, xml);
						// Tells NGUI that the sprite data changed so widgets using this atlas
						// refresh.
						atlas.MarkAsChanged ();
					}
					break;
			}
		}
		
		protected override void Dispose (bool isDisposing)
		{
			if (isDisposing) {
                // Only the texture branch owns a component that needs destroying; "data" leaves
                // nothing behind.
                switch (_targetName)
                {
					case "mainTexture":
						if (_loader != null) {
                            Mvx.TaggedTrace(GetType().Name, "{0} Binding Dispose", _loader.FileName);
	                        GameObject.Destroy (_loader);
						
							_loader = null;
						}
						break;
                }
			}
			base.Dispose (isDisposing);
		}

	}
}
