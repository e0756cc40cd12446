/*
 * Shows a structure's boost card: the icon, name and total rating, the boost types already raised,
 * and the item requirements with owned and required counts, up to the number of material elements.
 * OnUserStructureObjectChanged redraws everything; it runs once after binding and again when the
 * structure or the requirement list changes. The redraw checks whether every shown requirement is
 * met and sends the result through CanUpgradeCommand. When the max-rating check holds, it labels
 * the upgrade button "MASTERED" and disables it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using BrineTor.Models;

public class BoostElementView : BaseElementView
{
	public UILabel StructureNameLabel;
	public UILabel StructureInformationLabel;
	public UILabel StructureRatingLabel;
	public UILabel UpgradeLabel;
	public UISprite StructureIcon;
	public UIButton UpgradeButton;
    public UIGrid RequirementGrid;

    public InnerElementView[] ElementMaterialList;
    public InnerElementView[] UpgradedList;

    new public BoostElementViewModel ViewModel
    {
        get { return (BoostElementViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

	protected override void Awake()
	{
		base.Awake();

		this.DelayBind(() => 
        {
			this.CreateBindingSet<BoostElementView, BoostElementViewModel>().Bind(UpgradeButton).To(vm => vm.UpgradeCommand).Apply();

			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserStructureObject, OnUserStructureObjectChanged));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ItemRequirementObjectList, OnUserStructureObjectChanged));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CanUpgrade, OnCanUpgradeChanged));

			OnUserStructureObjectChanged();
		});
	}

	private void OnCanUpgradeChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
	}

	private void OnUserStructureObjectChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
		StructureIcon.spriteName = ViewModel.UserStructureObject.IconName;
		StructureNameLabel.text = ViewModel.UserStructureObject.StructureName;
		StructureRatingLabel.text = ViewModel.TotalBoostRating.ToString();

		bool isMax = false;
		List<ItemRequirementObject> irolist = new List<ItemRequirementObject>();

		if (ViewModel.TotalBoostRating <= 0)
		{
            foreach (var element in UpgradedList)
            {
                element.gameObject.SetActive(false);
            }

            StructureInformationLabel.text = string.Format("Upgrade your {0} and increase any of it's attributes!", ViewModel.UserStructureObject.StructureName);
		}
        else
        {
            // Each UpgradedList element is matched to boosts by its GameObject name, and it shows
            // only if a boost of that type has a positive BoostRating.
            foreach (var element in UpgradedList)
			{
                element.gameObject.SetActive(false);

                foreach (var j in ViewModel.UserStructureBoostObjectList)
				{
					// isMax is overwritten on every inner pass, so after the loops it holds the
					// test for the last boost checked. For example, Max 10 and Start 4 give true
					// when TotalRating is 6. It stays false when the rating is 0 or UpgradedList
					// is empty.
					isMax = j.TotalRating == j.MaxBoostRating - j.StartBoostRating;
                    if (j.BoostType.Equals(element.gameObject.name) && j.BoostRating > 0)
                    {
                        element.gameObject.SetActive(true);
                        element.InformationLabel.text = j.BoostTypeInfoText;

                        element.IsSelected = true;
                    }
				}
			}

            StructureInformationLabel.gameObject.SetActive(false);
        }

		irolist = ViewModel.ItemRequirementObjectList;

		bool canUpgrade = true;

        int i = 0;
        foreach (var element in ElementMaterialList)
        {
			// The continue skips i++, so i stays 0; once isMax is true, every material element
			// takes this branch and is hidden.
			if (i == 0 && isMax != false)
			{
				UpgradeLabel.text = "MASTERED";
				UpgradeButton.isEnabled = false;

				element.gameObject.SetActive(false);
				UpgradeButton.isEnabled = false;

				continue;
			}
			// Elements beyond the requirement list are hidden. With 2 requirements and 4 elements,
			// only elements 0 and 1 show. An empty list hides all of them and leaves the button
			// state unchanged.
			if ((i) > irolist.Count - 1)
			{
				element.gameObject.SetActive(false);
				continue;
			}

			UpgradeButton.isEnabled = true;

            element.gameObject.SetActive(true);

            ItemRequirementObject iro = irolist[i];

			element.ItemIcon.spriteName = iro.UserItemObject.IconPath;
			element.InformationLabel.text = string.Format("{0}/{1}", iro.UserItemObject.Quantity, iro.RequireQuantity);
			Converters.LabelColor.Convert(element.InformationLabel, null, null, null);

			// A single short item makes canUpgrade false; if no requirement is shown, it stays
			// true.
			if (iro.UserItemObject.Quantity < iro.RequireQuantity)
				canUpgrade = false;

            i++;
        }

        ViewModel.CanUpgradeCommand.Execute(canUpgrade);

        // The grid lays itself out again because material elements were just turned on or off.
        RequirementGrid.repositionNow = true;
	}
}
