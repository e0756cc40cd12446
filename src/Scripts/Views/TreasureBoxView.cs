/*
 * Treasure-box variant of the structure view: any action-type change redraws the structure and
 * hides its blob while the action type is "prebuild".
 */
using UnityEngine;
using BrineTor.Models;
using System.ComponentModel;

public class TreasureBoxView : StructureView {
	
	/// <summary>
	/// The cast throws if the base view model is of another type.
	/// </summary>
	public new TreasureBoxViewModel ViewModel {
		get {
			return (TreasureBoxViewModel)base.ViewModel;
		}
		set {
			base.ViewModel = value;
		}
	}
	
	protected override void Awake ()
	{
		base.Awake ();
	}
	
	#region Message handling, mostly animations
	
	protected override void OnActionTypeChanged(object sender, PropertyChangedEventArgs e) {
		UpdateStructureAppearance();
	}
	
	protected override void UpdateStructureAppearance() {
		base.UpdateStructureAppearance();
		
		StructureBlob.gameObject.SetActive(ViewModel.UserStructureObject.ActionType != "prebuild");
	}
	#endregion
}
