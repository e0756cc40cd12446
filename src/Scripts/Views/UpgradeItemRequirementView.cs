/*
 * Fills one upgrade-requirement row's labels and icons from its view model after binding is ready.
 * The values are copied once rather than bound, so later view-model changes do not refresh the
 * row.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;


public class UpgradeItemRequirementView : BaseElementView
{
    public UILabel UpgradeLabel;
    public UILabel PreviousLabel;
    public UILabel NextLabel;

     public UISprite UpgradePreviousIcon;
    public UISprite UpgradeNextIcon;
    public UISprite[] PersonIcons;

    public new UpgradeItemRequirementViewModel ViewModel
    {
        get { return (UpgradeItemRequirementViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        // DelayBind defers the work until the binding context has its data, so ViewModel is set
        // when Init reads it.
        this.DelayBind(() =>
            {
                var bindingSet = this.CreateBindingSet<UpgradeItemRequirementView, UpgradeItemRequirementViewModel>();
                bindingSet.Apply();
                Init();
            }
        );
    }

    private void Init()
    {
        UpgradeLabel.text = ViewModel.UpgradeLabel;
        PreviousLabel.text = ViewModel.PreviousLabel;
        NextLabel.text = ViewModel.NextLabel;
        UpgradePreviousIcon.spriteName = ViewModel.UpgradeIcon;
        // Both icons get the same UpgradeIcon sprite; only the surrounding labels tell "previous"
        // from "next".
        UpgradeNextIcon.spriteName = ViewModel.UpgradeIcon;
        // Person icons are only ever hidden here, never re-shown, so a reused row keeps them
        // hidden.
        if(!ViewModel.ShowPersonIcons)
        {
            foreach(UISprite sp in PersonIcons)
            {
                NGUITools.SetActive(sp.gameObject, ViewModel.ShowPersonIcons);
            }
        }
        // This runs after the sprite names are set, so each icon is resized to its new sprite.
        UpgradePreviousIcon.MakePixelPerfect();
        UpgradeNextIcon.MakePixelPerfect();
    }


}
