/*
 * Shows one reward-chance entry, driven by its view model's AdventureRewardChanceObject. After
 * binding is delayed until a view model exists, a weak subscription re-runs the refresh on each
 * change of that object, and one direct call syncs the current value. With no object or a zero
 * ItemChance the entry is hidden at once; otherwise it fades in and tweens its sliders toward the
 * chances over one second.
 */
using System.ComponentModel;

using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;

using DG.Tweening;

public class AdventureChanceElementView : BaseItemElementView
{
    public UISlider RedSlider;
    public UISlider GreenSlider;
    public UISlider OrangeSlider;

    public UIWidget Container;

    /// <summary>
    /// Hides the base property with a typed view; the cast throws InvalidCastException if the base
    /// holds another view model type.
    /// </summary>
    public new AdventureChanceElementViewModel ViewModel
    {
        get { return (AdventureChanceElementViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    protected override void Awake()
    {                     
        base.Awake();

        this.DelayBind(() =>
        {

            var set = this.CreateBindingSet<AdventureChanceElementView, AdventureChanceElementViewModel>();
            
            set.Apply();

            // The subscription is added to disposables, so it is released with the view.
            this.AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.AdventureRewardChanceObject, OnAdventureRewardChanceObjectChanged));
            OnAdventureRewardChanceObjectChanged();
        });
    }

    void OnAdventureRewardChanceObjectChanged()
    {                                    
        // Null object or ItemChance of 0 both count as nothing to show; sliders and alpha are set
        // instantly, not tweened.
        if (this.ViewModel.AdventureRewardChanceObject == null || this.ViewModel.AdventureRewardChanceObject.ItemChance == 0)
        {
            RedSlider.value = GreenSlider.value = 0;
            Container.alpha = 0;
            this.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {     
            // The child is activated before tweening so the fade and slider moves are visible;
            // each tween starts from the current value.
            this.transform.GetChild(0).gameObject.SetActive(true);
            DOTween.To(() => Container.alpha, x => Container.alpha = x, 1, 1);
            DOTween.To(() => GreenSlider.value, x => GreenSlider.value = x, this.ViewModel.AdventureRewardChanceObject.BaseItemChance, 1);
            DOTween.To(() => RedSlider.value, x => RedSlider.value = x, this.ViewModel.AdventureRewardChanceObject.ItemChance, 1);
            
            ItemIcon.spriteName = ViewModel.AdventureRewardChanceObject.UserItemObject.IconName;
            ItemQuantityLabel.text = "x" + ViewModel.AdventureRewardChanceObject.ItemQuantity.ToString();
        }
    }
    
    /// <summary>
    /// Adapter matching the property-changed handler signature; the argument-free overload does the
    /// work.
    /// </summary>
    void OnAdventureRewardChanceObjectChanged(object s, PropertyChangedEventArgs e)
    {
        OnAdventureRewardChanceObjectChanged();
    }
}
