/*
 * Extends StructureInfoView with nothing new: after the base Awake it creates and applies an empty
 * binding set typed to FacilityViewModel.
 */
using UnityEngine;
using BrineTor.Models;
using System.Linq.Expressions;
using Cirrious.MvvmCross.Binding.Unity;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.Converters;

    public class FacilityInfoView : StructureInfoView
	{
		protected override void Awake()
		{
			base.Awake();

			this.DelayBind(() => {
				var set = this.CreateBindingSet<FacilityInfoView, FacilityViewModel>();

				set.Apply();
			});
		}
	}
