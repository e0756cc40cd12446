/*
 * Runs the bundle update flow as coroutines on the main thread, over state they share. Configure
 * and SetLaunchingHandler must run first. SetupAsync then loads the name-to-version map from the
 * preferences, and TryCheckForUpdate refuses to run until that setup has completed. A check asks
 * the update service on a worker thread and splits the answer into missing and outdated bundles.
 * It then either enters the game or goes on to Download, which fetches every bundle at once into a
 * temporary file and moves each over the stored one. Callers read the four progress objects
 * through the getters, and Callback stops reaching the launching handler once Stop has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvdaFen.IO;
using EvdaFen.Threading;
using UpdateServer;

namespace EvdaFen.WebService
{
	/// <summary>
	/// Keeps the content bundles up to date with the update service. SetupAsync reads which bundles are stored;
	/// TryCheckForUpdate asks the update service for the bundles of this version; the missing and outdated ones are
	/// downloaded in parallel (the initial download); then the game may enter. Each step runs over frames on the main
	/// thread, talks to the update service from worker threads and calls the launching handler back on the main thread.
	/// </summary>
	public class ParallelBundleUpdateService : BundleUpdateService<ParallelBundleUpdateService>, IParallelBundleUpdateService
	{
		/// <summary>
		/// Preference key of the stored bundles' name=version list; it is read at setup and written
		/// after a clean and after each download run.
		/// </summary>
		private const string BundleVersionsKey = "bus_bundle_versions";
		/// <summary>
		/// Preference key that EnterGame writes with the application and build versions the game
		/// was entered with.
		/// </summary>
		private const string LastAppVersionKey = "bus_last_app_version";
		/// <summary>
		/// Seconds that RetryAfterDelay waits before checking again.
		/// </summary>
		private const float RetryDelay = 5f;

		private readonly UpdateProgress _SetupProgress = new UpdateProgress();
		private readonly UpdateProgress _CheckForUpdateProgress = new UpdateProgress();
		private readonly BundleDownloadProgress _InitialDownloadProgress = new BundleDownloadProgress();
		/// <summary>
		/// Tracks only the outdated bundles of the initial download, a subset of what
		/// _InitialDownloadProgress counts.
		/// </summary>
		private readonly BundleDownloadProgress _UpdatedBundleProgress = new BundleDownloadProgress();
		/// <summary>
		/// Name to version of each bundle stored on disk, kept in step with the preferences:
		/// ReadStoredVersions fills it, Store and the clean change it, and SaveStoredVersions
		/// writes it back.
		/// </summary>
		private readonly Dictionary<string, string> _StoredVersions = new Dictionary<string, string>();

		private string _ServiceName;
		private CheckForUpdateSettings _Settings;
		private string _BundleDirectory;
		private bool _CleanBundles;
		private IParallelBundleUpdateServiceLaunchingHandler _LaunchingHandler;
		/// <summary>
		/// Set while a delayed retry is queued, so repeated RetryCheckForUpdate calls queue only
		/// one.
		/// </summary>
		private bool _RetryPending;
		/// <summary>
		/// Set by Stop and not cleared anywhere here; running coroutines test it after each wait,
		/// and Callback drops calls once it is set.
		/// </summary>
		private bool _Stopped;

		public ParallelBundleUpdateService()
		{
			StatisticsCollector = new BundleStatisticsCollector();
		}

		public BundleStatisticsCollector StatisticsCollector { get; private set; }

		/// <summary>
		/// Must run before SetupAsync, because setup and every check read the service name,
		/// settings, bundle directory and clean flag stored here.
		/// </summary>
		internal void Configure(string serviceName, CheckForUpdateSettings settings, string bundleDirectory, bool cleanBundles)
		{
			_ServiceName = serviceName;
			_Settings = settings;
			_BundleDirectory = bundleDirectory;
			_CleanBundles = cleanBundles;
		}

		public void SetLaunchingHandler(IParallelBundleUpdateServiceLaunchingHandler handler)
		{
			_LaunchingHandler = handler;
		}

		/// <summary>
		/// Clears the handler so no callback can reach it, and ends coroutines at their next test
		/// of _Stopped; worker threads already started still run to their end.
		/// </summary>
		protected override void Stop()
		{
			_Stopped = true;
			_LaunchingHandler = null;
		}

		#region Progress

		public UpdateProgress GetSetupProgress()
		{
			return _SetupProgress;
		}

		public UpdateProgress GetCheckForUpdateProgress()
		{
			return _CheckForUpdateProgress;
		}

		public BundleDownloadProgress GetInitialDownloadProgress()
		{
			return _InitialDownloadProgress;
		}

		public BundleDownloadProgress GetUpdatedBundleProgress()
		{
			return _UpdatedBundleProgress;
		}

		#endregion

		#region Setup

		public void SetupAsync()
		{
			// A setup already in progress is refused, but a completed or failed one may be started
			// again, which rereads the stored versions.
			if (_SetupProgress.State == ProgressState.InProgress)
			{
				EvdaFenDebugTrace.TaggedWarning(GetType().Name, "SetupAsync: setup already running");
				return;
			}
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "SetupAsync {0}", _ServiceName);
			_SetupProgress.Start();
			UIThreadDispatcher.Instance.EnqueueOnMainThread(Setup());
		}

		private IEnumerator Setup()
		{
			Callback(x => x.OnSetupStart());
			// OnSetupStart is delivered one frame before the stored versions are read and any
			// bundle files are deleted.
			yield return null;

			try
			{
				ReadStoredVersions();
				// Deletes only the files named in the stored versions, then empties and saves the
				// list, so the next check finds those bundles missing and downloads them again; an
				// IO error here fails the setup.
				if (_CleanBundles)
				{
					foreach (var name in _StoredVersions.Keys)
					{
						File.Delete(GetBundlePath(name));
					}
					_StoredVersions.Clear();
					SaveStoredVersions();
				}
			}
			catch (Exception e)
			{
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Setup failed: {0}", e);
				_SetupProgress.Fail();
			}

			// State is Failed only if the catch above ran, since SetupAsync left it InProgress.
			if (_SetupProgress.State == ProgressState.Failed)
			{
				Callback(x => x.OnSetupFailure());
			}
			else
			{
				EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Setup complete: {0} bundle(s) stored", _StoredVersions.Count);
				_SetupProgress.Complete();
				Callback(x => x.OnSetupComplete());
			}
		}

		#endregion

		#region Check for update

		public void TryCheckForUpdate()
		{
			// A check needs a completed setup, because setup is where the stored versions it
			// compares against are read.
			if (_SetupProgress.State != ProgressState.Complete)
			{
				EvdaFenDebugTrace.TaggedWarning(GetType().Name, "TryCheckForUpdate: setup not complete");
				return;
			}
			// CheckForUpdate completes its own progress before Download starts, so the second test
			// is what keeps a new check out while the initial download runs.
			if (_CheckForUpdateProgress.State == ProgressState.InProgress || _InitialDownloadProgress.State == ProgressState.InProgress)
			{
				EvdaFenDebugTrace.TaggedWarning(GetType().Name, "TryCheckForUpdate: already running");
				return;
			}
			_CheckForUpdateProgress.Start();
			UIThreadDispatcher.Instance.EnqueueOnMainThread(CheckForUpdate());
		}

		/// <summary>
		/// Checks for update again after a while; one retry waits at a time.
		/// </summary>
		public void RetryCheckForUpdate()
		{
			if (!_RetryPending)
			{
				_RetryPending = true;
				UIThreadDispatcher.Instance.EnqueueOnMainThread(RetryAfterDelay());
			}
		}

		private IEnumerator RetryAfterDelay()
		{
			yield return new ContinueAfterSeconds(RetryDelay);
			_RetryPending = false;
			// Nothing is retried after Stop. Otherwise TryCheckForUpdate still applies its guards,
			// so a retry that lands while a check or download is running is dropped with a
			// warning.
			if (!_Stopped)
			{
				TryCheckForUpdate();
			}
		}

		private IEnumerator CheckForUpdate()
		{
			Callback(x => x.OnCheckForUpdateStart());

			var appVersion = GetRequestedAppVersion();
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "CheckForUpdate {0} version {1}", _ServiceName, appVersion);
			IList<UpdateBundle> bundles = null;
			// The request runs on a worker thread that writes bundles, and the main thread reads
			// it only after Wait has joined that thread. Texture quality hd is sent as "hd" and
			// any other value as "standard"; the image quality name is sent without its leading
			// underscores.
			var job = ParallelBundleUpdateServiceThreadManager.Instantiate().Run(() => {
				bundles = UpdateService.Connect(_ServiceName).CheckForUpdate(appVersion, _Settings.Platform.ToString(),
					_Settings.TextureQuality == BundleUpdateService.TextureQuality.hd ? "hd" : "standard",
					_Settings.ImageQuality.ToString().TrimStart('_'), _Settings.VersionHash);
			});
			// One frame passes, then Wait blocks the main thread until the request has returned or
			// thrown.
			yield return null;
			job.Wait();
			// After Stop the check ends here: its progress stays InProgress and no callback is
			// made.
			if (_Stopped)
			{
				yield break;
			}

			// On error, bundles was never assigned and is still null, so this branch must leave
			// before the lists below are built.
			if (job.Error != null)
			{
				EvdaFenDebugTrace.TaggedWarning(GetType().Name, "CheckForUpdate failed: {0}", job.Error.Message);
				StatisticsCollector.Log("bundle_check_for_update", new Dictionary<string, object> { { "app_version", appVersion }, { "result", "failed" } });
				_CheckForUpdateProgress.Fail();
				Callback(x => x.OnCheckForUpdateFailure());
				yield break;
			}

			// Missing means there is no file on disk; outdated means the file exists but the
			// recorded version differs. Example: with {a=3} stored, files a and b present, and a
			// v4, b v1, c v1 returned, c is missing, a is outdated (3 vs 4), and b is outdated
			// because it has no recorded version.
			var missing = bundles.Where(x => !File.Exists(GetBundlePath(x.Name))).ToList();
			var outdated = bundles.Where(x => !missing.Contains(x) && GetStoredVersion(x.Name) != x.Version).ToList();
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "CheckForUpdate complete: {0} bundle(s), {1} missing, {2} outdated", bundles.Count, missing.Count, outdated.Count);
			StatisticsCollector.Log("bundle_check_for_update", new Dictionary<string, object> { { "app_version", appVersion }, { "result", "complete" }, { "downloads", missing.Count + outdated.Count } });
			_CheckForUpdateProgress.Complete();
			Callback(x => x.OnCheckForUpdateComplete());

			// With nothing to fetch, the game is entered straight away and none of the initial
			// download callbacks are made.
			if (missing.Count + outdated.Count > 0)
			{
				yield return Download(missing, outdated);
			}
			else
			{
				EnterGame();
			}
		}

		private string GetRequestedAppVersion()
		{
			// GetApplicationVersion gives the version as parts; for example, parts 3 and 7 give
			// "3.7", or just "3" with IgnoreMinorVersion.
			var version = ApplicationDetails.GetApplicationVersion(ApplicationDetails.CurrentDetails.ApplicationVersion);
			return _Settings.IgnoreMinorVersion ? version[0].ToString() : version[0] + "." + version[1];
		}

		#endregion

		#region Download

		private IEnumerator Download(List<UpdateBundle> missing, List<UpdateBundle> outdated)
		{
			Callback(x => x.OnInitialDownloadStart());
			// Example: 2 missing and 3 outdated bundles give totals of 5 and 3; each
			// BundleFinished below advances them.
			_InitialDownloadProgress.Start(missing.Count + outdated.Count);
			_UpdatedBundleProgress.Start(outdated.Count);

			// Every download starts now on its own thread, before any is waited for. Each writes
			// to the .download path, so the stored file stays untouched until Store replaces it.
			var jobs = new Dictionary<UpdateBundle, ParallelBundleUpdateServiceThreadManager.Job>();
			foreach (var bundle in missing.Concat(outdated))
			{
				// A copy per iteration keeps each thread's lambda bound to its own bundle; before
				// C# 5, a foreach variable was shared across closures.
				var current = bundle;
				var path = GetDownloadPath(current.Name);
				EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Download {0} version {1}", current.Name, current.Version);
				jobs.Add(current, ParallelBundleUpdateServiceThreadManager.Instantiate().Run(() => {
					UpdateService.Connect(_ServiceName).Download(current, path);
				}));
			}

			var failed = new List<UpdateBundle>();
			foreach (var pair in jobs)
			{
				// One job is waited for per frame, each after a yield; after Stop the loop leaves
				// before waiting any further.
				yield return null;
				if (_Stopped)
				{
					yield break;
				}
				pair.Value.Wait();
				// The ?? operator runs Store only when the download itself succeeded. An error
				// from either step is handled the same way: the .download file is deleted and the
				// bundle is counted as failed.
				var error = pair.Value.Error ?? Store(pair.Key);
				if (error != null)
				{
					EvdaFenDebugTrace.TaggedWarning(GetType().Name, "Download {0} failed: {1}", pair.Key.Name, error.Message);
					File.Delete(GetDownloadPath(pair.Key.Name));
					failed.Add(pair.Key);
				}
				StatisticsCollector.Log("bundle_download", new Dictionary<string, object> { { "bundle", pair.Key.Name }, { "version", pair.Key.Version }, { "result", error == null ? "complete" : "failed" } });
				_InitialDownloadProgress.BundleFinished();
				// Outdated bundles also advance the updated-bundle progress; missing ones advance
				// only the initial download.
				if (outdated.Contains(pair.Key))
				{
					_UpdatedBundleProgress.BundleFinished();
				}
			}
			// The versions recorded by each successful Store are written to the preferences once,
			// after all jobs.
			SaveStoredVersions();

			if (failed.Count == 0)
			{
				_InitialDownloadProgress.Complete();
				_UpdatedBundleProgress.Complete();
				Callback(x => x.OnInitialDownloadComplete());
				EnterGame();
			}
			else
			{
				_InitialDownloadProgress.Fail();
				_UpdatedBundleProgress.Fail();
				Callback(x => x.OnInitialDownloadFailure());
				// Example: with a missing and b outdated, a failure of b alone still enters the
				// game on the old b, while a failure of a gives the not-enough-content callback
				// and no EnterGame.
				if (failed.Any(missing.Contains))
				{
					Callback(x => x.OnNotEnoughContentToProceedAndNoInternetConnection());
				}
				else
				{
					// only updates failed: the stored bundles still do
					EnterGame();
				}
			}
		}

		/// <summary>
		/// Puts a downloaded bundle in place of the stored one; the exception if that fails.
		/// </summary>
		private Exception Store(UpdateBundle bundle)
		{
			try
			{
				var path = GetBundlePath(bundle.Name);
				// The old file is deleted first because File.Move throws when the destination
				// exists. The version is recorded only after the move has worked, so a failed
				// Store leaves _StoredVersions as it was.
				File.Delete(path);
				File.Move(GetDownloadPath(bundle.Name), path);
				_StoredVersions[bundle.Name] = bundle.Version;
				EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Stored {0} version {1}", path, bundle.Version);
				return null;
			}
			catch (Exception e)
			{
				return e;
			}
		}

		#endregion

		private void EnterGame()
		{
			var details = ApplicationDetails.CurrentDetails;
			// Stores the version the game was entered with as ApplicationVersion#BuildVersion, for
			// example "1.4#210", and saves it straight away.
			Preferences.Instance.SetString(LastAppVersionKey, details.ApplicationVersion + "#" + details.BuildVersion);
			Preferences.Instance.Save();
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "EnterGame");
			Callback(x => x.OnEnterGame());
		}

		private void Callback(Action<IParallelBundleUpdateServiceLaunchingHandler> callback)
		{
			// The handler is read once into a local. The call is dropped, not queued, when no
			// handler is set or the service has stopped.
			var handler = _LaunchingHandler;
			if (handler != null && !_Stopped)
			{
				callback(handler);
			}
		}

		#region Stored bundles

		private string GetBundlePath(string name)
		{
			// A null directory puts bundles at StoragePath's secure document path for the name;
			// otherwise the name is joined to the given directory.
			return _BundleDirectory == null ? StoragePath.Instance.GetSecureDocumentPath(name) : Path.Combine(_BundleDirectory, name);
		}

		private string GetDownloadPath(string name)
		{
			// A download lands beside its bundle with a .download suffix; for example, "level1"
			// downloads to "level1.download".
			return GetBundlePath(name) + ".download";
		}

		private string GetStoredVersion(string name)
		{
			string version;
			// An unknown name gives null, which differs from any version the service sends, so a
			// bundle file with no recorded version counts as outdated.
			return _StoredVersions.TryGetValue(name, out version) ? version : null;
		}

		/// <summary>
		/// The stored bundles' versions, kept in the preferences as "name=version;...".
		/// </summary>
		private void ReadStoredVersions()
		{
			_StoredVersions.Clear();
			var versions = Preferences.Instance.GetString(BundleVersionsKey);
			if (!string.IsNullOrEmpty(versions))
			{
				// Only entries with exactly one '=' are kept: "a=3;b=1;c;d=1=2" gives {a=3, b=1},
				// and a repeated name keeps its last version.
				foreach (var entry in versions.Split(';'))
				{
					var parts = entry.Split('=');
					if (parts.Length == 2)
					{
						_StoredVersions[parts[0]] = parts[1];
					}
				}
			}
		}

		private void SaveStoredVersions()
		{
			// Writes the map back as name=version pairs joined by ';'; an empty map writes an
			// empty string, which ReadStoredVersions reads as no entries.
			Preferences.Instance.SetString(BundleVersionsKey, string.Join(";", _StoredVersions.Select(x => x.Key + "=" + x.Value).ToArray()));
			Preferences.Instance.Save();
		}

		#endregion
	}
}
