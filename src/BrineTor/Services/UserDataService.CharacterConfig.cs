/*
 * Handles the adventure lifecycle of a user-owned structure and exposes cached master data for
 * spot animations, speech bubbles and characters. Starting an adventure counts the structure's
 * filled slots, looks up the matching adventure config, and writes its cooldown to both the stored
 * structure record and the view object. Finishing sets both back to idle and raises
 * UserAdventureUpdated, and collecting runs the per-slot reward handling. The master-data lists
 * are read from SQLite tables on first access and kept in backing fields, and typed views filter
 * those cached lists. Bubble builders pick random lines from the order-board bubbles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Plugins.Messenger;
using EvdaFen.Data;
using BrineTor.Models;
using BrineTor.Models.DB;
using SQLite;
using UnityEngine;

namespace BrineTor.Services
{
	public partial class UserDataService : MvxMainThreadDispatchingObject
	{
		/// <summary>
		/// アドベンチャー開始する
		/// </summary>
		/// <param name="userStructureObject">ユーザーが所有する構造物</param>
		private void StartAdventureAction(UserStructureObject userStructureObject)
		{
			//	ユーザーが保有する構造物のアドベンチャー動作中のスロットリスト
			var userAdventureSlots = UserAdventureSlotList.Where(x => x.UserStructureId == userStructureObject.UserStructureId);

			//	ユーザーが保有する構造物のアドベンチャー動作中のスロットオブジェクトリスト
			var userAdventureSlotObjects = UserAdventureSlotObjectList.Where(x => x.UserStructureId == userStructureObject.UserStructureId);

			//	ユーザーが保有する構造物のアドベンチャー動作中のスロットオブジェクトリストの内、アイテムが入っているリストの数
			var totalItemCount = UserAdventureSlotObjectList.Where(x => x.UserItemObject != null && x.UserStructureId == userStructureObject.UserStructureId).Count();

			//	ユーザーが保有する構造物を引く
			var userStructure = this.GetUserStructure(userStructureObject.UserStructureId);

			//	UserStructureId(RecipeId)から、アドベンチャーセッティングを引く
			var adventureConfig = this.AdventureConfigList.FirstOrDefault(x => x.StructureId == userStructureObject.StructureId && x.TotalItemCount == totalItemCount);

			//	この構造物がアドベンチャー動作中である事を更新する
			userStructure.ActionType = "adventure";

			//	クールタイムを生成する
			var totalActionTime = userStructure.TotalActionTime = adventureConfig.CooldownPeriod;
			// The config row must match both the structure and the number of filled slots, so a
			// structure with 3 filled slots uses the row whose TotalItemCount is 3. The countdown
			// starts full, with remaining time equal to the total.
			userStructure.RemainActionTime = totalActionTime;
			//	保存する
			userStructure.Save();

			//	クールタイムを表示用ビューモデルに入れる
			userStructureObject.ActionType = "adventure";
			// The view object gets the same values as the saved record, so the display shows the
			// new cooldown without reloading. The rush gem cost is computed from the full
			// cooldown.
			userStructureObject.RemainActionTime = userStructureObject.TotalActionTime = adventureConfig.CooldownPeriod;
			userStructureObject.RushGem = GetRushGem(userStructureObject.RemainActionTime);
		}

		/// <summary>
		/// アドベンチャー終了した時の処理
		/// </summary>
		/// <param name="userStructureObject">User structure object.</param>
		public void FinishAdventure(UserStructureObject userStructureObject)
		{
			//	アドベンチャータイムを0にする
			userStructureObject.RemainActionTime = 0;

			//	ユーザーが所有する構造物をidleに戻す
			userStructureObject.ActionType = "idle";

			//	ユーザーが持つ構造物データベースのアップデートを行う
			var userStructure = this.GetUserStructure(userStructureObject.UserStructureId);
			// The view object is updated before the record is loaded by id and saved. The event is
			// raised last, so listeners see the idle state and zero remaining time.
			userStructure.ActionType = "idle";
			userStructure.Save();

			//	ビューモデルに更新通知を出す
			this.RaiseEvent(this.UserAdventureUpdated, new AdventureItemUpdatedEventArgs { UserStructureObject = userStructureObject });
		}

		/// <summary>
		/// アドベンチャー終了後、Collectを押したらやる
		/// </summary>
		/// <param name="userStructureObject">アドベンチャー終了した構造物</param>
		public void CollectedAllAdventureRewards(UserStructureObject userStructureObject)
		{
			//	ユーザーが所有する構造物のアドベンチャースロットリストを取ってきて、
			foreach (var userAdventureSlotItem in this.GetUserAdventureSlotObjectList(userStructureObject))
			{
				//	アドベンチャー後アイテムを回収したらやる処理
				this.AfterCollectionAdventureRewardAction(userAdventureSlotItem);
			}
		}

		/// <summary>
		/// アドベンチャーをラッシュする
		/// </summary>
		/// <param name="userStructureObject">User structure object.</param>
		public void RushAdventure(UserStructureObject userStructureObject)
		{
			// Only the view object's remaining time changes, and it is set to 1 rather than 0. The
			// stored record and ActionType are not touched here.
			userStructureObject.RemainActionTime = 1;
		}

		/// <summary>
		/// Returns the StructureId of the first reward-chance row listing this item. It returns 0
		/// when no row lists the item.
		/// </summary>
		public int GetStructureIdForAdventureItem(int itemId)
		{
			var reward = AdventureRewardChanceList.FirstOrDefault(x => x.ItemId == itemId);
			if (reward != null)
				return reward.StructureId;
			return 0;
		}

		[Preload]
		public IEnumerable<SpotAnimation> SpotAnimationList
		{
			// The first read loads the whole SpotAnimation table into a list. Later reads reuse
			// the cached list.
			get { return _SpotAnimationList ?? (_SpotAnimationList = Connection.Table<SpotAnimation>().ToList()); }
		}

		public SpotAnimation GetSpotAnimation(int spotAnimationId)
		{
			// First throws InvalidOperationException when no row has this id.
			return SpotAnimationList.First(x => x.SpotAnimationId == spotAnimationId);
		}

		SpotAnimationObject GetSpotAnimationObject(SpotAnimation spotAnimation)
		{
			var value = new SpotAnimationObject
			{
				SpotAnimationId = spotAnimation.SpotAnimationId,
				StructureId = spotAnimation.StructureId,
				SpotInfo = spotAnimation.SpotInfo,
				Attachment = spotAnimation.Attachment,
				BoneName = spotAnimation.BoneName,
			};
			return value;
		}

		public List<SpotAnimationObject> GetSpotAnimationObjectList(int structureId, string spotInfo)
		{
			// Filters on both structure id and spot info, and copies each match into a new object.
			// It returns an empty list when nothing matches.
			return SpotAnimationList.Where(x => x.StructureId == structureId && x.SpotInfo == spotInfo).Select(x => GetSpotAnimationObject(x)).ToList();
		}


		[Preload]
		public IEnumerable<Bubble> BubbleList
		{
			get
			{
				// Rows from three bubble tables are each filtered by their BubbleType string, cast
				// to the shared Bubble base and merged. Union drops entries the default equality
				// comparer treats as equal. The result is cached on first read.
				return _BubbleList ?? (_BubbleList = Connection.Table<FetcherBubble>().Where(x => x.BubbleType == "fetcher_bubble")
				 .Cast<Bubble>().Union(Connection.Table<OrderBoardBubble>().Where(x => x.BubbleType == "order_board_bubble")
				 .Cast<Bubble>()).Union(Connection.Table<SpecialWineDealerBubble>().Where(x => x.BubbleType == "special_wine_dealer_bubble").Cast<Bubble>()).ToList());
			}
		}

		public IEnumerable<FetcherBubble> FetcherBubbleList
		{
			get
			{
				// These typed views re-filter the cached list on every enumeration. They are not
				// cached themselves.
				return BubbleList.Where(x => x is FetcherBubble).Select(x => x as FetcherBubble);
			}
		}

		public IEnumerable<OrderBoardBubble> OrderBoardBubbleList
		{
			get
			{
				return BubbleList.Where(x => x is OrderBoardBubble).Select(x => x as OrderBoardBubble);
			}
		}

		public IEnumerable<SpecialWineDealerBubble> SpecialWineDealerBubbleList
		{
			get
			{
				return BubbleList.Where(x => x is SpecialWineDealerBubble).Select(x => x as SpecialWineDealerBubble);
			}
		}

		/// <summary>
		/// Character and animation ids default to 0 when not given.
		/// </summary>
		public BubbleObject CreateBubbleObject(string bubbleText, int characterId = 0, int faceAnimationId = 0, int bodyAnimationId = 0)
		{
			var value = new BubbleObject
			{
				BubbleText = bubbleText,
				FaceAnimationId = faceAnimationId,
				BodyAnimationId = bodyAnimationId,
				CharacterId = characterId,
			};
			return value;
		}

		public BubbleObject CreateOrderBoardBubbleObject(int orderBoardGuestId, UserItemObject userItemObject)
		{
			// Order-board bubble lines are split by TextType. A random "bubble" line is always
			// chosen, and an "event" line is chosen only if any exist.
			var bubbleList = OrderBoardBubbleList.Where(x => x.TextType == "bubble").ToList();
			var eventList = OrderBoardBubbleList.Where(x => x.TextType == "event").ToList();
			var bubble = bubbleList[Random.Next(0, bubbleList.Count)];
			// The text starts with the order-board character's name. The bubble line is appended
			// only when it contains the [ITEMNAME] placeholder, which is replaced by the
			// lower-cased item name. For example, a character named "Guest", the line "wants
			// [ITEMNAME]" and the item "Red Wine" give "Guest wants red wine".
			var text = GetOrderBoardCharacter(orderBoardGuestId).CharacterName;
			var characterId = bubble.CharacterId;
			var faceAnimationId = 0;
			var bodyAnimationId = 0;
			if (bubble.Text.Contains("[ITEMNAME]"))
			{
				text = string.Format("{0} {1}", text, bubble.Text.Replace("[ITEMNAME]", userItemObject.ItemName.ToLower()));
			}
			// The event line is appended after the bubble text. CharacterId still comes from the
			// first chosen bubble, and both animation ids stay 0.
			if(eventList.Count > 0)
			{
				bubble = eventList[Random.Next(0, eventList.Count)];
				text = string.Format("{0} {1}", text, bubble.Text);
			}
			return CreateBubbleObject(text, characterId, faceAnimationId, bodyAnimationId);
		}

		/// <summary>
		/// Occurs when character bought.
		/// </summary>
		public EventObject<CharacterBoughtEventArgs> CharacterBought
		{
			// The event object is created on first access and reused after that.
			get { return _CharacterBought ?? (_CharacterBought = new EventObject<CharacterBoughtEventArgs>()); }
		}

		/// <summary>
		/// キャラクターの動作パターンが1つのみの為、winにもgambleにも適用できる
		/// </summary>
		/// <value>The user character action finished.</value>
		public EventObject<UserCharacterActionFinishedEventArgs> UserCharacterActionFinished
		{
			get { return _UserCharacterActionFinished ?? (_UserCharacterActionFinished = new EventObject<UserCharacterActionFinishedEventArgs>()); }
		}

		[Preload]
		protected IEnumerable<Character> CharacterList
		{
			get
			{
				// Rows from six character tables are each filtered by their CharacterType string
				// and merged into one cached list of the Character base type.
				return _CharacterList ?? (_CharacterList = Connection.Table<Guest>().Where(x => x.CharacterType == "guest").Cast<Character>()
				.Union(Connection.Table<UniqueGuest>().Where(x => x.CharacterType == "unique_guest").Cast<Character>())
				.Union(Connection.Table<Worker>().Where(x => x.CharacterType == "worker").Cast<Character>())
				.Union(Connection.Table<Pet>().Where(x => x.CharacterType == "pet").Cast<Character>())
				.Union(Connection.Table<SpecialWineDealer>().Where(x => x.CharacterType == "special_wine_dealer").Cast<Character>())
				.Union(Connection.Table<OtherCharacter>().Where(x => x.CharacterType == "other_character").Cast<Character>()).ToList());
			}
		}

		protected IEnumerable<Guest> GuestList
		{
			get
			{
				// Typed view that picks Guest instances from the cached character list on each
				// enumeration.
				return CharacterList.Where(x => x is Guest).Select(x => x as Guest);
			}
		}

		protected IEnumerable<UniqueGuest> UniqueGuestList
		{
			get
			{
				return CharacterList.Where(x => x is UniqueGuest).Select(x => x as UniqueGuest);
			}
		}

		protected IEnumerable<Worker> WorkerList
		{
			get
			{
				return CharacterList.Where(x => x is Worker).Select(x => x as Worker);
			}
		}

		protected IEnumerable<Pet> PetList
		{
			get
			{
				return CharacterList.Where(x => x is Pet).Select(x => x as Pet);
			}
		}

		protected Character GetCharacter(int characterId)
		{
			// Returns null when no character has this id.
			return CharacterList.FirstOrDefault(x => x.CharacterId == characterId);
		}

		protected Character GetCharacter(string characterName)
		{
			// Returns the first character with this name, or null if there is none.
			return CharacterList.FirstOrDefault(x => x.CharacterName == characterName);
		}

		protected OrderBoardCharacter GetOrderBoardCharacter(int orderBoardCharacterId)
		{
			// Throws when the id is missing, so CreateOrderBoardBubbleObject needs a valid guest
			// id.
			return OrderBoardCharacterList.First(x => x.OrderBoardCharacterId == orderBoardCharacterId);
		}

		[Preload]
		protected IEnumerable<OrderBoardCharacter> OrderBoardCharacterList
		{
			get
			{
				// The order-board character table is loaded once and cached in the backing field.
				return _OrderBoardCharacterList ?? (_OrderBoardCharacterList = Connection.Table<OrderBoardCharacter>().ToList());
			}
		}
	}
}
