using System;
using UnityEngine;

/// <summary>
/// Picks the UI atlas resolution for the screen: HD where its shorter side has 1080 pixels or more.
/// </summary>
public static class QualityManager
{
	public static UIAtlasScale uiAtlasScale
	{
		get { return Math.Min(Screen.width, Screen.height) >= 1080 ? UIAtlasScale.Hd : UIAtlasScale.Sd; }
	}
}
