/*
 * Extends the standard MvvmCross binding setup for Unity. It registers factories that map a
 * property name on a Unity or NGUI object to the class that binds it. It registers every value
 * converter found in this builder's assembly. It also sets, per view type, the property a binding
 * uses when it names none. Each override calls the base first, so these registrations add to or
 * replace the standard ones.
 */
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.EvdaFen.Target;
using Cirrious.MvvmCross.Binding.Unity.Target;
using Cirrious.MvvmCross.Binding.Unity.Views;
using UnityEngine;

namespace Cirrious.MvvmCross.Binding.Unity
{
	/// <summary>
	/// The target bindings of Unity and NGUI objects, the names a binding uses when it names none, and the game's value converters.
	/// </summary>
	public class MvxUnityBindingBuilder : MvxBindingBuilder
	{
		/// <summary>
		/// Each name is registered twice below, for GameObject and for Component targets, so a
		/// binding can name any of these events on either.
		/// </summary>
		private static readonly string[] EventNames =
		{
			"onSubmit", "onClick", "onDoubleClick", "onHover", "onPress", "onSelect", "onScroll",
			"onDragStart", "onDrag", "onDragOver", "onDragOut", "onDrop", "onKey", "onTooltip"
		};

		protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
		{
			base.FillTargetFactories(registry);

			foreach (var eventName in EventNames)
			{
				// Copies the loop variable so each lambda keeps its own name; under pre-C# 5 rules
				// a foreach variable is shared, and every factory would see the last name.
				var name = eventName;
				registry.RegisterCustomBindingFactory<GameObject>(name, go => new MvxGameObjectOnEventTargetBinding(go, name));
				registry.RegisterCustomBindingFactory<Component>(name, c => new MvxComponentOnEventTargetBinding(c, name));
			}
			registry.RegisterCustomBindingFactory<GameObject>("active", go => new MvxGameObjectActiveTargetBinding(go));
			registry.RegisterCustomBindingFactory<Behaviour>("enabled", b => new MvxBehaviourEnabledTargetBinding(b));
			registry.RegisterCustomBindingFactory<UILabel>("text", l => new MvxUILabelTextTargetBinding(l));
			registry.RegisterCustomBindingFactory<UITexture>("mainTexture", t => new MvxUITextureMainTextureTargetBinding(t));
			// Both UIAtlas bindings are built by the same class, told apart by the property name
			// passed in.
			registry.RegisterCustomBindingFactory<UIAtlas>("mainTexture", a => new MvxUIAtlasChangeContentTargetBinding(a, "mainTexture"));
			registry.RegisterCustomBindingFactory<UIAtlas>("data", a => new MvxUIAtlasChangeContentTargetBinding(a, "data"));
			registry.RegisterCustomBindingFactory<System.Windows.Interactivity.InteractionRequestTrigger>("Request", t => new MvxTriggerInteractionRequestTargetBinding(t));
		}

		protected override void FillValueConverters(IMvxValueConverterRegistry registry)
		{
			base.FillValueConverters(registry);
			// GetType() is the runtime type, so a subclass in another assembly scans that assembly
			// instead of this one.
			registry.Fill(GetType().Assembly);
		}

		protected override void FillDefaultBindingNames(IMvxBindingNameRegistry registry)
		{
			base.FillDefaultBindingNames(registry);
			registry.AddOrOverwrite(typeof(GameObject), "active");
			registry.AddOrOverwrite(typeof(UIButton), "onClick");
			registry.AddOrOverwrite(typeof(UILabel), "text");
			registry.AddOrOverwrite(typeof(UISprite), "spriteName");
			registry.AddOrOverwrite(typeof(UIToggle), "value");
			registry.AddOrOverwrite(typeof(UITexture), "mainTexture");
			registry.AddOrOverwrite(typeof(MvxCollectionViewSource), "ItemsSource");
		}
	}
}
