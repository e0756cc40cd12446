using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using DG.Tweening;
using BrineTor.Models;
using BrineTor.Services;
using Cirrious.MvvmCross.Binding.Bindings;

/// <summary>
/// The base for structure info panels. Its binding set wires Rush and an optional Repair button to
/// view model commands. The rush gem cost passes through a "{0}" format and the remaining action
/// time through a timer converter. OnSelfHighlighted switches between repair and rush: "broken"
/// shows a pulsing Repair button and hides Rush and the timer; any other action does the reverse.
/// TargetView must be assigned before highlighting.
/// </summary>
public abstract class StructureInfoView : BaseView {
	public UIButton RushButton;

	public UILabel RushLabel;

	public UILabel RemainTimeLabel;

	public UIButton RepairButton;

    private UIFollow _Follow;

    public UIFollow Follow
    {
        get
        {
            if (_Follow == null)
            {
                _Follow = GetComponentInChildren<UIFollow>();
            }

            return _Follow;
        }
    }

	public UserStructureListView ListView { get; set; }

	public StructureView TargetView { get; set; }

	public virtual void OnSelfHighlighted()
	{
		if(TargetView.ViewModel.UserStructureObject.ActionType == "broken")
		{
			if (RepairButton != null) 
			{
				RepairButton.gameObject.SetActive(true);
				// Pulses by scaling to 0.9 over 0.8 s and back, repeating forever (loops -1,
				// Yoyo).
				RepairButton.transform.DOScale(0.9f, 0.8f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
			}

			RushButton.gameObject.SetActive(false);
			RemainTimeLabel.gameObject.SetActive(false);
		}
		else
		{
			// RepairButton is optional on a panel, so it is null-checked in both branches and when
			// binding.
			if (RepairButton != null) 
			{
				RepairButton.gameObject.SetActive(false);
			}

			RushButton.gameObject.SetActive(true);
			// Uses the same pulse as Repair: scale 0.9 over 0.8 s, yoyo repeated forever.
			RushButton.transform.DOScale(0.9f, 0.8f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
			RemainTimeLabel.gameObject.SetActive(true);
		}

	}

	protected override void Awake()
	{
		base.Awake();

		this.DelayBind(() =>
			{
				var set = this.CreateBindingSet<StructureInfoView, UserStructureViewModel>();
				if(RepairButton != null)
                	set.Bind(RepairButton).To(vm => vm.RepairCommand);
                
                set.Bind(RushButton).To(vm => vm.RushCommand);
                set.Bind(RushLabel).To(vm => vm.UserStructureObject.RushGem)
                	.WithConversion(Converters.StringFormat, "{0}");
                set.Bind(RemainTimeLabel).To(vm => vm.UserStructureObject.RemainActionTime)
						.WithConversion(Converters.TimerText);
				set.Apply();
			});
	}

	
}
