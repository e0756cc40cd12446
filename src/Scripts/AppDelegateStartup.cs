/*
 * Enables the assigned AppDelegate component once, on the second Update after Start, by counting a
 * frame counter down from two.
 */
using UnityEngine;

public class AppDelegateStartup : MonoBehaviour
{
	public MonoBehaviour AppDelegate;
	public UITexture StaticTexture;

	private bool Started;
	private int FrameCount;

	private void Start()
	{
		FrameCount = 2;
	}

	private void Update()
	{
		if (!Started)
		{
			FrameCount--;

			if (FrameCount <= 0)
			{
				Started = true;

				if (AppDelegate != null)
				{
					AppDelegate.enabled = true;
				}
			}
		}
	}
}
