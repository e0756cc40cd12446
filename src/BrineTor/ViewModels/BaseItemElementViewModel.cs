/*
 * Base view model for an item element: it holds the item, a required quantity and info-panel text,
 * and exposes commands that views bind to. The click, press and drag commands each forward to a
 * delegate field that the owner assigns and pass this view model, so the owner decides what
 * happens. The info command only sets IsShowInfoPanel from its bool argument.
 */
using EvdaFen.MvvmCross.ViewModels;
using Cirrious.MvvmCross.ViewModels;
using System.Windows.Input;
using BrineTor.Services;
using EvdaFen;
using BrineTor.Models;

namespace BrineTor.ViewModels
{
	public abstract class BaseItemElementViewModel : BaseViewModel
	{
		public OnPressDelegate OnPressItem;
		
		public OnItemClickDelegate OnClickItem;

		public OnDragStartDelegate OnDragItemStart;

		UserItemObject _UserItemObject;
		public UserItemObject UserItemObject
		{
			get { return _UserItemObject; }
			set {
				_UserItemObject = value;
				RaisePropertyChanged(() => UserItemObject);
			}
		}

		/// <summary>
		/// Auto property, so setting it raises no change notification and bound views will not
		/// refresh.
		/// </summary>
		public int RequireQuantity
		{
			get;
			set;
		}

		bool _IsShowInfoPanel;
		public bool IsShowInfoPanel
		{
			get{ return _IsShowInfoPanel; }
			set{
				_IsShowInfoPanel = value;
				RaisePropertyChanged(() => IsShowInfoPanel);
			}
		}

		/// <summary>
		/// Plain field with no notification; BaseItemElementView checks it before running
		/// InfoCommand on a press.
		/// </summary>
		public bool CanShowInfo = true;

		string _InfoText = string.Empty;
		public string InfoText
		{
			get { return _InfoText; }
			set {
				_InfoText = value;
				RaisePropertyChanged(() => InfoText);
			}
		}

		ICommand _DragStartCommand;
		public ICommand DragStartCommand
		{
			get {
				// Each command is created on first access and cached, so every binding gets the
				// same instance.
				return _DragStartCommand ?? (_DragStartCommand = new MvxCommand(DoDragStart));
			}
		}

		void DoDragStart()
		{
			if(OnDragItemStart != null) OnDragItemStart(this);
		}

		ICommand _PressCommand;
		public ICommand PressCommand
		{
			get {
				// The bool passed by the view is forwarded as the pressed state.
				return _PressCommand ?? (_PressCommand = new MvxCommand<bool>( state => {
					if(OnPressItem != null) OnPressItem(this, state);
				}));
			}
		}

		ICommand _clickCommand;
		public ICommand ClickCommand 
		{
			get {
				return this._clickCommand ?? (this._clickCommand = new MvxCommand(DoClick));
			}
		}

		ICommand _InfoCommand;
		public ICommand InfoCommand
		{
			get {
				return this._InfoCommand ?? (this._InfoCommand = new MvxCommand<bool>(boo => { 
					IsShowInfoPanel = boo; 
				}));
			}
		}

		protected BaseItemElementViewModel ()
		{
		}

		/// <summary>
		/// Virtual so subclasses can replace the click; an override that calls base still invokes
		/// OnClickItem.
		/// </summary>
		protected virtual void DoClick()
		{
			if(OnClickItem != null) OnClickItem(this);
		}
	}
}
