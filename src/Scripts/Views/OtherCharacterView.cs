/*
 * Character view whose gesture trigger collider is switched off once its art is ready.
 */
using UnityEngine;
using PathologicalGames;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Bindings.Target;

public class OtherCharacterView : CharacterView
{
    protected override void OnCharacterArt_LoadCompleted(System.Object sender = null, System.EventArgs e = null)
    {
        // The base call comes first, because it creates the collider.
        base.OnCharacterArt_LoadCompleted(sender,e);

        SetFingerCollider(false);
    }
}
