/*
 * Shows how many order board records are ready to complete, and opens the order board panel on an
 * idle tap. The count follows item quantity changes through a weak subscription made in Init.
 */
using System;
using Cirrious.CrossCore.Core;
using BrineTor.Models;
using BrineTor.Services;
using System.Linq;

/// <summary>
/// 用途：訂單版視圖模型
/// </summary>
public class OrderBoardViewModel : UserStructureViewModel
{
	public OrderBoardViewModel() {}

	private int _OrderBoardReadyToComplete; 
	public int OrderBoardReadyToComplete
	{
		get { return _OrderBoardReadyToComplete; }
		set
		{
			_OrderBoardReadyToComplete = value;
			RaisePropertyChanged(() => OrderBoardReadyToComplete);
		}
	}
	
    public override void Init(UserStructureObject userStructureObject)
    {
        base.Init(userStructureObject);

        // The subscription is registered with AddDisposable. The handler is then called once by
        // hand so the count is set before any quantity change happens.
        AddDisposable(UserDataService.UserItemQuantityChanged.WeakSubscribe(OnItemQuantityChanged));
        OnItemQuantityChanged();
    }

    protected override void DoPerformActionWhenIdle()
    {
        this.HUDViewModel.SelectedItem = this.HUDViewModel.OrderBoardPanelViewModel;
        StatisticsService.LogOpenOrderBoardPanel(false);

        // The tutorial moves to its next step only if "OpenSellResource1" has started.
        if(UserDataService.IsTutorialStarted("OpenSellResource1")) {
            UserDataService.TutorialTransition("OpenSellResource1");
        }
    }

    /// <summary>
    /// Both parameters default to null so Init can call the handler directly; neither is used.
    /// </summary>
    private void OnItemQuantityChanged(object sender = null, UserItemQuantityChangedEventArgs e = null)
    {
        // For example, 4 records of which 2 have HasEnoughItem true gives 2.
        OrderBoardReadyToComplete = UserDataService.GetUserOrderBoardRecordObjectList().Where(x => x.HasEnoughItem == true).Count();
    }
}
