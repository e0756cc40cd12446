using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Cirrious.CrossCore;
using EvdaFen.Data;
using BrineTor.Models.DB;


public class Database : EvdaFen.Data.SQLiteDatabaseManager
{
	#region implemented abstract members of SQLiteDatabaseManager

	protected override SQLite.ISQLiteConnection CreateConnection (string path)
	{

		var conn = new SQLite.SQLiteConnection(path, SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.FullMutex, false);
		var pragmaCompileOptions = conn.Query("PRAGMA compile_options");
		var pragmaSynchronous = conn.Query("PRAGMA synchronous");
		var pragmaReadUncommitted = conn.Query("PRAGMA read_uncommitted");
		var pragmaJournalMode = conn.Query("PRAGMA journal_mode");
		Mvx.TaggedTrace(GetType().Name, "PRAGMA compile_options = " + String.Join(", ", pragmaCompileOptions.Select(x=>(string)x[0]).ToArray()));
		Mvx.TaggedTrace(GetType().Name, "PRAGMA synchronous = " + ((int)pragmaSynchronous.FirstOrDefault()[0]));
		Mvx.TaggedTrace(GetType().Name, "PRAGMA read_uncommitted = " + ((int)pragmaReadUncommitted.FirstOrDefault()[0]));
		Mvx.TaggedTrace(GetType().Name, "PRAGMA journal_mode = " + ((string)pragmaJournalMode.FirstOrDefault()[0]));

		return conn;
	}

	/// <summary>
	/// previousVersion is read as three parts (top, mid, bottom), so it must hold at least three
	/// entries. Any exception is logged and rolled back rather than rethrown, so callers see no
	/// failure.
	/// </summary>
	public override void Upgrade (IList<int> previousVersion)
	{
		Mvx.TaggedTrace(GetType().Name, "Database Upgrade");
		this.Connection.BeginTransaction();
		try{
			var topVer = previousVersion[0];
			var midVer = previousVersion[1];
			var botVer = previousVersion[2];
			// Tables are created before the version checks so that the migration queries below can
			// read them.
			this.Connection.CreateTable<UserData>();
			this.Connection.CreateTable<UserCurrency>();
			this.Connection.CreateTable<UserTileGroup>();
			this.Connection.CreateTable<UserStructure>();
			this.Connection.CreateTable<UserStructureSpot>();
			this.Connection.CreateTable<UserFactorySlot>();
			this.Connection.CreateTable<UserItem>();
			this.Connection.CreateTable<UserFactoryItem>();
			this.Connection.CreateTable<UserDropChanceZone>();
			this.Connection.CreateTable<UserCharacter>();
			this.Connection.CreateTable<UserQuest>();
			this.Connection.CreateTable<UserQuestStructureTask>();
			this.Connection.CreateTable<UserQuestItemTask>();
			this.Connection.CreateTable<UserQuestTileGroupTask>();
			this.Connection.CreateTable<UserActionRecord>();
			this.Connection.CreateTable<UserAdventureSlot>();
			this.Connection.CreateTable<UserAchievement>();
			this.Connection.CreateTable<UserKeyValue>();
			this.Connection.CreateTable<UserItemOrderSequence>();
			this.Connection.CreateTable<UserOrderBoardRecord>();

			//Global Sequence
			if (topVer == 0 && midVer != 0)
			{
				if (topVer == 0 && midVer <= 4)
				{
					// Each order type gets a sequence row with a count of 99999.
					Connection.Insert(new UserItemOrderSequence { OrderType = "guest", Count = 99999 });
					Connection.Insert(new UserItemOrderSequence { OrderType = "train", Count = 99999 });
					Connection.Insert(new UserItemOrderSequence { OrderType = "order_board", Count = 99999 });
				}

				if (topVer == 0 && midVer <= 6)
				{
					// For a slot that holds an item but no recipe and is started or waiting, the
					// recipe is found by item and the slot structure's StructureId. Every slot
					// with an item then has ItemId cleared. First throws if no match exists, which
					// rolls back the whole upgrade.
					var factorySlots = Connection.Table<UserFactorySlot>().ToArray();
					var allCraftRecipes = Connection.Table<ItemCraftRecipe>().ToArray();
					var structures = Connection.Table<UserStructure>().ToArray();
					foreach (var userFactorySlot in factorySlots)
					{
						if (userFactorySlot.ItemId > 0)
						{
							if (userFactorySlot.ItemCraftRecipeId == 0)
							{
								if (userFactorySlot.State == "started" || userFactorySlot.State == "wait")
								{
									var userStructure = structures.First(x => x.UserStructureId == userFactorySlot.UserStructureId);
									userFactorySlot.ItemCraftRecipeId = allCraftRecipes.First(x => x.ItemId == userFactorySlot.ItemId && x.StructureId == userStructure.StructureId).ItemCraftRecipeId;
								}
							}
							userFactorySlot.ItemId = 0;
							Connection.Update(userFactorySlot);
						}
					}
				}

				if (topVer == 0 && midVer <= 7)
				{
					// All order board records and their items are removed for saves up to 0.7.
					var orderRecords = Connection.Table<UserOrderBoardRecord>().ToArray();
					var orderItems = Connection.Table<UserOrderBoardItem>().ToArray();
					foreach (var orderRecord in orderRecords)
					{
						orderRecord.Remove();
					}
					foreach (var orderItem in orderItems)
					{
						orderItem.Remove();
					}
				}


				if(midVer <= 8)
				{
					// botVer is tested on its own here, so 0.5.1 qualifies as well as 0.8.1. Slot
					// 1 with a recipe is forced to "started".
					if(botVer <= 2)
					{
						var factorySlots = Connection.Table<UserFactorySlot>().ToArray();
						foreach (var userFactorySlot in factorySlots)
						{
							if(userFactorySlot.Slot == 1 && userFactorySlot.ItemCraftRecipeId != 0 && userFactorySlot.State!="started"){
								userFactorySlot.State = "started";
								userFactorySlot.Save();
							}
						}
					}

					var orderRecords = Connection.Table<UserOrderBoardRecord>().ToArray();
					var orderItems = Connection.Table<UserOrderBoardItem>().ToArray();
					var list = new List<int>();

					// Indexes 1 to 9 form the free list. A record whose index is already taken or
					// outside that range becomes a duplicate. For example, indexes 1, 2, 2, 5
					// leave {3,4,6,7,8,9}, and the second 2 is moved to 3.
					for (var i = 1; i <= 9; i++)
					{
						list.Add(i);
					}

					var duplicateOrders = new List<UserOrderBoardRecord>();
					foreach (var record in orderRecords)
					{
						if (list.Contains(record.Index))
						{
							list.Remove(record.Index);
						}
						else
						{
							duplicateOrders.Add(record);
						}
					}


					if (duplicateOrders.Count > 0)
					{
						for (var i = 0; i < list.Count; i++)
						{
							if (duplicateOrders.Count > 0)
							{
								duplicateOrders[0].Index = list[i];
								duplicateOrders[0].Save();
								duplicateOrders.Remove(duplicateOrders[0]);
							}
						}

						// Duplicates left over after all free indexes are used are deleted along
						// with their order items.
						if (duplicateOrders.Count > 0)
						{
							foreach (var record in duplicateOrders)
							{
								foreach (var orderItem in orderItems.Where(x => x.UserOrderBoardRecordId == record.UserOrderBoardRecordId))
								{
									orderItem.Remove();
								}
								record.Remove();
							}
						}
					}
				}


				//character limit
				if (midVer <= 11)
				{
					// Guest characters are counted in table order. Guests placed on a structure
					// spot always count and are kept. An unplaced guest is removed once the count
					// exceeds the capacity. With a capacity of 3, four unplaced guests are kept
					// and the fifth is removed.
					var userCharacters = Connection.Table<UserCharacter>().ToList();
					var structureSpots = Connection.Table<UserStructureSpot>().ToList();
					var characters = Connection.Table<Character>().Where(x => x.CharacterType == "guest").ToList();
					var ratings = Connection.Table<StructureRating>().ToList();
					var ustructures = Connection.Table<UserStructure>().ToList();
					var structures = Connection.Table<Structure>().ToList();
					var busStop = structures.First(x => x.StructureType == "vehicle_stop");
					var userVechileStop = ustructures.First(x => x.StructureId == busStop.StructureId);
					// Capacity is ResortCapacity for the user's vehicle stop at its current
					// rating.
					var limit = ratings.First(x => x.StructureId == userVechileStop.StructureId && x.Rating == userVechileStop.Rating).ResortCapacity;
					var index = 0;

					foreach (var userCharacter in userCharacters.ToList())
					{
						if (characters.Any(x => x.CharacterId == userCharacter.CharacterId))
						{
							if (structureSpots.Any(x => x.UserCharacterId == userCharacter.UserCharacterId))
							{
								index++;
								continue;
							}
							if (index > limit)
							{
								userCharacter.Remove();
								continue;
							}

							index++;
						}
					}

				}
						
			}

			// Commit is reached only if every step above succeeded.
			Connection.Commit();
		}
		catch(Exception ex){
			Mvx.TaggedError(GetType().Name, "Database Upgrade error: {0}", ex.Message, ex);
			// Rollback undoes everything since BeginTransaction, including the tables created
			// above.
			Connection.Rollback();
		}
	}

	#endregion

}
