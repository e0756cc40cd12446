/*
 * Binds a boolean source value to a Unity GameObject's active state, one way by default, so a view
 * model can show or hide a whole object. SetValueImpl passes each incoming value to SetActive on
 * the target.
 */
using System;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using UnityEngine;

namespace Cirrious.MvvmCross.Binding.Unity.Target
{
    /// <summary>
    /// This binding activates and deactivates the GameObject.
    /// <para>Supported Types <see cref="System.Boolean"/></para>
    /// </summary>
    public class MvxGameObjectActiveTargetBinding : MvxConvertingTargetBinding
    {
        public MvxGameObjectActiveTargetBinding(GameObject target)
            : base(target)
        {
            // A null target is only traced as an error, and construction still succeeds.
            if (target == null)
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "Error - GameObject is null in MvxGameObjectActiveTargetBinding");
        }

        protected GameObject View
        {
            get { return Target as GameObject; }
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
            var currentTarget = (GameObject)target;
            // Unity's overloaded equality also treats a destroyed GameObject as null, so updates
            // aimed at it are dropped.
            if (currentTarget == null)
                return;
            // Unboxing cast: a null or non-bool value throws InvalidCastException before SetActive
            // is reached.
            var b = (bool)value;
            currentTarget.SetActive(b);
        }
    }
}
