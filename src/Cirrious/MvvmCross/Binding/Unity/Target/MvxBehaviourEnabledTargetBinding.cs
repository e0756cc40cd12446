/*
 * Binds a boolean source value to a Unity Behaviour's enabled flag, one way by default, so a view
 * model can switch a single component on and off. SetValueImpl writes each incoming value straight
 * to the component's enabled property.
 */
using System;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using UnityEngine;

namespace Cirrious.MvvmCross.Binding.Unity.Target
{
    /// <summary>
    /// This binding enables and disables the component.
    /// <para>Supported Types <see cref="System.Boolean"/></para>
    /// </summary>
    public class MvxBehaviourEnabledTargetBinding : MvxConvertingTargetBinding
    {
        public MvxBehaviourEnabledTargetBinding(Behaviour target)
            : base(target)
        {
            // A null target is only traced as an error, and construction still succeeds.
            if (target == null)
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "Error - Behaviour is null in MvxBehaviourEnabledTargetBinding");
        }

        protected Behaviour View
        {
            get { return Target as Behaviour; }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        public override Type TargetType
        {
            get { return typeof(bool); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            var currentTarget = (Behaviour)target;
            // Unity's overloaded equality also treats a destroyed Behaviour as null, so updates
            // aimed at a destroyed component are dropped.
            if (currentTarget == null)
                return;

            // Unboxing cast: true enables and false disables, while a null or non-bool value
            // throws InvalidCastException.
            currentTarget.enabled = (bool)value;
        }
    }
}
