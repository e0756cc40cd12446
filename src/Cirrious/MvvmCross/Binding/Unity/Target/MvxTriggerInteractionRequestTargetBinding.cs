/*
 * Connects an InteractionRequestTrigger target to the IInteractionRequest a view model supplies,
 * one way by default. Each non-null value is attached to the trigger and a null value detaches it;
 * disposing the binding detaches as well.
 */
using System;
using System.Windows.Interactivity;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target;

namespace Cirrious.MvvmCross.Binding.Unity.Target
{
    public class MvxTriggerInteractionRequestTargetBinding : MvxTargetBinding
    {
        public MvxTriggerInteractionRequestTargetBinding(object target)
            : base(target)
        {
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        public override Type TargetType
        {
            get { return typeof(IInteractionRequest); }
        }

        /// <summary>
        /// Overrides SetValue directly; the casts throw InvalidCastException when the target is not
        /// an InteractionRequestTrigger or the value is not an IInteractionRequest.
        /// </summary>
        public override void SetValue(object value)
        {
            var trigger = (InteractionRequestTrigger)Target;
            var request = (IInteractionRequest)value;
            // A null request is the signal to detach rather than attach.
            if (request == null)
            {
                trigger.Detach();
            }
            else
            {
                trigger.Attach(request);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var trigger = (InteractionRequestTrigger)Target;
                // Detaching happens before base disposal, and only when disposing explicitly.
                trigger.Detach();
            }
            base.Dispose(isDisposing);
        }
    }
}
