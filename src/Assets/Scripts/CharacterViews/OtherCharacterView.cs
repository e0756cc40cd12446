using UnityEngine;
using PathologicalGames;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings.SourceSteps;
using Cirrious.MvvmCross.Plugins.Visibility;
using Cirrious.MvvmCross.Plugins.Color;
using Cirrious.MvvmCross.Plugins.Color.Binding;
using Cirrious.MvvmCross.Plugins.Visibility.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using MyCookingTime.Models;
using Cirrious.MvvmCross.Binding.Droid.Target;

public class OtherCharacterView : CharacterView
{
    protected override void OnCharacterArt_LoadCompleted(System.Object sender = null, System.EventArgs e = null)
    {
        base.OnCharacterArt_LoadCompleted(sender,e);

        SetFingerCollider(false);
    }
}
