using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrineTor.InteractEffect;
using BrineTor.Messages;
using BrineTor.Models;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.Sound;
using Cirrious.MvvmCross.Plugins.Sound.Unity;
using Cirrious.MvvmCross.Unity.Views.Presenters;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen.Simulation;
using PathologicalGames;
using SQLite;
using UIKit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrineTor.Tests
{
	/// <summary>
	/// Starts the game as the host does, in a folder of its own, and plays the views' part by calling the members the views call.
	/// Disposing it quits the game as the engine does (AppDelegate.OnApplicationQuit clears the singletons for the next start).
	/// </summary>
	public sealed class GameRunner : IDisposable
	{
		/// <summary>
		/// One frame at 30 frames a second, about 0.033 s, so StepUntil's default of 600 frames is
		/// 20 seconds of game time.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		// The view models the game has loaded, as the views get them from the view-model loader.
		private readonly List<IMvxViewModel> _Loaded = new List<IMvxViewModel>();

		// Every game of a test run keeps its data folder under one folder, which the next run clears.
		private static readonly string Root = Path.Combine(Path.GetTempPath(), "brinetor-tests");

		/// <summary>
		/// A static constructor runs once per test process, before the first runner, so only the
		/// previous run's folders are cleared and this run's stay until the next run.
		/// </summary>
		static GameRunner()
		{
			if (Directory.Exists(Root))
			{
				Directory.Delete(Root, true);
			}
		}

		public GameRunner(string folder = null)
		{
			// A fresh folder for each runner, so games never share data unless a folder is passed
			// in.
			Folder = folder ?? Path.Combine(Root, Guid.NewGuid().ToString("N"));
			Engine.Reset(Folder);
			// The level argument is ignored: loading any level runs the same scene start as the
			// constructor.
			Engine.SceneLoader = level => Program.LoadScene();
			Program.LoadScene();
			// Once the loader is registered it is wrapped, so every view model loaded after that
			// is recorded in _Loaded.
			Mvx.CallbackWhenRegistered<IMvxViewModelLoader>(loader => Mvx.RegisterSingleton<IMvxViewModelLoader>(new RecordingLoader(loader, _Loaded)));
		}

		public string Folder { get; private set; }

		public HUDViewModel Hud { get; private set; }

		public string SavePath
		{
			get { return Path.Combine(Folder, "Persistent", "user.db"); }
		}

		public IMvxViewModel Visible
		{
			get
			{
				IMvxUnityViewPresenter presenter;
				// Gives null before the presenter is registered.
				return Mvx.TryResolve(out presenter) ? presenter.CurrentViewModel : null;
			}
		}

		public T Loaded<T>() where T : class, IMvxViewModel
		{
			// The most recently loaded view model of that type, or null if none has been loaded
			// yet.
			return _Loaded.OfType<T>().LastOrDefault();
		}

		public bool StepUntil(Func<bool> condition, int maxFrames = 600)
		{
			// The condition is checked before each frame, so one that already holds costs no
			// frame. The result is false if it still fails after maxFrames.
			for (var frame = 0; frame < maxFrames && !condition(); frame++)
			{
				Engine.Step(FrameTime);
			}
			return condition();
		}

		public void Frames(int frames)
		{
			// The condition never holds, so this steps exactly the given number of frames.
			StepUntil(() => false, frames);
		}

		/// <summary>
		/// Does what StartView and the world list views do: once StartView has appeared and the world is loaded, the sound
		/// plug-in is registered; each list view reports its progress and runs OnListCompletedCommand (structure and character
		/// views hook the loaded events first); StartView runs StartCommand once the progress is full and the three lists are
		/// loaded. Returns the HUD.
		/// </summary>
		public HUDViewModel EnterGame()
		{
			Assert.True(StepUntil(() => Visible is StartViewModel), "the start view was not shown");
			var start = (StartViewModel)Visible;
			// The world must exist before sound is set up and before the list views appear.
			LoadWorld();
			Mvx.RegisterType<IMvxSound, MvxUnitySound>();
			start.InitSound();

			Assert.True(StepUntil(() => Loaded<UserTileGroupListViewModel>() != null), "the world lists were not shown");
			// Empty handlers stand in for the views' own handlers, which are hooked before the
			// lists complete.
			start.OnTileGroupLoaded += () => { };
			start.OnStructureLoaded += () => { };

			CompleteList(Loaded<UserTileGroupListViewModel>().OnListCompletedCommand, "UserTileGroupList", false);
			CompleteList(Loaded<UserStructureListViewModel>().OnListCompletedCommand, "UserStructureList", false);
			// Only the character list, the last to complete, reports its progress as OverAll.
			CompleteList(Loaded<UserCharacterListViewModel>().OnListCompletedCommand, "UserCharacterList", true);
			// StartCommand is run only once all four conditions hold.
			Assert.True(StepUntil(() => start.ProgressReport.Progress >= 1 && start.LoadedTileGroup && start.LoadedStructure && start.LoadedCharacter));
			start.StartCommand.Execute(null);

			Assert.True(StepUntil(() => Visible is HUDViewModel), "the HUD was not shown");
			Hud = (HUDViewModel)Visible;
			return Hud;
		}

		/// <summary>
		/// WorldLoader's part that the game relies on: the world's camera controller with its main camera, and the bound it
		/// may move in (World/CameraMotionBound) handed to it as its MoveArea; the character and AI pools (character views
		/// make their art from them) and the effects' pool (the view models play effects); the grid of occupied tiles, the
		/// path-finding graph and the move planes that structure views work with.
		/// </summary>
		private static void LoadWorld()
		{
			var world = new GameObject("CameraController");
			// Tagged MainCamera, the tag Unity's Camera.main looks up.
			var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			camera.transform.parent = world.transform;
			var controller = world.AddComponent<CameraController>();
			controller.Cameras.Add(camera);
			controller.MoveArea = new GameObject("CameraMotionBound").AddComponent<BoxCollider>();

			new GameObject("SpawnPool (Character)").AddComponent<SpawnPool>();
			new GameObject("SpawnPool (AI)").AddComponent<SpawnPool>();
			var effects = new GameObject("SpawnPool (InteractEffect)");
			effects.AddComponent<InteractEffectController>();
			var pool = effects.AddComponent<SpawnPool>();
			pool.prefabList.Add(new GameObject("EarnItemEffect").transform);
			pool.prefabList.Add(new GameObject("EarnExpansionItemEffect").transform);

			var gridObject = new GameObject("Grid");
			// The object stays inactive while components are added, so in Unity's way their Awake
			// runs at SetActive(true), after Grid and OccupiedMatrix are set.
			gridObject.SetActive(false);
			var grid = gridObject.AddComponent<BasicGridSystem>();
			grid.Grid = gridObject.AddComponent<GFRectGrid>();
			grid.OccupiedMatrix = new GameObject("Occupied").AddComponent<Rotorz.Tile.TileSystem>();
			grid.OccupiedMatrix.transform.parent = gridObject.transform;
			// A 64 by 64 tile matrix.
			grid.OccupiedMatrix.RowCount = grid.OccupiedMatrix.ColumnCount = 64;
			gridObject.AddComponent<AstarPath>();
			gridObject.SetActive(true);
			var planes = new GameObject("SpawnPool (MovePlane)").AddComponent<SpawnPool>();
			var plane = new GameObject("MovePlane1x1");
			plane.AddComponent<MeshRenderer>().material = new Material(null);
			planes.prefabList.Add(plane.transform);
			planes.prefabList.Add(new GameObject("MoveArrow").transform);
		}

		// HUDView.Update's part: frames of frameTime seconds, the HUD ticking after each; a tick counts a game second once over a second has gone by.
		public void Tick(int frames, float frameTime = 1f)
		{
			for (var i = 0; i < frames; i++)
			{
				Engine.Step(frameTime);
				// The HUD ticks after each frame, so it sees the time that frame advanced.
				Hud.TickCallback(null);
			}
		}

		// The vehicle list source's part for the bus: a vehicle cell bound to the bus's view model; then only frames.
		public void BusArrives()
		{
			var bus = Loaded<UserVehicleListViewModel>().List.Single(x => x.UserVehicleObject.VehicleType == "bus");
			new GameObject("VehicleView").AddComponent<VehicleView>().DataContext = bus;
			// A few frames for the new view to act on its data context.
			Frames(3);
		}

		/// <summary>
		/// The structure list source's part: a cell bound to the structure, in the structure list's collection view.
		/// </summary>
		public T StructureCell<T>(UserStructureViewModel structure) where T : StructureView
		{
			var list = new GameObject("UserStructureListView");
			var collectionView = list.AddComponent<UICollectionView>();
			collectionView.ViewController = list.AddComponent<UICollectionViewController>();
			var cell = new GameObject(typeof(T).Name).AddComponent<T>();
			cell.CollectionView = collectionView;
			cell.DataContext = structure;
			return cell;
		}

		// The first structure of its type that is not on locked land.
		public T Structure<T>() where T : UserStructureViewModel
		{
			// First throws if every structure of the type is on locked land.
			return Loaded<UserStructureListViewModel>().List.OfType<T>().First(x => x.UserStructureObject.ActionType != "locked");
		}

		// A character's AI on reaching the structure it was sent to (EnterStructure); by default the worker sent there, at the structure's place.
		public UserCharacterViewModel Enter(UserStructureObject structure, UserCharacterViewModel character = null, Vector3? position = null)
		{
			// By default, the worker whose id the structure records. First throws if there is
			// none.
			character = character ?? Loaded<UserCharacterListViewModel>().List.OfType<WorkerViewModel>()
				.First(x => x.UserCharacterObject.UserCharacterId == structure.WorkerUserCharacterId);
			character.EnterStructureCommand.Execute(new UserCharacterViewModel.CharacterActionParameters
			{
				ActionUserStructureId = structure.UserStructureId, Spot = 1,
				Position = position ?? new Vector3(structure.PositionX, 0f, structure.PositionZ)
			});
			return character;
		}

		private void CompleteList(System.Windows.Input.ICommand onListCompleted, string process, bool overAll)
		{
			// The progress is published before the command runs, as a list view reports it first.
			Mvx.Resolve<IMvxMessenger>().Publish(new ProgressMessage(this) { Process = process, Progress = 1f, OverAll = overAll });
			onListCompleted.Execute(null);
		}

		/// <summary>
		/// A value from the save (user.db) as it is on disk.
		/// </summary>
		public T Saved<T>(string sql)
		{
			// Opened read-only, so a check can never change the save it reads.
			using (var connection = new SQLiteConnection(SavePath, SQLiteOpenFlags.ReadOnly))
			{
				return connection.ExecuteScalar<T>(sql);
			}
		}

		public void Dispose()
		{
			Engine.Quit();
		}

		/// <summary>
		/// Passes each request on unchanged and records the result in the order loaded.
		/// </summary>
		private class RecordingLoader : IMvxViewModelLoader
		{
			private readonly IMvxViewModelLoader _Loader;
			private readonly List<IMvxViewModel> _Loaded;

			public RecordingLoader(IMvxViewModelLoader loader, List<IMvxViewModel> loaded)
			{
				_Loader = loader;
				_Loaded = loaded;
			}

			public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
			{
				var viewModel = _Loader.LoadViewModel(request, savedState);
				_Loaded.Add(viewModel);
				return viewModel;
			}
		}
	}
}
