// The host: does the engine's part for a headless run. Usage: host [seconds] [dataFolder]
using System;
using System.Globalization;
using System.IO;
using EvdaFen;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Fixed step of one thirtieth of a second. The step count is the run length divided by it, so
	/// the default 10 seconds gives 300 steps.
	/// </summary>
	const float FrameTime = 1f / 30f;

	public static int Main(string[] args)
	{
		var seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
		// Without a folder argument, each run gets a new folder under the temp path, named with a
		// GUID in "N" form (hex digits, no dashes).
		var folder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "brinetor-" + Guid.NewGuid().ToString("N"));
		Console.WriteLine("Data folder: " + Path.GetFullPath(folder));

		Engine.Reset(folder);
		// Any later scene load rebuilds the same start scene, whatever level is asked for.
		Engine.SceneLoader = level => LoadScene();
		LoadScene();
		// The loop also stops early once the game asks to quit.
		for (var frames = (int)Math.Round(seconds / FrameTime); frames > 0 && !Engine.QuitRequested; frames--)
		{
			Engine.Step(FrameTime);
		}
		Engine.Quit();
		return 0;
	}

	// The start scene's objects: the UI camera; AppDelegate, disabled, with its inspector settings; AppDelegateStartup, which enables it.
	public static void LoadScene()
	{
		new GameObject("UICamera") { tag = "UICamera" }.AddComponent<Camera>();
		var appDelegateObject = new GameObject("AppDelegate") { tag = "AppDelegate" };
		// The object stays inactive while the component is added and configured, so Unity does not
		// run the component's Awake with empty settings.
		appDelegateObject.SetActive(false);
		var appDelegate = appDelegateObject.AddComponent<AppDelegate>();
		appDelegate.enabled = false;
		appDelegate.ApplicationSkin = ApplicationSkin.Default;
		appDelegate.ApplicationDetailsSettings = new[]
		{
			new EvdaFenApplicationDetails
			{
				ApplicationVersion = "1.0.0",
				BuildVersion = "1",
				AndroidIapKey = "",
				IosPluginInfo = NoPluginKeys(),
				AndroidPluginInfo = NoPluginKeys(),
				AmazonPluginInfo = NoPluginKeys(),
			},
		};
		appDelegateObject.SetActive(true);

		new GameObject("AppDelegateStartup").AddComponent<AppDelegateStartup>().AppDelegate = appDelegate;
	}

	static PluginInfo NoPluginKeys()
	{
		return new PluginInfo { FlurryInfo = new FlurryInfo { AppKey = "" }, PolljoyInfo = new PolljoyInfo { AppId = "" } };
	}
}
