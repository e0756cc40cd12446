/*
 * Handles three areas of the user service: unlocking land tile groups, moving tutorials through
 * their states, and a few scripted world actions plus a lazily created action-record row. A land
 * unlock is checked with CanUnlockUserTileGroup, then applied by UnlockUserTileGroup in one
 * transaction, announced, logged and committed. Each tutorial exists as a static TutorialDialog
 * row, a per-user UserTutorialDialog row whose State is "none", "start" or "finish", and an
 * in-memory TutorialDialogObject that mirrors both. AddAllUserTutorial has to fill the object list
 * before anything calls GetTutorialDialogObject. Tutorial state changes update both the row and
 * the object, and checkpoint tutorials flush pending rows with CommitDatabase(true).
 */
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore.Core;
using EvdaFen.Data;
using BrineTor.Models;
using UnityEngine;
using BrineTor.Models.DB;

namespace BrineTor.Services
{
	public partial class UserDataService : MvxMainThreadDispatchingObject
	{
		#region public method

		#region Unlock Land

		/// <summary>
		/// Can unlock user tile group.
		/// </summary>
		/// <returns><c>true</c>, if unlock user tile group was caned, <c>false</c> otherwise.</returns>
		/// <param name="userTileGroupObject">User tile group object.</param>
		public bool CanUnlockUserTileGroup(UserTileGroupObject userTileGroupObject, out ActionFailReason reason)
		{
			// Each failing check adds its flag and returns at once, so at most one flag is set and
			// the order of checks decides which one the caller sees. For example, a group that is
			// above the user's level and also too expensive reports only NotEnoughLevel.
			reason = ActionFailReason.None;

			if (!userTileGroupObject.Available)
			{
				reason |= ActionFailReason.NotAvailable;
				return false;
			}

			if (UserData.UserLevel < userTileGroupObject.UnlockLevel)
			{
				reason |= ActionFailReason.NotEnoughLevel;
				return false;
			}

			// A group can only be unlocked next to land the user already owns, so land opens
			// outward from owned groups.
			if (!HasAdjacentTileGroup(userTileGroupObject))
			{
				reason |= ActionFailReason.NoAdjacentTileGroup;
				return false;
			}

			if (!CanSpendCoin(userTileGroupObject.UnlockCoin))
			{
				reason |= ActionFailReason.NotEnoughCoin;
				return false;
			}

			// not enough item
			var itemRequirementList = GetItemRequirementList("tile_group", userTileGroupObject.TileGroupId);

			// Every required item must be affordable, and the first shortfall ends the check.
			foreach (ItemRequirementObject it in itemRequirementList)
			{
				if (!CanSpendItem(it.UserItemObject.ItemId, it.RequireQuantity))
				{
					reason |= ActionFailReason.NotEnoughItem;
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Unlocks the user tile group.
		/// </summary>
		/// <param name="userTileGroupObject">User tile group object.</param>
		public void UnlockUserTileGroup(UserTileGroupObject userTileGroupObject)
		{
			// The method makes no checks of its own; the conditions live in
			// CanUnlockUserTileGroup. Coin, the new tile group, items and XP are applied inside
			// one transaction, and CommitUser runs last within it.
			TryRunInTransaction(() =>
			{
				var costCoin = userTileGroupObject.UnlockCoin;


				SpendCoin(costCoin);

				AddUserTileGroup(userTileGroupObject.TileGroupId);

				// Uses the same "tile_group" key and TileGroupId as the check, so exactly the
				// items that were verified are spent.
				var itemRequirementList = GetItemRequirementList("tile_group", userTileGroupObject.TileGroupId);

				foreach (ItemRequirementObject it in itemRequirementList)
				{
					SpendItem(it.UserItemObject.ItemId, it.RequireQuantity);
				}

				EarnXp(userTileGroupObject.EarnXp);
				CommitUser();
			});
			// Raised after the transaction block, so listeners see the group already added and the
			// costs already paid.
			RaiseEvent(UserTileGroupUnlocked, new UserTileGroupUnlockedEventArgs { TileGroupId = userTileGroupObject.TileGroupId, EarnXp = userTileGroupObject.EarnXp });

			// All three statistics calls share this fixed label.
			var itemId = string.Format("unlock_land");
			StatisticsService.LogIapActionSequence(ResourceType.coin.ToString(), 0, itemId, userTileGroupObject.UnlockCoin);
			StatisticsService.LogUserSpendCurrency(ResourceType.coin.ToString(), true, StatisticsCurrencyUsageServer.unlock.ToString(), StatisticsCurrencyUsageItem.land.ToString(), itemId, userTileGroupObject.UnlockCoin);
			StatisticsService.LogUserEarnXp(StatisticsActivityActivityId.land.ToString(), StatisticsActivityActivityArea.unlock.ToString(), itemId, userTileGroupObject.EarnXp);
			CommitDatabase(false);
		}
		#endregion

		#region Query
		/// <summary>
		/// Read from the table on first access and cached in a new list, so later reads reuse that
		/// list and do not see later table changes.
		/// </summary>
		[Preload]
		protected IEnumerable<AdjacentTileGroup> AdjacentTileGroupList
		{
			get
			{
				if (_AdjacentTileGroupList == null)
				{
					var list = Connection.Table<AdjacentTileGroup>().ToList();
					_AdjacentTileGroupList = new List<AdjacentTileGroup>(list);
				}
				return _AdjacentTileGroupList;
			}
		}

		protected AdjacentTileGroup GetAdjacentTileGroup(int adjacentTileGroupId)
		{
			// First throws InvalidOperationException when no row has this id.
			return AdjacentTileGroupList.First(x => x.AdjacentTileGroupId == adjacentTileGroupId);
		}

		protected IEnumerable<AdjacentTileGroup> GetAdjacentTileGroupByTileGroupId(int tileGroupId)
		{
			// Adjacency is undirected: a row matches whether the id sits in the first slot or the
			// second.
			return AdjacentTileGroupList.Where(x => x.TileGroup1Id == tileGroupId || x.TileGroup2Id == tileGroupId);
		}

		/// <summary>
		/// Gets the user available tile list.
		/// </summary>
		/// <returns>The user available tile list.</returns>
		protected IEnumerable<TileGroup> GetVisibleLockedTileGroupList(IEnumerable<AdjacentTileGroup> adjacentTileGroupList)
		{
			// A HashSet drops repeated entries when the same group is reached through several
			// adjacency rows.
			var list = new HashSet<TileGroup>();

			foreach (var atg in adjacentTileGroupList)
			{
				var userTileGroup1 = GetUserTileGroup(atg.TileGroup1Id);
				var userTileGroup2 = GetUserTileGroup(atg.TileGroup2Id);

				var tileGroup1 = GetTileGroup(atg.TileGroup1Id);
				var tileGroup2 = GetTileGroup(atg.TileGroup2Id);

				// Both ends of every pair are tested, so a pair whose two groups are both owned
				// adds nothing. A pair of owned group 1 and unowned visible group 2 adds group 2
				// only.
				if (userTileGroup1 == null && tileGroup1.Visible)
				{
					list.Add(tileGroup1);
				}
				if (userTileGroup2 == null && tileGroup2.Visible)
				{
					list.Add(tileGroup2);
				}
			}

			return list;
		}

		/// <summary>
		/// Gets the become available tile group list.
		/// </summary>
		/// <returns>The become available tile group list.</returns>
		/// <param name="adjacentTileGroupList">Adjacent tile group list.</param>
		private IEnumerable<TileGroup> GetBecomeVisibleLockedTileGroupList(IEnumerable<AdjacentTileGroup> adjacentTileGroupList)
		{
			var list = new HashSet<TileGroup>();

			foreach (var atg in adjacentTileGroupList)
			{
				var userTileGroup1 = GetUserTileGroup(atg.TileGroup1Id);
				var userTileGroup2 = GetUserTileGroup(atg.TileGroup2Id);

				var tileGroup1 = GetTileGroup(atg.TileGroup1Id);
				var tileGroup2 = GetTileGroup(atg.TileGroup2Id);

				// The counterpart of GetVisibleLockedTileGroupList: it collects groups that are
				// unowned and whose Visible flag is false.
				if (userTileGroup1 == null && !tileGroup1.Visible)
				{
					list.Add(tileGroup1);
				}
				if (userTileGroup2 == null && !tileGroup2.Visible)
				{
					list.Add(tileGroup2);
				}
			}

			return list;
		}

		/// <summary>
		/// Scans every adjacency row and returns true as soon as the other end of a pair containing
		/// this group is owned. It does not look at whether the group itself is owned.
		/// </summary>
		public bool HasAdjacentTileGroup(UserTileGroupObject userTileGroupObject)
		{
			foreach (AdjacentTileGroup atg in AdjacentTileGroupList)
			{
				if (atg.TileGroup1Id == userTileGroupObject.TileGroupId && GetUserTileGroup(atg.TileGroup2Id) != null)
				{
					return true;
				}

				if (atg.TileGroup2Id == userTileGroupObject.TileGroupId && GetUserTileGroup(atg.TileGroup1Id) != null)
				{
					return true;
				}
			}
			return false;
		}

		public void UpdateTileGroupHasEnoughCoin()
		{
			// Recomputes each group's flag from the current coin total, so the flags are only
			// current after this runs following a coin change. With 500 coins, a group costing 500
			// gets true and one costing 501 gets false.
			foreach (UserTileGroupObject it in UserTileGroupObjectList)
			{
				it.HasEnoughCoin = UserDataObject.UserCoin >= it.UnlockCoin;
			}
		}
		#endregion
		#endregion

		#region tutorial
		public EventObject<TutorialUpdatedEventArgs> TutorialUpdated
		{
			// The event object is created on first access and reused afterwards.
			get { return _TutorialUpdated ?? (_TutorialUpdated = new EventObject<TutorialUpdatedEventArgs>()); }
		}

		/// <summary>
		/// Only the first tutorial found in "start" is consulted, and the result is false when none
		/// has started.
		/// </summary>
		public bool IsTutoiralDuringTransition()
		{
			bool result = false;

			var tuto = TutorialDialogObjectList.FirstOrDefault(x => x.State == "start");

			if (tuto != null)
			{
				result = tuto.DuringTransition;
			}

			return result;
		}

		#region Query
		[Preload]
		public List<TutorialDialogObject> TutorialDialogObjectList
		{
			get
			{
				// Starts empty and is not loaded from the database; AddAllUserTutorial and
				// FinishTutorial fill it.
				if (_TutorialDialogObjectList == null)
				{
					_TutorialDialogObjectList = new List<TutorialDialogObject>();
				}
				return _TutorialDialogObjectList;
			}
		}

		public TutorialDialogObject CreateTutorialDialogObject(string tutorialName)
		{
			// GetTutorialDialog throws for an unknown name, and the user row must already exist,
			// as AddAllUserTutorial ensures, because its fields are read below.
			var tuto = GetTutorialDialog(tutorialName);
			var userTuto = GetUserTutorialDialog(tutorialName);
			var character = GetCharacter(tuto.CharacterId);

			// Merges the static row, the user's progress and the character. A missing character
			// yields empty strings, and non-empty dialog text gets a fixed markup prefix before
			// custom formatting.
			return new TutorialDialogObject
			{
				TutorialPrerequisite = tuto.TutorialPrerequisite,
				TutorialName = tuto.TutorialName,
				UnlockLevel = tuto.UnlockLevel,
				IsCheckPoint = tuto.IsCheckPoint,
				FinishCloseDialog = tuto.FinishCloseDialog,

				CharacterId = tuto.CharacterId,
				CharacterName = character == null ? string.Empty : character.CharacterName,
				CharacterType = character == null ? string.Empty : character.CharacterType,
				BundleName = character == null ? string.Empty : character.BundleName,
				PrefabPath = character == null ? string.Empty : character.PrefabPath,
				Gender = character == null ? string.Empty : character.Gender,

				Animation = tuto.Animation,
				DialogText = !string.IsNullOrEmpty(tuto.DialogText) ? "[3c140c]" + GetCustomFormattedText(tuto.DialogText) : string.Empty,

				State = userTuto.State,
				DuringTransition = userTuto.DuringTransition
			};
		}

		public TutorialDialogObject GetTutorialDialogObject(string tutorialName)
		{
			// Throws when no object with this name has been added yet.
			return TutorialDialogObjectList.First(x => x.TutorialName == tutorialName);
		}

		[Preload]
		public IEnumerable<TutorialDialog> TutorialDialogList
		{
			get
			{
				if (_TutorialDialogList == null)
				{
					// Loaded once from the table and cached for all later lookups.
					_TutorialDialogList = Connection.Table<TutorialDialog>().ToList();
				}
				return _TutorialDialogList;
			}
		}

		public TutorialDialog GetTutorialDialog(string tutorialName)
		{
			return TutorialDialogList.First(x => x.TutorialName == tutorialName);
		}

		[Preload]
		public List<UserTutorialDialog> UserTutorialDialogList
		{
			get
			{
				if (_UserTutorialDialogList == null)
				{
					// Cached after the first read; AddAllUserTutorial appends new rows, and other
					// methods change State on its entries in place.
					_UserTutorialDialogList = Connection.Table<UserTutorialDialog>().ToList();
				}
				return _UserTutorialDialogList;
			}
		}

		public UserTutorialDialog GetUserTutorialDialog(string tutorialName)
		{
			// Returns null for a name with no user row.
			return UserTutorialDialogList.FirstOrDefault(x => x.TutorialName == tutorialName);
		}
		public void AddAllUserTutorial()
		{
			// For each static tutorial, a missing user row is created in "none" and cached, then
			// one object is appended. The list is not cleared, so every call appends another
			// object per tutorial.
			TryRunInTransaction(() =>
			{
				foreach (var it in TutorialDialogList)
				{
					var userTuto = GetUserTutorialDialog(it.TutorialName);
					if (userTuto == null)
					{
						userTuto = new UserTutorialDialog
						{
							TutorialName = it.TutorialName,
							State = "none",
							DuringTransition = false
						};
						userTuto.Create();
						UserTutorialDialogList.Add(userTuto);
					}
					TutorialDialogObjectList.Add(CreateTutorialDialogObject(it.TutorialName));
				}
			});
		}

		/// <summary>
		/// With a name, a started tutorial is announced again, or a startable one is started.
		/// Without a name, the list is walked in order and the first started or startable tutorial
		/// is handled, so at most one starts per call.
		/// </summary>
		public void CheckStartTutorial(string tutorialName = null)
		{
			if (tutorialName != null)
			{
				var item = GetTutorialDialogObject(tutorialName);

				if (item.State == "start")
				{
					this.RaiseEvent(TutorialUpdated, new TutorialUpdatedEventArgs
					{
						TutorialDialogObject = item
					});
				}
				else if (CanStartTutorial(tutorialName))
				{
					StartTutorial(tutorialName);
				}
			}
			else
			{
				// The order here is list order. FinishTutorial re-appends finished objects at the
				// end, which leaves unfinished ones earlier.
				foreach (var item in TutorialDialogObjectList)
				{
					if (item.State == "start")
					{
						this.RaiseEvent(TutorialUpdated, new TutorialUpdatedEventArgs
						{
							TutorialDialogObject = item
						});
						return;
					}
					else if (CanStartTutorial(item.TutorialName))
					{
						StartTutorial(item.TutorialName);
						return;
					}

				}
			}
		}
		#endregion

		#region Command
		private bool CanStartTutorial(string tutorialName)
		{
			// Throws for an unknown name before any special case runs.
			var tuto = GetTutorialDialog(tutorialName);
			// The second special-wine step waits while Grandpa is doing anything other than
			// "idle".
			if (tutorialName == "FinishCraftSpecialWine2")
			{
				var grandpaCharacter = GetCharacter("Grandpa");
				var userChar = GetUserCharacterObjectByCharacterId(grandpaCharacter.CharacterId);
				if (userChar != null && userChar.ActionType != "idle")
				{
					return false;
				}
			}
			if (tutorialName == "BuildChickenButton1")
			{
				// If the chicken factory already exists, the chicken tutorial chain is marked
				// finished instead of started.
				var userStructureObject = GetUserStructureObject("factory", "Chicken");
				if (userStructureObject != null)
				{
					SkipChickenTutorial();
					return false;
				}
			}

			// The general rule requires the tutorial to be unfinished, its UnlockLevel at or below
			// the user's level, and its prerequisite empty or finished. With UnlockLevel 3 and
			// user level 2, the result is false. A tutorial that has already started also passes
			// this test.
			if (!IsTutorialFinished(tutorialName) && tuto.UnlockLevel <= UserData.UserLevel)
			{
				if (string.IsNullOrEmpty(tuto.TutorialPrerequisite) || IsTutorialFinished(tuto.TutorialPrerequisite))
				{
					return true;
				}
			}
			return false;
		}

		private void StartTutorial(string tutorialName)
		{
			var userTutorialDialog = GetUserTutorialDialog(tutorialName);
			userTutorialDialog.DuringTransition = false;
			userTutorialDialog.State = "start";
			// Rows are remembered once by name so a later checkpoint can save them together.
			if (!_checkPointSaveList.Any(x => x.TutorialName == userTutorialDialog.TutorialName))
			{
				_checkPointSaveList.Add(userTutorialDialog);
			}

			var tutorialDialogObject = GetTutorialDialogObject(tutorialName);
			tutorialDialogObject.DuringTransition = false;
			tutorialDialogObject.State = "start";

			// Only checkpoint tutorials save and commit right away; other started rows wait in
			// _checkPointSaveList until a checkpoint tutorial finishes.
			if (tutorialDialogObject.IsCheckPoint)
			{
				userTutorialDialog.Save();
				CommitDatabase(true);
			}

			this.RaiseEvent(TutorialUpdated, new TutorialUpdatedEventArgs
			{
				TutorialDialogObject = tutorialDialogObject
			});
		}

		public void TutorialTransition(string tutorialName)
		{
			// Acts only on a started tutorial and flags it as in transition on both the row and
			// the object. Neither is saved here.
			var userTutorialDialog = GetUserTutorialDialog(tutorialName);

			if (userTutorialDialog.State == "start")
			{
				userTutorialDialog.DuringTransition = true;

				var tutorialDialogObject = GetTutorialDialogObject(tutorialName);
				tutorialDialogObject.DuringTransition = true;

				this.RaiseEvent(TutorialUpdated, new TutorialUpdatedEventArgs
				{
					TutorialDialogObject = tutorialDialogObject
				});

			}
		}

		public void FinishTutorial(string tutorialName)
		{
			var userTutorialDialog = GetUserTutorialDialog(tutorialName);
			var tutorialDialogObject = GetTutorialDialogObject(tutorialName);

			// Inside the transaction, the row becomes "finish" and the object is replaced by a
			// freshly built one at the end of the list. CheckStartTutorial then starts the next
			// eligible tutorial, which may itself save and commit if that tutorial is a
			// checkpoint.
			TryRunInTransaction(() =>
			{
				userTutorialDialog.DuringTransition = false;
				userTutorialDialog.State = "finish";
				TutorialDialogObjectList.Remove(tutorialDialogObject);
				TutorialDialogObjectList.Add(CreateTutorialDialogObject(tutorialName));

				CheckStartTutorial();
			});

			// IsCheckPoint comes from the object captured before replacement; it is copied from
			// the same static row. Finishing a checkpoint saves every row gathered since the last
			// one, commits, and empties the list.
			if (tutorialDialogObject.IsCheckPoint)
			{
				foreach (var it in _checkPointSaveList)
				{
					it.Save();
				}
				CommitDatabase(true);
				_checkPointSaveList.Clear();
			}

			GoogleAnalytics.LogScreen("Tutorial_" + tutorialName);
			StatisticsService.LogTutorialComplete(userTutorialDialog.UserTutorialDialogId, userTutorialDialog.TutorialName);
		}

		public void ResetTutorial(string tutorialName)
		{
			// Only State is reset and saved; DuringTransition and the checkpoint list are left as
			// they are.
			var userTutorialDialog = GetUserTutorialDialog(tutorialName);
			if (userTutorialDialog.State != "none")
			{
				userTutorialDialog.State = "none";
				userTutorialDialog.Save();

				var tutorialDialogObject = GetTutorialDialogObject(tutorialName);
				tutorialDialogObject.State = "none";
			}
		}

		public bool IsTutorialFinished(string tutorialName)
		{
			// These checks read the user rows, not the in-memory objects.
			return UserTutorialDialogList.Any(x => x.TutorialName == tutorialName && x.State == "finish");
		}

		public bool IsTutorialStarted(string tutorialName)
		{
			return UserTutorialDialogList.Any(x => x.TutorialName == tutorialName && x.State == "start");
		}

		public bool IsInitTutorialFinished()
		{
			return IsTutorialFinished(Tutorial.OpenSellCrafted1.ToString());
		}

		public bool IsChickenTutorialFinished()
		{
			return IsTutorialFinished(Tutorial.BuildChickenPanel1.ToString());
		}

		public bool IsServingSpotTutorialFinished()
		{
			return IsTutorialFinished(Tutorial.BuildServingSpotPanel1.ToString());
		}

		public bool IsSpecialWineTutorialFinish()
		{
			return IsTutorialFinished(Tutorial.FinishCraftSpecialWine2.ToString());
		}

		public void CheckIncorrectUserTutorial(IList<int> previousVersion)
		{
			// Brings tutorial state into line with the world on load: each chain whose goal is
			// already reached is skipped. The storage, bus-stop and serving-spot structures must
			// exist because they are dereferenced.
			var sUserStrucObject = GetUserStructureObject(StructureType.storage.ToString(), string.Empty);
			if (sUserStrucObject.ActionType != "broken" && !IsTutorialFinished(Tutorial.RepairStorage1.ToString()))
			{
				SkipRepairStorageTutorial();
			}

			var userStructureObject = GetUserStructureObject("factory", "Chicken");
			if (userStructureObject != null)
			{
				SkipChickenTutorial();
			}

			var busStop = GetUserStructureObject("vehicle_stop", string.Empty);
			if (busStop.ActionType != "broken")
			{
				SkipBusStopTutorial();
			}

			if (UserCharacterObjectList.Any(x => x.ActionType == "order"))
			{
				SkipSpawnGuestTutorial();
			}

			var servSpot = GetUserStructureObject(StructureType.serving_spot.ToString(), string.Empty);
			int servSpotCount = GetUserStructureCount(servSpot.StructureId, true);
			if (servSpotCount > 1)
			{
				SkipServingSpotTutorial();
			}

			// previousVersion needs at least two elements. For example, [0,5] meets the first
			// clause, and [0,0] meets the second when the A/B group is "B"; either one skips the
			// special-wine chain.
			if ((previousVersion[0] == 0 && previousVersion[1] <= 6 && previousVersion[1] > 0) ||
				(previousVersion[0] == 0 && previousVersion[1] <= 9 && previousVersion[1] == 0 && GetABTestGroup() == "B")
			   )
			{
				SkipSpecialWineTutorial();
			}
		}

		public void SkipInitTutorial()
		{
			TryRunInTransaction(() =>
			{
				// Iterates a copy because FinishTutorial removes and adds objects in the live
				// list. Each unfinished tutorial with UnlockLevel 2 or lower is finished, and each
				// finish may start later tutorials through CheckStartTutorial.
				foreach (var item in TutorialDialogObjectList.ToList())
				{
					if (item.State != "finish" && item.UnlockLevel <= 2)
					{
						if (item.DuringTransition)
						{
							item.DuringTransition = false;
						}
						FinishTutorial(item.TutorialName);
					}
				}
			});

			CommitDatabase(false);
		}

		private void CheckSkipTutorial(string tutorialName)
		{
			// Marks a tutorial finished without FinishTutorial: the object is changed in place and
			// the row is saved immediately. No next tutorial is checked, no checkpoint flush
			// happens, and nothing is logged. A tutorial that is already finished is left
			// untouched, so repeated calls change nothing.
			var tutorialDialogObject = GetTutorialDialogObject(tutorialName);

			if (tutorialDialogObject.State != "finish")
			{
				tutorialDialogObject.DuringTransition = false;
				tutorialDialogObject.State = "finish";
				var userTutorialDialog = GetUserTutorialDialog(tutorialName);
				userTutorialDialog.State = "finish";
				userTutorialDialog.Save();
				// Skipping the first special-wine step offers the second one at once, subject to
				// CanStartTutorial.
				if (tutorialName == "FinishCraftSpecialWine1")
				{
					CheckStartTutorial("FinishCraftSpecialWine2");
				}
			}
		}

		public void SkipRepairStorageTutorial()
		{
			TryRunInTransaction(() =>
			{
				CheckSkipTutorial("SpawnInitBus1");
				CheckSkipTutorial("Greeting1");
				CheckSkipTutorial("RepairHouse1");
				CheckSkipTutorial("FinishRepairHouse1");
				CheckSkipTutorial("RepairStorage1");
			});
		}

		public void SkipChickenTutorial()
		{
			TryRunInTransaction(() =>
			{
				CheckSkipTutorial("BuildChickenButton1");
				CheckSkipTutorial("BuildChickenPanel1");
				CheckSkipTutorial("OpenFeedMaker1");
			});

			CommitDatabase(false);
		}

		public void SkipBusStopTutorial()
		{
			TryRunInTransaction(() =>
			{
				CheckSkipTutorial("RepairBusStop1");
			});

			CommitDatabase(false);
		}

		public void SkipSpawnGuestTutorial()
		{
			TryRunInTransaction(() =>
			{
				CheckSkipTutorial("SpawnGuestBus1");
				CheckSkipTutorial("BusArrived1");
				CheckSkipTutorial("PanToServingSpot1");
			});

			CommitDatabase(false);
		}

		public void SkipServingSpotTutorial()
		{
			TryRunInTransaction(() =>
			{
				CheckSkipTutorial("OpenServingSpot1");
				CheckSkipTutorial("Serve1");
				CheckSkipTutorial("GuestServed1");
				CheckSkipTutorial("BuildServingSpotButton1");
				CheckSkipTutorial("BuildServingSpotTab1");
				CheckSkipTutorial("BuildServingSpotPanel1");
			});

			CommitDatabase(false);
		}

		public void SkipSpecialWineTutorial()
		{
			TryRunInTransaction(() =>
			{
				CheckSkipTutorial("SpecialWineFactory1");
				CheckSkipTutorial("RepairSpecialWineFactory1");
				CheckSkipTutorial("FinishRepairSpecialWineFactory1");
				CheckSkipTutorial("OpenSpecialWinePanel1");
				CheckSkipTutorial("DragCoconut1");
				CheckSkipTutorial("DragIce1");
				CheckSkipTutorial("DragRum1");
				CheckSkipTutorial("CraftSpecialWine1");
				// Through the special case in CheckSkipTutorial, this last skip may start
				// FinishCraftSpecialWine2.
				CheckSkipTutorial("FinishCraftSpecialWine1");
			});
		}
		#endregion
		#endregion

		#region endgame
		public void SpawnDonna()
		{
			var donna = GetCharacter(DefinedCharacter.Donna.ToString());
			// Donna is created idle at the spawn position with no rotation. Her object is then
			// looked up by the id of the row written by Create, and the three worker counts are
			// refreshed after the character lists grow.
			var newUserCharacter = new UserCharacter()
			{
				CharacterId = donna.CharacterId,
				PositionX = SPAWN_POSITION_X,
				PositionZ = SPAWN_POSITION_Z,
				Rotation = 0,
				ActionType = "idle"
			};
			newUserCharacter.Create();
			UserCharacterList.Add(newUserCharacter);
			var userCharacterObject = GetUserCharacterObject(newUserCharacter.UserCharacterId);
			UserCharacterObjectList.Add(userCharacterObject);
			UpdateAvailableWorkerCount();
			UpdateTotalWorkerCount();
			UpdateAvailableActionWorkerCount();
		}


		public void SpawnInitBus()
		{
			// Only announces the bus with animation; no state changes here.
			this.RaiseEvent(VehicleSpawned, new VehicleSpawnedEventArgs
			{
				UserVehicleObject = GetUserVehicleObject(StructureType.bus.ToString()),
				Animate = true
			});
		}

		public void SetGrandpaLeave()
		{
			var character = GetCharacter(DefinedCharacter.Grandpa.ToString());
			var userCharacterObject = GetUserCharacterObjectByCharacterId(character.CharacterId);
			// Only an idle Grandpa is sent to leave, so a busy or absent Grandpa is left alone.
			if (userCharacterObject != null && userCharacterObject.ActionType == "idle")
			{
				UpdateUserCharacterAction(userCharacterObject, DefinedAction.leave.ToString(), 0, 0);
			}
		}
		#endregion


		#region useractionrecord
		[Preload]
		protected UserActionRecord UserActionRecord
		{
			get
			{
				if (_UserActionRecord == null)
				{
					// A single-row table: the first row is used, and if none exists one with
					// default values is created and then read back.
					_UserActionRecord = Connection.Table<UserActionRecord>().FirstOrDefault();
					if (_UserActionRecord == null)
					{
						CreateUserActionRecord();
						_UserActionRecord = Connection.Table<UserActionRecord>().FirstOrDefault();
					}
				}
				return _UserActionRecord;
			}
		}

		public UserActionRecordObject UserActionRecordObject
		{
			get
			{
				if (_UserActionRecordObject == null)
				{
					// Built once from the row and cached. SesstionTime is stored as text and
					// parsed here, so the default "0" gives 0 and non-numeric text throws
					// FormatException. Second comes from UserActionRecordMaxSecond rather than
					// from the row.
					_UserActionRecordObject = new UserActionRecordObject()
					{
						CraftedItemCount = UserActionRecord.CraftedItemCount,
						ResourceCollected = UserActionRecord.ResourceCollected,
						CoinSpend = UserActionRecord.CoinSpend,
						GemSpend = UserActionRecord.GemSpend,
						Payer = UserActionRecord.Payer,
						GuestItemServed = UserActionRecord.GuestItemServed,
						OrderBoardCompleteCount = UserActionRecord.OrderBoardCompleteCount,
						ServingSpotCount = UserActionRecord.ServingSpotCount,
						GemInstantBuyResource = UserActionRecord.GemInstantBuyResource,
						GemSpeedup = UserActionRecord.GemSpeedup,
						SesstionTime = long.Parse(UserActionRecord.SesstionTime),
						SlotUnlock = UserActionRecord.SlotUnlock,
						StorageUpgrade = UserActionRecord.StorageUpgrade,
						Second = UserActionRecordMaxSecond,
						IsSentSecondRecord = UserActionRecord.IsSentSecondRecord,
						SpecialWineCraftedCount = UserActionRecord.SpecialWineCraftedCount,
						TrainOrderCompleteCount = UserActionRecord.TrainOrderCompleteCount
					};
				}

				return _UserActionRecordObject;
			}
		}

		public void CreateUserActionRecord()
		{
			// The local variable shadows the property of the same name. The new row has zero
			// counters, Payer "n", SesstionTime "0" so the parse above succeeds, and
			// IsSentSecondRecord true. The cache is not set here.
			var UserActionRecord = new UserActionRecord()
			{
				CraftedItemCount = 0,
				ResourceCollected = 0,
				CoinSpend = 0,
				GemSpend = 0,
				Payer = "n",
				GuestItemServed = 0,
				OrderBoardCompleteCount = 0,
				ServingSpotCount = 0,
				GemInstantBuyResource = 0,
				GemSpeedup = 0,
				SesstionTime = "0",
				SlotUnlock = 0,
				StorageUpgrade = 0,
				IsSentSecondRecord = true,
				SpecialWineCraftedCount = 0,
				TrainOrderCompleteCount = 0
			};
			UserActionRecord.Create();
		}
		#endregion
	}
}
