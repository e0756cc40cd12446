/*
 * Structure view model for facilities that tracks the characters attached to the structure's
 * current facility event and whether that event has finished. Init runs the base setup and then
 * refreshes the event state, and OnFacilityEventUpdated runs the same refresh whenever it is
 * raised. Tapping the structure while it is idle or in an event either collects a pending event
 * reward or opens the facility panel for this structure.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Messages;
using BrineTor.Models;
using UnityEngine;
using Vectrosity;

public class FacilityViewModel : UserStructureViewModel
{
    public FacilityViewModel() : base()
    {
    }

    private List<FacilityEventCharacterObject> _EventCharacterObjectList;
    public List<FacilityEventCharacterObject> EventCharacterObjectList
    {
        get { return _EventCharacterObjectList; }
        set { _EventCharacterObjectList = value; RaisePropertyChanged(() => EventCharacterObjectList); }
    }

    private bool _IsEventFinish;
    public bool IsEventFinish
    {
        get { return _IsEventFinish; }
        set { _IsEventFinish = value; RaisePropertyChanged(() => IsEventFinish); }
    }

    public override void Init(UserStructureObject userStructureObject)
    {
        base.Init(userStructureObject);

        UpdateFacilityEvent();
    }

    protected override void DoPerformActionWhenIdle()
    {
        if (UserStructureObject.FacilityEventObject != null && UserStructureObject.ActionType == "idle")
        {
            UserDataService.CollectFacilityEventReward(UserStructureObject);
        }
        else
        {
            HUDViewModel.SelectedItem = HUDViewModel.FacilityPanelViewModel;
            HUDViewModel.FacilityPanelViewModel.Init(UserStructureObject);
        }
    }

    protected override void DoPerformActionWhenEvent()
    {
        DoPerformActionWhenIdle();
    }

    public void OnFacilityEventUpdated(object sender, FacilityEventUpdatedEventArgs e)
    {
        UpdateFacilityEvent();
    }

    public void UpdateFacilityEvent()
    {
        // Id 0 is passed when no event object is attached or the action is not "event", so an idle
        // structure holding a finished event gets the list for id 0 instead of that event's
        // characters.
        EventCharacterObjectList = UserDataService.GetFacilityEventCharacterObjectList(UserStructureObject.FacilityEventObject == null || UserStructureObject.ActionType != "event" ? 0 : UserStructureObject.FacilityEventObject.FacilityEventId);
        IsEventFinish = UserStructureObject.IsEventFinish;
    }
}
