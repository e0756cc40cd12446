/*
 * Prepares the tutorial animation panel. Init stores an optional callback, clears any pre-build
 * structure, fills the structure list for the chosen step, then sets the step and logs the open.
 * Closing the panel runs the stored callback once and drops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore;
using BrineTor.Messages;
using BrineTor.Models;

public class TutorialAnimationPanelViewModel : BaseViewModel
{
	public enum TutorialStep
	{
		BuildPanel,
	}

	private Action CallBack;
	public List<StructureStatusObject> StructureStatusObjectList;
	
	private TutorialStep _TutorialStep;
	public TutorialStep CurrentTutorialStep
	{
		get { return _TutorialStep; }
		set
		{
			_TutorialStep = value;
			RaisePropertyChanged(() => CurrentTutorialStep);
		}
	}

	public void Init(TutorialStep tutorialStep = TutorialStep.BuildPanel, Action callBack = null)
	{
		CallBack = callBack;
		Publish(new RemovePreBuildStructureMessage(this));

		switch(tutorialStep)
		{
			case TutorialStep.BuildPanel:
				// Joins the non-animal factories with the special wine factories, drops duplicates
				// through Union, and sorts by unlock level from lowest to highest.
				StructureStatusObjectList = UserDataService.GetBuildStructureStatusObjectList("factory", isSpecial: false)
															.Where(x => !x.IsAnimalType)
															.Union(UserDataService.GetBuildStructureStatusObjectList("special_wine_factory", isSpecial: false))
															.OrderBy(x => x.UnlockLevel)
															.ToList();
				break;
		}
		CurrentTutorialStep = tutorialStep;
		StatisticsService.LogTutorialComplete(0, "open_animation_panel");
	}

	protected override bool DoClose()
	{
		base.DoClose();
		if (CallBack != null)
		{
			CallBack();
			// Cleared so that a second close does not fire the callback again.
			CallBack = null;
		}
		return true;
	}

	public void LogTutorialStatistics()
	{
		StatisticsService.LogTutorialComplete(0, "show_continue_button");
	}
}
