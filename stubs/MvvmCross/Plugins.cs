// Replaces MvvmCross v3 (not available for this build): plug-in framework and the core side of the Messenger, Sound, UserInteraction and Sqlite plug-ins.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Plugins;

namespace Cirrious.CrossCore.Plugins
{
	public interface IMvxPlugin
	{
		void Load();
	}

	public interface IMvxPluginLoader
	{
		void EnsureLoaded();
	}

	public interface IMvxPluginManager
	{
		void EnsurePlatformAdaptionLoaded<T>() where T : IMvxPluginLoader;
	}

	// Maps a core plug-in's PluginLoader (by full name) to the platform plug-in that adapts it.
	public class MvxLoaderPluginRegistry
	{
		private readonly IDictionary<string, Func<IMvxPlugin>> _loaders;

		public MvxLoaderPluginRegistry(IDictionary<string, Func<IMvxPlugin>> loaders)
		{
			_loaders = loaders;
		}

		// X.Y.Unity.Plugin adapts the loader X.Y.PluginLoader.
		public void AddConventionalPlugin<TPlugin>() where TPlugin : IMvxPlugin
		{
			AddConventionalPlugin(typeof(TPlugin));
		}

		public void AddConventionalPlugin(Type plugin)
		{
			var ns = plugin.Namespace;
			_loaders[ns.Substring(0, ns.LastIndexOf('.')) + ".PluginLoader"] = () => (IMvxPlugin)Activator.CreateInstance(plugin);
		}
	}

	public class MvxLoaderPluginManager : IMvxPluginManager
	{
		private readonly Dictionary<string, Func<IMvxPlugin>> _finders = new Dictionary<string, Func<IMvxPlugin>>();
		private readonly HashSet<Type> _loaded = new HashSet<Type>();

		public IDictionary<string, Func<IMvxPlugin>> Finders
		{
			get { return _finders; }
		}

		public void EnsurePlatformAdaptionLoaded<T>() where T : IMvxPluginLoader
		{
			lock (_loaded)
			{
				if (_loaded.Contains(typeof(T))) return;
				Func<IMvxPlugin> finder;
				if (!_finders.TryGetValue(typeof(T).FullName, out finder))
					throw new MvxException("No platform plug-in registered for {0}", typeof(T).FullName);
				finder().Load();
				_loaded.Add(typeof(T));
			}
		}
	}
}

namespace Cirrious.MvvmCross.Plugins.Sqlite
{
	public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader();

		public void EnsureLoaded()
		{
			Mvx.Resolve<IMvxPluginManager>().EnsurePlatformAdaptionLoaded<PluginLoader>();
		}
	}
}

namespace Cirrious.MvvmCross.Plugins.Sound
{
	public interface IMvxSound
	{
		float MusicVolume { get; set; }
		float SFXVolume { get; set; }
		float VoiceVolume { get; set; }
		void Play(string audioID);
		void PlayMusicPlaylist();
	}
}

namespace Cirrious.MvvmCross.Plugins.UserInteraction
{
	public enum AlertActionStyle
	{
		Default,
		Cancel,
	}

	public enum AlertTextFieldStyle
	{
		Default,
		Password,
	}

	public class AlertAction
	{
		public string Title { get; set; }
		public AlertActionStyle Style { get; set; }
	}

	public class AlertIcon
	{
		public string Title { get; set; }
		public string SpriteName { get; set; }
	}

	public class AlertTextField
	{
		public string Title { get; set; }
		public AlertTextFieldStyle Style { get; set; }
		public string Text { get; set; }
	}

	// What to show, and (handed back to the callback) what the player answered.
	public class Alert
	{
		public Alert()
		{
			ShowCloseButton = true;
			SelectedButtonIndex = -1;
		}

		public string Title { get; set; }
		public string Content { get; set; }
		public List<AlertAction> AlertActions { get; set; }
		public List<AlertIcon> AlertIcons { get; set; }
		public List<AlertTextField> AlertTextFields { get; set; }
		public bool ShowCloseButton { get; set; }
		public bool Confirmed { get; set; }
		public int SelectedButtonIndex { get; set; }
	}

	public interface IMvxUserInteraction
	{
		bool IsAlertExist { get; }
		void ShowAlert<TAlertController>(Alert alert, Action<Alert> answered);
	}
}

namespace Cirrious.MvvmCross.Plugins.Messenger
{
	public abstract class MvxMessage
	{
		protected MvxMessage(object sender)
		{
			if (sender == null) throw new ArgumentNullException("sender");
			Sender = sender;
		}

		public object Sender { get; private set; }
	}

	public enum MvxReference
	{
		Weak,
		Strong,
	}

	// Keeps the subscribed action alive (weak subscriptions live as long as their token); Dispose ends the subscription.
	public sealed class MvxSubscriptionToken : IDisposable
	{
		private readonly Action _disposeMe;
		private readonly object[] _dependentObjects;

		public MvxSubscriptionToken(Guid id, Action disposeMe, params object[] dependentObjects)
		{
			Id = id;
			_disposeMe = disposeMe;
			_dependentObjects = dependentObjects;
		}

		public Guid Id { get; private set; }

		public void Dispose()
		{
			_disposeMe();
		}
	}

	public interface IMvxMessenger
	{
		MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
		MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
		MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
		void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;
		void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
	}

	// Delivers a message to the subscribers of its exact runtime type.
	public class MvxMessengerHub : IMvxMessenger
	{
		private sealed class Subscription
		{
			private readonly object _strong;
			private readonly WeakReference _weak;
			private readonly Action<object, MvxMessage> _invoke;
			private readonly Action<Action> _deliver;

			public Subscription(object action, MvxReference reference, Action<object, MvxMessage> invoke, Action<Action> deliver)
			{
				if (reference == MvxReference.Strong) _strong = action;
				else _weak = new WeakReference(action);
				_invoke = invoke;
				_deliver = deliver;
			}

			public bool TryDeliver(MvxMessage message)
			{
				var action = _strong ?? _weak.Target;
				if (action == null) return false;
				_deliver(() => _invoke(action, message));
				return true;
			}
		}

		private readonly Dictionary<Type, Dictionary<Guid, Subscription>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Subscription>>();

		/// <summary>
		/// The tag argument is ignored by this stub, as it is in the two subscribe methods below,
		/// whereas MvvmCross keeps the tag with the subscription so that subscriptions can be
		/// counted per tag.
		/// </summary>
		public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
		{
			return Add(deliveryAction, reference, action => action());
		}

		public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
		{
			return Add(deliveryAction, reference, action =>
			{
				IMvxMainThreadDispatcher dispatcher;
				if (Mvx.TryResolve(out dispatcher)) dispatcher.RequestMainThreadAction(action);
				else action();
			});
		}

		public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
		{
			return Add(deliveryAction, reference, action => ThreadPool.QueueUserWorkItem(_ => action()));
		}

		public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage
		{
			if (subscriptionToken != null) Remove(typeof(TMessage), subscriptionToken.Id);
		}

		public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
		{
			if (message == null) throw new ArgumentNullException("message");
			// Subscribers are looked up by the message's runtime type. MvvmCross instead looks
			// them up by TMessage and falls back to the runtime type only when TMessage is
			// MvxMessage itself. So here, a derived message published as its base type reaches
			// only the subscribers of the derived type.
			var messageType = message.GetType();
			List<KeyValuePair<Guid, Subscription>> toNotify;
			lock (_subscriptions)
			{
				Dictionary<Guid, Subscription> forType;
				if (!_subscriptions.TryGetValue(messageType, out forType)) return;
				toNotify = forType.ToList();
			}
			foreach (var pair in toNotify)
				if (!pair.Value.TryDeliver(message))
					Remove(messageType, pair.Key);
		}

		private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference, Action<Action> deliver) where TMessage : MvxMessage
		{
			if (deliveryAction == null) throw new ArgumentNullException("deliveryAction");
			var id = Guid.NewGuid();
			var subscription = new Subscription(deliveryAction, reference, (action, message) => ((Action<TMessage>)action)((TMessage)message), deliver);
			lock (_subscriptions)
			{
				Dictionary<Guid, Subscription> forType;
				if (!_subscriptions.TryGetValue(typeof(TMessage), out forType)) _subscriptions[typeof(TMessage)] = forType = new Dictionary<Guid, Subscription>();
				forType[id] = subscription;
			}
			return new MvxSubscriptionToken(id, () => Remove(typeof(TMessage), id), deliveryAction);
		}

		private void Remove(Type messageType, Guid id)
		{
			lock (_subscriptions)
			{
				Dictionary<Guid, Subscription> forType;
				if (_subscriptions.TryGetValue(messageType, out forType)) forType.Remove(id);
			}
		}
	}

	// Registers the messenger hub as IMvxMessenger (once per container).
	public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader();

		public void EnsureLoaded()
		{
			if (!Mvx.CanResolve<IMvxMessenger>()) Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
		}
	}
}
