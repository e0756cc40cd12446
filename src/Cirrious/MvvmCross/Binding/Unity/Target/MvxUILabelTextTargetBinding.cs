/*
 * Binds a string source value to a UILabel's text, one way by default. SetValueImpl writes each
 * incoming value straight to the label.
 */
using System;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using UnityEngine;

namespace Cirrious.MvvmCross.Binding.Unity.Target
{
    /// <summary>
    /// This binding sets the UILabel's text.
    /// <para>Supported Types <see cref="System.String"/></para>
    /// </summary>
    public class MvxUILabelTextTargetBinding : MvxConvertingTargetBinding
    {
        public MvxUILabelTextTargetBinding(UILabel target)
            : base(target)
        {
            // A null label is only traced as an error, and construction still succeeds.
            if (target == null)
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "Error - UILabel is null in MvxUILabelTextTargetBinding");
        }

        protected UILabel View
        {
            get { return Target as UILabel; }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        public override Type TargetType
        {
            get { return typeof(string); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            var currentTarget = (UILabel)target;
            // Unity's null comparison also treats a destroyed label as null, so its updates are
            // dropped.
            if (currentTarget == null)
                return;
            // A null value is written as null text; any non-string value throws
            // InvalidCastException.
            currentTarget.text = (string)value;
        }
    }
}
