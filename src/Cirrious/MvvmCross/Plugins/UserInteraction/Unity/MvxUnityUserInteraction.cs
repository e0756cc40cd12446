using System;
using Cirrious.CrossCore;

namespace Cirrious.MvvmCross.Plugins.UserInteraction.Unity
{
	/// <summary>
	/// Alerts with nobody at the device to answer them: each is logged and stays open, nothing is chosen and its callback is not called.
	/// </summary>
	public class MvxUnityUserInteraction : IMvxUserInteraction
	{
		private int _OpenAlertCount;

		public bool IsAlertExist
		{
			// The count only goes up, because alerts are never answered here. Once one alert is
			// shown, this stays true.
			get { return _OpenAlertCount > 0; }
		}

		public void ShowAlert<TAlertController>(Alert alert, Action<Alert> answered)
		{
			_OpenAlertCount++;
			Mvx.TaggedWarning(GetType().Name, "{0} open, unanswered: {1} {2}", typeof(TAlertController).Name, alert.Title, alert.Content);
		}
	}
}
