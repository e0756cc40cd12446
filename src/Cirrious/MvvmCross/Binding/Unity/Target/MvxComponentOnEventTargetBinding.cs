/*
 * Turns one UIEventListener event on a Unity Component's game object into calls to a bound
 * ICommand. The constructor picks the listener event by its name and attaches the matching
 * handler. SetValueImpl stores whatever command the source supplies, and each handler executes it
 * with the event's payload or with null. Dispose removes the same handler by switching on the
 * stored event name, and the _subscribed flag makes that removal happen at most once. Clicks also
 * play a sound through an optional IMvxSound service before the command runs.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Plugins.Sound;
using System;
using System.Windows.Input;
using UnityEngine;

namespace Cirrious.MvvmCross.Binding.Unity.Target
{
    /// <summary>
    /// This binding triggers when the named Component's event is triggered.
    /// <para>Supported Types <see cref="System.Windows.Input.ICommand"/></para>
    /// </summary>
    public class MvxComponentOnEventTargetBinding : MvxConvertingTargetBinding
    {
        /// <summary>
        /// Command from the latest source value; it is null until a value arrives, or when the
        /// source supplies a non-command, and every handler then does nothing.
        /// </summary>
        private ICommand _currentCommand;
        /// <summary>
        /// Set once in the constructor; Dispose switches on this same string to find the handler it
        /// must remove.
        /// </summary>
        private string _eventName;
        /// <summary>
        /// Stays null when the target was null, which Dispose checks before unsubscribing.
        /// </summary>
        private UIEventListener _uiEventListener;
        /// <summary>
        /// Resolved optionally; without a registered IMvxSound it stays null and OnClick runs
        /// silently.
        /// </summary>
        private IMvxSound _sound;
        /// <summary>
        /// Per-object audio settings read by OnClick; null when the target's object has no
        /// UIEventAudio component.
        /// </summary>
        private UIEventAudio _uiEventAudio;
        /// <summary>
        /// True once the constructor has reached its subscription switch; cleared after Dispose
        /// removes the handler, so a second Dispose does not try again.
        /// </summary>
        private bool _subscribed;

        public MvxComponentOnEventTargetBinding(Component target, string eventName)
            : base(target)
        {
            _eventName = eventName;
            // With a null target the constructor stops after tracing, so no listener, sound or
            // audio is looked up and _subscribed stays false.
            if (target == null)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "Error - Component is null in MvxComponentOnEventTargetBinding");
                return;
            }

            // TryResolve leaves _sound null instead of throwing when no sound service is
            // registered.
            Mvx.TryResolve<IMvxSound>(out _sound);

            // The listener belongs to the component's game object, not to the component itself.
            _uiEventListener = UIEventListener.Get(target.gameObject);
            _uiEventAudio = target.GetComponent<UIEventAudio>();
            // Set before the switch, so it is true even when the event name matches no case.
            _subscribed = true;
            // Names match exactly and case-sensitively: for example "OnClick" or "click" hits no
            // case, no handler is attached, and the command is never executed.
            switch (_eventName)
            {
                case "onSubmit":
                    _uiEventListener.onSubmit += OnSubmit;
                    break;
                case "onClick":
                    _uiEventListener.onClick += OnClick;
                    break;
                case "onDoubleClick":
                    _uiEventListener.onDoubleClick += OnDoubleClick;
                    break;
                case "onHover":
                    _uiEventListener.onHover += OnHover;
                    break;
                case "onPress":
                    _uiEventListener.onPress += OnPress;
                    break;
                case "onSelect":
                    _uiEventListener.onSelect += OnSelect;
                    break;
                case "onScroll":
                    _uiEventListener.onScroll += OnScroll;
                    break;
                case "onDragStart":
                    _uiEventListener.onDragStart += OnDragStart;
                    break;
                case "onDrag":
                    _uiEventListener.onDrag += OnDrag;
                    break;
                case "onDragOver":
                    _uiEventListener.onDragOver += OnDragOver;
                    break;
                case "onDragOut":
                    _uiEventListener.onDragOut += OnDragOut;
                    break;
                case "onDrop":
                    _uiEventListener.onDrop += OnDrop;
                    break;
                case "onKey":
                    _uiEventListener.onKey += OnKey;
                    break;
                case "onTooltip":
                    _uiEventListener.onTooltip += OnTooltip;
                    break;
            }
        }

        protected Component View
        {
            get { return Target as Component; }
        }

        /// <summary>
        /// Parameterless events execute the command with a null parameter; the sender gameObject is
        /// never passed on.
        /// </summary>
        public void OnSubmit(GameObject gameObject)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(null);
            }
        }

        /// <summary>
        /// Sound is played before the command executes, and only when a command is bound.
        /// </summary>
        public void OnClick(GameObject gameObject)
        {
            if (Target != null && _currentCommand != null)
            {
                if (_sound != null)
                {
                    // A UIEventAudio set to the click trigger replaces the default sound; with an
                    // empty audioID nothing plays, while a component set to any other trigger
                    // falls through to the default clip.
                    if (_uiEventAudio != null && _uiEventAudio.trigger == UIEventTrigger.OnClick)
                    {
                        if (!string.IsNullOrEmpty(_uiEventAudio.audioID))
                            _sound.Play(_uiEventAudio.audioID);
                    }
                    else
                    {
                        // Default clip for clicks on objects with no UIEventAudio, or with one set
                        // to a different trigger.
                        _sound.Play("button_select");
                    }
                }

                _currentCommand.Execute(null);
            }
        }

        public void OnDoubleClick(GameObject gameObject)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(null);
            }
        }

        /// <summary>
        /// Runs on both entering and leaving, passing true or false as the parameter.
        /// </summary>
        public void OnHover(GameObject gameObject, bool isOver)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(isOver);
            }
        }

        /// <summary>
        /// The pressed state is boxed as the parameter, so the command runs on both press and
        /// release.
        /// </summary>
        public void OnPress(GameObject gameObject, bool isPressed)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(isPressed);
            }
        }

        /// <summary>
        /// Passes true or false, so the command runs on both selection and deselection.
        /// </summary>
        public void OnSelect(GameObject gameObject, bool selected)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(selected);
            }
        }

        /// <summary>
        /// The scroll amount reaches the command as a boxed float.
        /// </summary>
        public void OnScroll(GameObject gameObject, float delta)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(delta);
            }
        }

        public void OnDragStart(GameObject gameObject)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(null);
            }
        }

        /// <summary>
        /// The drag movement reaches the command as a boxed Vector2.
        /// </summary>
        public void OnDrag(GameObject gameObject, Vector2 delta)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(delta);
            }
        }

        public void OnDragOver(GameObject gameObject)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(null);
            }
        }

        public void OnDragOut(GameObject gameObject)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(null);
            }
        }

        public void OnDragEnd(GameObject gameObject)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(null);
            }
        }

        /// <summary>
        /// The command receives the second GameObject argument, not the sender.
        /// </summary>
        public void OnDrop(GameObject gameObject, GameObject go)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(go);
            }
        }

        /// <summary>
        /// The KeyCode reaches the command as a boxed enum value.
        /// </summary>
        public void OnKey(GameObject gameObject, KeyCode key)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(key);
            }
        }

        /// <summary>
        /// Passes whether the tooltip should show, so the command runs for both states.
        /// </summary>
        public void OnTooltip(GameObject gameObject, bool show)
        {
            if (Target != null && _currentCommand != null)
            {
                _currentCommand.Execute(show);
            }
        }

        public override Type TargetType
        {
            get { return typeof(ICommand); }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        /// <summary>
        /// The target argument is ignored; the as-cast turns any non-ICommand value into null,
        /// which silences every handler until a command arrives.
        /// </summary>
        protected override void SetValueImpl(object target, object value)
        {
            var currentCommand = value as ICommand;
            _currentCommand = currentCommand;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var view = View;
                // Removal is skipped for a null target, a listener never obtained, or a repeated
                // Dispose; Unity's null comparison also treats a destroyed component as null, so
                // removal is skipped for it too.
                if (view != null && _uiEventListener != null && _subscribed)
                {
                    // Mirrors the constructor's switch so the handler removed is exactly the one
                    // that was added.
                    switch (_eventName)
                    {
                        case "onSubmit":
                            _uiEventListener.onSubmit -= OnSubmit;
                            break;
                        case "onClick":
                            _uiEventListener.onClick -= OnClick;
                            break;
                        case "onDoubleClick":
                            _uiEventListener.onDoubleClick -= OnDoubleClick;
                            break;
                        case "onHover":
                            _uiEventListener.onHover -= OnHover;
                            break;
                        case "onPress":
                            _uiEventListener.onPress -= OnPress;
                            break;
                        case "onSelect":
                            _uiEventListener.onSelect -= OnSelect;
                            break;
                        case "onScroll":
                            _uiEventListener.onScroll -= OnScroll;
                            break;
                        case "onDragStart":
                            _uiEventListener.onDragStart -= OnDragStart;
                            break;
                        case "onDrag":
                            _uiEventListener.onDrag -= OnDrag;
                            break;
                        case "onDragOver":
                            _uiEventListener.onDragOver -= OnDragOver;
                            break;
                        case "onDragOut":
                            _uiEventListener.onDragOut -= OnDragOut;
                            break;
                        case "onDrop":
                            _uiEventListener.onDrop -= OnDrop;
                            break;
                        case "onKey":
                            _uiEventListener.onKey -= OnKey;
                            break;
                        case "onTooltip":
                            _uiEventListener.onTooltip -= OnTooltip;
                            break;
                    }
                    _subscribed = false;
                }
            }
            // Base disposal runs whether or not a handler was removed.
            base.Dispose(isDisposing);
        }
    }
}
