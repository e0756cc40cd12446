/*
 * Runs the game's one-second countdowns and catches them up after time spent away.
 * UpdateGameProgress is the per-frame tick: under a non-blocking lock it advances at most one
 * second per call and decrements each running timer. Each timer is kept both on an in-memory
 * object and on its database row. When a timer reaches zero, the matching Finish or Update call
 * runs. ResumeUpdateProgressElaspedTime rebases the tick clock, and ResumeUpdateGameTime subtracts
 * a whole sign-out interval from the same timers in one pass, moving queued factory work into
 * slots that freed up. CheckIncorrectUserCharacterAction returns characters to IDLE when their
 * recorded action no longer matches a structure spot.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Plugins.Messenger;
using EvdaFen;
using EvdaFen.Data;
using BrineTor.Constants;
using BrineTor.Models;
using BrineTor.Models.DB;
using RAIN.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BrineTor.Services
{
	public partial class UserDataService : MvxMainThreadDispatchingObject
	{
		/// <summary>
		/// Advances the game by one second each time game time has run more than one second past
		/// the last evaluated time. A call that finds less than that, or finds the lock held, does
		/// nothing.
		/// </summary>
		public void UpdateGameProgress()
		{
			// TryEnter does not wait, so a call made while another thread is inside the tick is
			// simply dropped instead of queued.
			if (Monitor.TryEnter(gameProgressLock))
			{
				try {
				TryBeginDatabaseTransaction();
				CurrentGameTime = GameTime.CurrentGameTime;
				var timeDiff = CurrentGameTime - _gameProgressLastEvaluatedGameTime;

				// Trace: with the baseline at 10 and the game time at 12.5, the difference of 2.5
				// moves the baseline to 11 and runs one tick. A call at 12.6 then sees 1.6, moves
				// the baseline to 12 and runs another tick, so lag is worked off one second per
				// call.
				if (CurrentGameTime - _gameProgressLastEvaluatedGameTime > 1f)
				{
					// The first tick after a reset jumps the baseline straight to the current
					// time, so the gap since the reset is not replayed as extra ticks.
					if (!_gameTimeInited)
					{
						_gameTimeInited = true;
						_gameProgressLastEvaluatedGameTime = CurrentGameTime;
					}
					else 
					{
						_gameProgressLastEvaluatedGameTime += 1f;
					}

					var userVehicle = GetUserVehicleObject(VehicleConstants.BUS);

					if (userVehicle != null && userVehicle.Unlocked)
					{
						UpdateUserVehicleObjectSpawnTime(userVehicle);
					}

					// Each loop walks a copy of its list, so Finish calls that add or remove items
					// do not invalidate the enumerator of the list being walked.
					foreach (var userStructure in new List<UserStructureObject>(UserStructureObjectList))
					{
						// Structures in these four states have no running action timer and are
						// skipped.
						if (userStructure.ActionType != ActionConstants.IDLE &&
							userStructure.ActionType != ActionConstants.LOCKED &&
							userStructure.ActionType != ActionConstants.BROKEN &&
							userStructure.ActionType != ActionConstants.PREBUILD
						)
						{
							UpdateUserStructureObjectAction(userStructure);
						}
					}

					// Every character is passed in; UpdateCharacterRemainTime itself decides by
					// type and action which counters move.
					foreach (var userCharacter in new List<UserCharacterObject>(UserCharacterObjectList))
					{
						UpdateCharacterRemainTime(userCharacter);
					}

					foreach (var userFactorySlotObject in new List<UserFactorySlotObject>(UserFactorySlotObjectList))
					{
						if (userFactorySlotObject.State == ActionConstants.STARTED)
						{
							UpdateUserFactorySlotObjectState(userFactorySlotObject);
						}
					}

					// Only fetchers still out (SENT) count down; the callee switches them to BACK
					// when time runs out.
					foreach (var userFetcher in new List<UserFetcherObject>(UserFetcherObjectList))
					{
						if (userFetcher.State == FetcherConstants.SENT)
						{
							UpdateUserFetcherRemainTime(userFetcher);
						}
					}

					foreach (var userSpecialWineSlotObject in new List<UserSpecialWineSlotObject>(UserSpecialWineSlotObjectList))
					{
						if (userSpecialWineSlotObject.State == ActionConstants.STARTED)
						{
							UpdateUserSpecialWineSlotRemainTime(userSpecialWineSlotObject);
						}
					}

					// Order board rows with a cooldown of zero or less are idle and left
					// untouched.
					foreach (var userOrderBoardRecord in new List<UserOrderBoardRecordObject>(UserOrderBoardRecordObjectList))
					{
						if (userOrderBoardRecord.RemainCooldownTime > 0)
						{
							UpdateUserOrderBoardRecordRemainTime(userOrderBoardRecord);
						}
					}

					foreach (var userAchievementObject in new List<UserAchievementObject>(UserAchievementObjectList))
					{
						if (userAchievementObject.RemainTime > 0)
						{
							UpdateUserAchievementRemainTime(userAchievementObject);
						}
					}

					// The haggle object's timers live only in memory here. Each tick takes one
					// second off the phase it is in, and other action types are not counted down.
					if (SpecialWineHaggleObject != null)
					{
						switch (SpecialWineHaggleObject.ActionType) 
						{
						case SpecialWineActionConstants.THINKING:
							--SpecialWineHaggleObject.RemainThinkingTime;

							if (SpecialWineHaggleObject.RemainThinkingTime <= 0)
							{
								UpdateSpecialWineHaggleObjectState(SpecialWineActionConstants.PRESENTABLE);
							}
							break;

						case SpecialWineActionConstants.HAGGLE:
							// When haggling time runs out, IsSpecialWineHaggleSuccess decides
							// between the success and fail states.
							--SpecialWineHaggleObject.RemainHaggleTime;

							if (SpecialWineHaggleObject.RemainHaggleTime <= 0)
							{
								if (IsSpecialWineHaggleSuccess())
								{
									UpdateSpecialWineHaggleObjectState(SpecialWineActionConstants.HAGGLE_SUCCESS);
								}
								else
								{
									UpdateSpecialWineHaggleObjectState(SpecialWineActionConstants.HAGGLE_FAIL);
								}
							}
							break;
						}
					}

					// Runs once per tick, after all game timers, to keep the session and logging
					// counters in step with the same one-second clock.
					UpdateUserActionRecordSecond();
				}
					
				} finally {
				Monitor.Exit(gameProgressLock);	
				}
			}
		}

		/// <summary>
		/// Counts the bus cooldown down under its UpdateLock. On reaching zero it restarts at
		/// SpawnPeriod and raises VehicleSpawned. For example, with SpawnPeriod 30, a cooldown of 1
		/// becomes 0, is reset to 30 and the event fires. The row is saved every tick that has a
		/// cooldown.
		/// </summary>
		private void UpdateUserVehicleObjectSpawnTime(UserVehicleObject userVehicleObject)
		{
			if (userVehicleObject.RemainCooldownTime > 0)
			{
				lock (userVehicleObject.UpdateLock)
				{
					userVehicleObject.RemainCooldownTime -= 1;
					var userVehicle = GetUserVehicle(userVehicleObject.VehicleId);
					userVehicle.RemainCooldownTime -= 1;

					if (userVehicleObject.RemainCooldownTime == 0)
					{
						userVehicleObject.RemainCooldownTime = userVehicleObject.SpawnPeriod;
						userVehicle.RemainCooldownTime = userVehicleObject.SpawnPeriod;
						RaiseEvent(VehicleSpawned, new VehicleSpawnedEventArgs 
							{ 
								UserVehicleObject = userVehicleObject 
							}
						);
					}

					userVehicle.Save();
				}
			}
		}

		/// <summary>
		/// Decrements the structure's action time and recomputes RushGem from what is left. Under
		/// ActionLock it then finishes the action if the time is zero. That check also fires when
		/// the time was already zero on entry, which is how ResumeUpdateGameTime triggers
		/// completion.
		/// </summary>
		private void UpdateUserStructureObjectAction(UserStructureObject userStructureObject)
		{
			if (userStructureObject.RemainActionTime > 0)
			{
				userStructureObject.RemainActionTime -= 1;
				userStructureObject.RushGem = GetRushGem(userStructureObject.RemainActionTime);
				var userStructure = GetUserStructure(userStructureObject.UserStructureId);
				userStructure.RemainActionTime -= 1;
				userStructure.Save();
			}

			lock (userStructureObject.ActionLock)
			{
				if (userStructureObject.RemainActionTime == 0)
				{
					switch (userStructureObject.ActionType) 
					{
					// A finished BUILD closes the ConfirmBuild1 tutorial if it is running. Of the
					// BUILD types, only treasure boxes are completed from this method.
					case ActionConstants.BUILD:
						if (IsTutorialStarted("ConfirmBuild1"))
						{
							FinishTutorial("ConfirmBuild1");
							CheckStartTutorial();
						}

						if (userStructureObject.StructureType == StructureConstants.TREASURE_BOX) 
						{
							FinishBuildAction(userStructureObject);
						}
						break;

					case ActionConstants.REPAIR:
						FinishRepairAction(userStructureObject);
						break;

					case ActionConstants.COOLDOWN:
						FinishCooldownAction(userStructureObject);
						break;

					case ActionConstants.SEARCH:
						FinishSearchAction(userStructureObject);
						break;

					case ActionConstants.REMOVE:
						FinishRemoveAction(userStructureObject);
						break;

					case ActionConstants.ADVENTURE:
						FinishAdventure(userStructureObject);
						break;

					case ActionConstants.EVENT:
						FinishFacilityEvent(userStructureObject);
						break;
					}

					// Runs for every action type once the time hits zero, including types with no
					// case above, to release the characters working at the structure.
					FinishCharacterJob(userStructureObject);
				}
			}
		}

		/// <summary>
		/// The guard accepts zero, so a slot entering with 0 drops to -1 and finishes at once. The
		/// row is decremented and saved before the object.
		/// </summary>
		private void UpdateUserFactorySlotObjectState(UserFactorySlotObject userFactorySlotObject)
		{
			if (userFactorySlotObject.State == ActionConstants.STARTED && userFactorySlotObject.RemainCraftTime >= 0)
			{
				var userFactorySlot = GetUserFactorySlot(userFactorySlotObject.UserFactorySlotId);
				userFactorySlot.RemainCraftTime -= 1;
				userFactorySlot.Save();

				userFactorySlotObject.RemainCraftTime -= 1;
				userFactorySlotObject.RushGem = GetRushGem(userFactorySlotObject.RemainCraftTime);

				// For example, a slot at 1 second drops to 0, is finished with true, and the next
				// waiting slot of the same structure is started.
				if (userFactorySlotObject.RemainCraftTime <= 0)
				{
					FinishCraftAction(userFactorySlotObject, true);
					StartNextWaitingUserFactorySlot(userFactorySlotObject.UserStructureId);
				}
			}
		}

		/// <summary>
		/// Guests and unique guests count down only while IDLE (staying and desire-refresh time) or
		/// SERVE (time at the structure). Pets count down desire refresh only while idle and not
		/// already presenting a desire. All other characters are ignored.
		/// </summary>
		private void UpdateCharacterRemainTime(UserCharacterObject userCharacterObject)
		{
			if (userCharacterObject.CharacterType == CharacterConstants.GUEST || userCharacterObject.CharacterType == CharacterConstants.UNIQUE_GUEST)
			{
				if (userCharacterObject.ActionType == ActionConstants.IDLE)
				{
					lock (userCharacterObject.UpdateLock)
					{
						var userCharacter = GetUserCharacter(userCharacterObject.UserCharacterId);

						// The decision uses the database row's values, and the in-memory object is
						// changed in step with it.
						if (userCharacter.RemainStayingTime > 0)
						{
							userCharacterObject.RemainStayingTime -= 1;
							userCharacter.RemainStayingTime -= 1;
						}

						// Running out of staying time takes priority: the guest is marked LEAVE
						// and the refresh countdown is not touched that tick.
						if (userCharacter.RemainStayingTime == 0)
						{
							userCharacterObject.ActionType = ActionConstants.LEAVE;
							userCharacter.ActionType = ActionConstants.LEAVE;
						}
						else if (userCharacter.DesireServingSpotState != DesireServingSpotStateConstants.PRESENT)
						{
							userCharacterObject.RemainRefreshTime -= 1;
							userCharacter.RemainRefreshTime -= 1;

							if (userCharacter.RemainRefreshTime == 0)
							{
								RefreshGuestItemDesire(userCharacterObject);
							}
						}

						userCharacter.Save();
					}
				}
				else if (userCharacterObject.ActionType == ActionConstants.SERVE)
				{
					lock (userCharacterObject.UpdateLock)
					{
						// The row is decremented before GuestLeaveStructure runs, but the object
						// only afterward, so that call still sees the object's pre-tick value.
						if (userCharacterObject.RemainStructureTime > 0)
						{
							var userCharacter = GetUserCharacter(userCharacterObject.UserCharacterId);
							userCharacter.RemainStructureTime -= 1;

							if (userCharacter.RemainStructureTime == 0 && userCharacter.ActionUserStructureId > 0)
							{
								GuestLeaveStructure(userCharacterObject);
							}

							userCharacterObject.RemainStructureTime -= 1;
							userCharacter.Save();
						}
					}
				}
			}
			else if (userCharacterObject.CharacterType == CharacterConstants.PET &&
				userCharacterObject.ActionType == ActionConstants.IDLE &&
				userCharacterObject.DesireServingSpotState != DesireServingSpotStateConstants.PRESENT
			)
			{
				// Once the pet's refresh count reaches zero, its desire is shown (PRESENT), which
				// also stops this branch from running on later ticks.
				lock (userCharacterObject.UpdateLock)
				{
					var userCharacter = GetUserCharacter(userCharacterObject.UserCharacterId);

					if (userCharacter.RemainRefreshTime > 0)
					{
						userCharacterObject.RemainRefreshTime -= 1;
						userCharacter.RemainRefreshTime -= 1;
					}

					if (userCharacter.RemainRefreshTime == 0)
					{
						userCharacterObject.DesireServingSpotState = DesireServingSpotStateConstants.PRESENT;
						userCharacter.DesireServingSpotState = DesireServingSpotStateConstants.PRESENT;
					}

					userCharacter.Save();
				}
			}
		}

		/// <summary>
		/// Decrements without a lower bound. The state changes to BACK only while still SENT, via
		/// UpdateUserFetcherState keyed by the structure id.
		/// </summary>
		private void UpdateUserFetcherRemainTime(UserFetcherObject userFetcherObject)
		{
			var userFetcher = GetUserFetcher(userFetcherObject.UserFetcherId);

			userFetcherObject.RemainActionTime -= 1;
			userFetcher.RemainActionTime -= 1;
			userFetcher.Save();

			if (userFetcherObject.RemainActionTime <= 0 && userFetcherObject.State == FetcherConstants.SENT)
			{
				UpdateUserFetcherState(userFetcherObject.StructureId, FetcherConstants.BACK);
			}
		}

		/// <summary>
		/// The slot row is looked up by the structure id. Completion is judged from the row's time
		/// and state and sets the slot to EMPTY.
		/// </summary>
		private void UpdateUserSpecialWineSlotRemainTime(UserSpecialWineSlotObject userSpecialWineSlotObject)
		{
			var userSpecialWineSlot = GetUserSpecialWineSlot(userSpecialWineSlotObject.UserStructureId);

			userSpecialWineSlotObject.RemainCraftTime -= 1;
			userSpecialWineSlot.RemainCraftTime -= 1;
			userSpecialWineSlot.Save();

			if (userSpecialWineSlot.RemainCraftTime <= 0 && userSpecialWineSlot.State == ActionConstants.STARTED)
			{
				UpdateUserSpecialWineSlotState(userSpecialWineSlot, ActionConstants.EMPTY);
			}
		}

		/// <summary>
		/// Achievement timers are kept in memory only; no row is saved here. At zero or below, the
		/// countdown flag clears and progress is reported with an amount of 0 and a true flag.
		/// </summary>
		private void UpdateUserAchievementRemainTime(UserAchievementObject userAchievementObject)
		{
			userAchievementObject.RemainTime -= 1;

			if (userAchievementObject.RemainTime <= 0)
			{
				userAchievementObject.IsCountDown = false;
				UpdateAchievementProgress(userAchievementObject.ActionType, userAchievementObject.ReferenceType, 0, true);
			}
		}

		private void UpdateUserOrderBoardRecordRemainTime(UserOrderBoardRecordObject userOrderBoardRecordObject)
		{
			userOrderBoardRecordObject.RemainCooldownTime -= 1;
			var userOrderBoardRecord = GetUserOrderBoardRecord(userOrderBoardRecordObject.UserOrderBoardRecordId);
			userOrderBoardRecord.RemainCooldownTime -= 1;
			userOrderBoardRecord.Save();

			// When the cooldown ends, the board is refreshed with true. OrderBoardTimeChanged is
			// then raised every tick regardless, so listeners can redraw the timer.
			if (userOrderBoardRecord.RemainCooldownTime <= 0)
			{
				RefreshUserOrderBoard(userOrderBoardRecordObject, true);
			}

			RaiseEvent(OrderBoardTimeChanged, new OrderBoardTimeChangedEventArgs() 
				{
					UserOrderBoardRecordObject = userOrderBoardRecordObject
				}
			);
		}

		/// <summary>
		/// Second counts down to the next log write while SesstionTime counts up. For example, with
		/// a maximum of 60, LogUserActionRecord runs every 60 ticks and Second restarts at 60.
		/// </summary>
		private void UpdateUserActionRecordSecond()
		{
			--UserActionRecordObject.Second;
			++UserActionRecordObject.SesstionTime;

			UpdateSessionTime();

			if (UserActionRecordObject.Second <= 0)
			{
				LogUserActionRecord();
				UserActionRecordObject.Second = UserActionRecordMaxSecond;
			}
		}

		/// <summary>
		/// Call on resume: clearing _gameTimeInited makes the next tick rebase on the current time
		/// instead of replaying the paused interval one second per call.
		/// </summary>
		public void ResumeUpdateProgressElaspedTime()
		{
			_gameTimeInited = false;
			_gameProgressLastEvaluatedGameTime = GameTime.CurrentGameTime;
		}

		/// <summary>
		/// Applies the whole sign-out interval to every timer at once. For example, a sign-out at
		/// 10:00:00 and a return at 10:05:00 give 300 seconds.
		/// </summary>
		public void ResumeUpdateGameTime(DateTime signOut, DateTime now)
		{
			float signOutElapsedTime = (float)(now - signOut).TotalSeconds;

			// A Second still at its maximum is left alone. Otherwise it is reduced and clamped at
			// 0, so the next tick takes it below zero and writes a log.
			if (UserActionRecordObject.Second != UserActionRecordMaxSecond)
			{
				var tmpSecond = (int)(UserActionRecordObject.Second - signOutElapsedTime);

				if (tmpSecond > 0)
				{
					UserActionRecordObject.Second = tmpSecond;
				}
				else
				{
					UserActionRecordObject.Second = 0;
				}
			}
				
			// Tracks time not yet used up by earlier slots of the current structure, so queued
			// recipes can be completed in order.
			var signOutElapsedTimeLeft = signOutElapsedTime;

			int remainCycle = 0;
			int beforeCycle = 0;
			int currentUserStructureId = 0;

			// Slots are processed in list order. The per-structure counters reset only when the
			// structure id changes, so one structure's slots need to be adjacent and in slot
			// order.
			foreach (var userFactorySlotObject in new List<UserFactorySlotObject>(UserFactorySlotObjectList))
			{
				if (currentUserStructureId != userFactorySlotObject.UserStructureId)
				{
					currentUserStructureId = userFactorySlotObject.UserStructureId;
					beforeCycle = 0;
					remainCycle = 0;
				}

				if (userFactorySlotObject.State == ActionConstants.STARTED)
				{
					var userFactorySlot = GetUserFactorySlot(userFactorySlotObject.UserFactorySlotId);
					var tmpRemainCraftTime = (int)(userFactorySlotObject.RemainCraftTime - signOutElapsedTime);
					// The slot's full remaining time is subtracted even when it exceeds the
					// elapsed time, so the leftover can go negative and later WAIT slots then stay
					// queued.
					signOutElapsedTimeLeft -= userFactorySlotObject.RemainCraftTime;

					if (tmpRemainCraftTime > 0)
					{
						userFactorySlotObject.RemainCraftTime = tmpRemainCraftTime;
						userFactorySlot.RemainCraftTime = tmpRemainCraftTime;
					}
					else
					{
						// remainCycle is the slot freed by the finished craft; beforeCycle counts
						// how many slots ahead have emptied.
						remainCycle = userFactorySlot.Slot;
						++beforeCycle;
						FinishCraftAction(userFactorySlotObject, false);
					}
				}
				else if (userFactorySlotObject.State == ActionConstants.WAIT)
				{
					var userFactorySlot = GetUserFactorySlot(userFactorySlotObject.UserFactorySlotId);
					// Trace: with 300 s elapsed and a started slot at 120 s, the slot finishes and
					// 180 s are left. The next WAIT recipe of 100 s gives -80, so it is completed
					// in the freed slot and 80 s are left. A further 100 s recipe gives 20, so it
					// is only moved forward.
					var waitRemainCraftTime = (int)(userFactorySlotObject.ItemCraftRecipeObject.CraftPeriod - signOutElapsedTimeLeft);

					// The waiting recipe could have finished within the leftover time. It is
					// copied into the freed slot, finished there, and its own slot is emptied and
					// becomes the new freed slot.
					if (remainCycle > 0 && waitRemainCraftTime < 0)
					{
						var tmpUserFactorySlotObject = GetUserFactorySlotObject(userFactorySlot.UserStructureId, remainCycle);
						var tmpUserFactorySlot = GetUserFactorySlot(tmpUserFactorySlotObject.UserFactorySlotId);
						tmpUserFactorySlot.ItemCraftRecipeId = userFactorySlot.ItemCraftRecipeId;
						tmpUserFactorySlot.State = ActionConstants.STARTED;

						if (waitRemainCraftTime < 0)
						{
							FinishCraftAction(tmpUserFactorySlotObject, false);
							signOutElapsedTimeLeft -= userFactorySlotObject.ItemCraftRecipeObject.CraftPeriod;
							remainCycle = userFactorySlot.Slot;
							++beforeCycle;
							userFactorySlot.ItemCraftRecipeId = 0;
							userFactorySlot.State = ActionConstants.EMPTY;
							userFactorySlot.Save();
						}

						UpdateUserFactorySlotObject(userFactorySlot);
					}
					else if (remainCycle != 0)
					{
						// The recipe did not finish, so it moves forward by the number of emptied
						// slots. For example, slot 3 minus 2 lands in slot 1.
						var tmpSlot = userFactorySlot.Slot - beforeCycle;
						var tmpUserFactorySlotObject = GetUserFactorySlotObject(userFactorySlot.UserStructureId, tmpSlot);
						var tmpUserFactorySlot = GetUserFactorySlot(tmpUserFactorySlotObject.UserFactorySlotId);
						tmpUserFactorySlot.ItemCraftRecipeId = userFactorySlot.ItemCraftRecipeId;
						
						// A recipe landing in the first slot starts with the recipe's full
						// CraftPeriod, and its structure is marked as crafting. Later slots stay
						// queued as WAIT.
						if (tmpSlot == 1)
						{
							tmpUserFactorySlot.State = ActionConstants.STARTED;
							tmpUserFactorySlot.RemainCraftTime = userFactorySlotObject.ItemCraftRecipeObject.CraftPeriod;

							var tmpUserStructureObject = GetUserStructureObject(userFactorySlot.UserStructureId, 0);
							tmpUserStructureObject.IsCrafting = true;
						}
						else
						{
							tmpUserFactorySlot.State = ActionConstants.WAIT;
						}

						tmpUserFactorySlot.Save();

						userFactorySlot.ItemCraftRecipeId = 0;
						userFactorySlot.State = ActionConstants.EMPTY;
						userFactorySlot.Save();
						UpdateUserFactorySlotObject(tmpUserFactorySlot);
						UpdateUserFactorySlotObject(userFactorySlot);
					}
				}
				else if (userFactorySlotObject.Slot == 1 
					&& userFactorySlotObject.State == ActionConstants.EMPTY 
					&& userFactorySlotObject.RemainCraftTime > 0)
				{
					++beforeCycle;
					remainCycle = userFactorySlotObject.Slot;
				}
			}

			// Structures whose time runs out are zeroed and passed to
			// UpdateUserStructureObjectAction, which skips its decrement and finishes the action.
			foreach (var userStructureObject in new List<UserStructureObject>(UserStructureObjectList))
			{
				if (userStructureObject.RemainActionTime > 0)
				{
					var userStructure = GetUserStructure(userStructureObject.UserStructureId);
					var tmpRemainTime = (int)(userStructureObject.RemainActionTime - signOutElapsedTime);

					if (tmpRemainTime > 0)
					{
						userStructureObject.RemainActionTime = tmpRemainTime;
						userStructure.RemainActionTime = tmpRemainTime;
						// ResumeGameRefreshTime flags structures whose timers were shortened but
						// are still running.
						userStructureObject.ResumeGameRefreshTime = true;
					}
					else
					{
						userStructureObject.RemainActionTime = 0;
						userStructure.RemainActionTime = 0;
						userStructure.Save();
						UpdateUserStructureObjectAction(userStructureObject);
					}
				}
			}

			foreach (var record in new List<UserOrderBoardRecordObject>(UserOrderBoardRecordObjectList))
			{
				if (record.RemainCooldownTime > 0)
				{
					var userOrderBoardRecord = GetUserOrderBoardRecord(record.UserOrderBoardRecordId);
					// The new time comes from the row's cooldown; at zero,
					// UpdateUserOrderBoardRecordObject rebuilds the in-memory record from the
					// saved row.
					var tmpRemainTime = (int)(userOrderBoardRecord.RemainCooldownTime - signOutElapsedTime);

					if (tmpRemainTime > 0)
					{
						record.RemainCooldownTime = tmpRemainTime;
						userOrderBoardRecord.RemainCooldownTime = tmpRemainTime;
					}
					else
					{
						record.RemainCooldownTime = 0;
						userOrderBoardRecord.RemainCooldownTime = 0;
						userOrderBoardRecord.Save();
						UpdateUserOrderBoardRecordObject(userOrderBoardRecord);
					}
				}
			}

			foreach (var record in new List<UserFetcherObject>(UserFetcherObjectList))
			{
				if (record.RemainActionTime > 0)
				{
					var userFetcher = GetUserFetcher(record.UserFetcherId);
					// Fetchers are handled like order board records: the remaining time is
					// shortened, or zeroed and the object refreshed from the row.
					var tmpRemainTime = (int)(userFetcher.RemainActionTime - signOutElapsedTime);

					if (tmpRemainTime > 0)
					{
						record.RemainActionTime = tmpRemainTime;
						userFetcher.RemainActionTime = tmpRemainTime;
					}
					else
					{
						record.RemainActionTime = 0;
						userFetcher.RemainActionTime = 0;
						userFetcher.Save();
						UpdateUserFetcherObject(userFetcher);
					}
				}
			}
				
			foreach (var record in new List<UserSpecialWineSlotObject>(UserSpecialWineSlotObjectList))
			{
				if (record.RemainCraftTime > 0)
				{
					var userSpecialWineSlot = GetUserSpecialWineSlot(record.UserStructureId);
					// Special wine slots are handled the same way: a finished slot is zeroed and
					// refreshed through UpdateUserSpecialWineSlotObject with 0.
					var tmpRemainTime = (int)(userSpecialWineSlot.RemainCraftTime - signOutElapsedTime);

					if (tmpRemainTime > 0)
					{
						userSpecialWineSlot.RemainCraftTime = tmpRemainTime;
						record.RemainCraftTime = tmpRemainTime;
					}
					else
					{
						userSpecialWineSlot.RemainCraftTime = 0;
						record.RemainCraftTime = 0;
						userSpecialWineSlot.Save();
						UpdateUserSpecialWineSlotObject(userSpecialWineSlot, 0);
					}
				}
			}

			foreach (var record in new List<UserAchievementObject>(UserAchievementObjectList))
			{
				// Only achievements with a Period are adjusted. The extra
				// UpdateUserAchievementRemainTime call removes one more second. For example, 50
				// left with 20 elapsed becomes 30 and then 29; with 60 elapsed it becomes 0, then
				// -1, and the achievement completes.
				if (record.Period > 0)
				{
					var tmpRemainTime = (int)(record.RemainTime - signOutElapsedTime);

					if (tmpRemainTime > 0)
					{
						record.RemainTime = tmpRemainTime;
						record.IsCountDown = true;
					}
					else
					{
						record.RemainTime = 0;
					}

					UpdateUserAchievementRemainTime(record);
				}
			}

			// Only pets are caught up here; guest timers are not adjusted for the absence.
			foreach (var userCharacter in new List<UserCharacterObject>(UserCharacterObjectList.Where(x => x.CharacterType == CharacterConstants.PET)))
			{
				if (userCharacter.RemainRefreshTime > 0)
				{
					var tmpUserCharacter = GetUserCharacter(userCharacter.UserCharacterId);
					var tmpRemainTime = (int)(tmpUserCharacter.RemainRefreshTime - signOutElapsedTime);

					if (tmpRemainTime > 0)
					{
						userCharacter.RemainRefreshTime = tmpRemainTime;
						tmpUserCharacter.RemainRefreshTime = tmpRemainTime;
					}
					else 
					{
						userCharacter.DesireServingSpotState = DesireServingSpotStateConstants.PRESENT;
						userCharacter.RemainRefreshTime = 0;
						tmpUserCharacter.DesireServingSpotState = DesireServingSpotStateConstants.PRESENT;
						tmpUserCharacter.RemainRefreshTime = 0;
						tmpUserCharacter.Save();
					}
				}
			}

			var userVehicle = GetUserVehicleObject(VehicleConstants.BUS);

			if (userVehicle != null && userVehicle.Unlocked)
			{
				var tmpUserVehicle = GetUserVehicle(userVehicle.VehicleId);
				var tmpRemainCooldownTime = (int)(userVehicle.RemainCooldownTime - signOutElapsedTime);

				if (tmpRemainCooldownTime > 0)
				{
					tmpUserVehicle.RemainCooldownTime = tmpRemainCooldownTime;
					userVehicle.RemainCooldownTime = tmpRemainCooldownTime;
				}
				else 
				{
					// An expired cooldown is set to 1 rather than 0, so the next tick brings it to
					// zero, raises a single VehicleSpawned and restarts at SpawnPeriod, however
					// long the absence was.
					tmpUserVehicle.RemainCooldownTime = 1;
					tmpUserVehicle.Save();
					userVehicle.RemainCooldownTime = 1;
				}
			}
		}

		/// <summary>
		/// Runs inside TryRunInTransaction and resets characters to IDLE when their action no
		/// longer matches a structure spot.
		/// </summary>
		public void CheckIncorrectUserCharacterAction()
		{
			TryRunInTransaction(() => 
				{
					foreach (var userCharacter in UserCharacterObjectList)
					{
						lock (userCharacter.UpdateLock)
						{
						if (userCharacter.CharacterType == CharacterConstants.WORKER)
						{
							// A working worker is reset if its structure is missing or IDLE, or if
							// the spot found for it is missing or held by another character.
							if (userCharacter.ActionType != ActionConstants.IDLE && userCharacter.ActionType != ActionConstants.LEAVE)
							{
								var userStructure = GetUserStructure(userCharacter.ActionUserStructureId);
								var userStructureSpot = GetUserStructureSpot(userCharacter.UserCharacterId);

								if (userStructure == null ||
									userStructure.ActionType == ActionConstants.IDLE ||
									userStructureSpot == null ||
									userStructureSpot.UserCharacterId != userCharacter.UserCharacterId
								)
								{
									var tmpUserCharacter = GetUserCharacter(userCharacter.UserCharacterId);
									tmpUserCharacter.ActionType = ActionConstants.IDLE;
									tmpUserCharacter.ActionUserStructureId = 0;
									
									tmpUserCharacter.Save();

									userCharacter.ActionType = ActionConstants.IDLE;
									userCharacter.ActionUserStructureId = 0;
								}
							}
						}
						else if (userCharacter.CharacterType == CharacterConstants.GUEST || userCharacter.CharacterType == CharacterConstants.UNIQUE_GUEST)
						{
							// Guests are checked only while ordering or serving, and only against
							// their spot, not the structure's state.
							if (userCharacter.ActionType == ActionConstants.ORDER || userCharacter.ActionType == ActionConstants.SERVE)
							{
								var userStructureSpot = GetUserStructureSpot(userCharacter.UserCharacterId);

								if (userStructureSpot == null || userStructureSpot.UserCharacterId != userCharacter.UserCharacterId)
								{
									var tmpUserCharacter = GetUserCharacter(userCharacter.UserCharacterId);
									tmpUserCharacter.ActionType = ActionConstants.IDLE;
									tmpUserCharacter.ActionUserStructureId = 0;
									tmpUserCharacter.Save();
									userCharacter.ActionType = ActionConstants.IDLE;
									userCharacter.ActionUserStructureId = 0;

								}
							}
						}
						}
					}
				}
			);
		}
	}
}
