/*
 * Base for panels that show the user's data. Init copies the current object from UserDataService,
 * and the setter raises a change notification only when the reference differs.
 */
using BrineTor.Services;
using BrineTor.Models;

public abstract class BaseUserDataPanelViewModel : BaseViewModel 
{
	UserDataObject _UserDataObject;
	public UserDataObject UserDataObject
	{
		get {
			return _UserDataObject;
		}
		set {
			if(_UserDataObject == value) return;

			_UserDataObject = value;
			RaisePropertyChanged(() => UserDataObject);
		}
	}

	protected BaseUserDataPanelViewModel ()
	{
	}

	public virtual void Init ()
	{
		UserDataObject = UserDataService.UserDataObject;
	}
}
