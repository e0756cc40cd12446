/*
 * Info panel that adds a remove button bound to the view model's RemoveCommand.
 */
using UnityEngine;
using BrineTor.Models;
using System.Linq.Expressions;
using Cirrious.MvvmCross.Binding.Unity;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.Converters;

    public class ObstacleInfoView : StructureInfoView
	{
		public UIButton RemoveButton;
		
		/// <summary>
		/// When highlighted it shows only the remove button and hides the base panel's
		/// remaining-time label and rush button.
		/// </summary>
		public override void OnSelfHighlighted()
		{
			RemoveButton.gameObject.SetActive(true);
			RemainTimeLabel.gameObject.SetActive(false);
			RushButton.gameObject.SetActive(false);
		}
		
		protected override void Awake()
		{
			base.Awake();
			
			this.DelayBind(() => {
				var set = this.CreateBindingSet<ObstacleInfoView, ObstacleViewModel>();
				
				set.Bind(RemoveButton).To(vm => vm.RemoveCommand);
				
				set.Apply();
			});
		}
	}
