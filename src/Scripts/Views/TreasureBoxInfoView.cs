/*
 * Treasure box info panel. Once bound, its remove button runs the view model's RemoveCommand. When
 * the box is highlighted, the panel shows that button and hides the inherited remaining-time label
 * and rush button.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

public class TreasureBoxInfoView : StructureInfoView
{
    public UIButton RemoveButton;

    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();

        this.DelayBind(delegate
        {
            var set = this.CreateBindingSet<TreasureBoxInfoView, TreasureBoxViewModel>();

            set.Bind(RemoveButton).To(vm => vm.RemoveCommand);

            set.Apply();
        });
    }

    public override void OnSelfHighlighted()
    {
        RemoveButton.gameObject.SetActive(true);

        RemainTimeLabel.gameObject.SetActive(false);
        RushButton.gameObject.SetActive(false);
    }

    #endregion
    
}
