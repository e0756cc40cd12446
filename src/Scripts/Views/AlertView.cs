/*
 * Alert dialog controller registered through MvxUnityView with the Views/UI/AlertView path, and it
 * adds nothing to MvxAlertController.
 */
using UnityEngine;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Plugins.UserInteraction.Unity;

[MvxUnityView("Views/UI/AlertView")]
public class AlertView : MvxAlertController
{
}
