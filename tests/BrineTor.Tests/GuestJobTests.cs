/*
 * Drives guest and pet jobs through their view models, on a GameRunner set up by the JobTests
 * base. Each test starts a game in a using block, acts by executing commands and ticking time, and
 * asserts on view models. Some tests also assert, after the block, on rows the game saved. Guests
 * prepares what most tests need: a repaired bus stop and a later bus that brings guests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace BrineTor.Tests
{
	public class GuestJobTests : JobTests
	{
		// After the opening's bus: the bus stop mended, then the next bus, with guests.
		private List<GuestViewModel> Guests()
		{
			// The stop has to be repaired and worked on first; the first test shows that a bus
			// arriving at an unrepaired stop brings no guests.
			var stop = game.Structure<VehicleStopViewModel>();
			stop.RepairCommand.Execute(null);
			Work(stop.UserStructureObject);
			// Waits out the bus's cooldown, read from the service, before the next arrival is
			// triggered.
			game.Tick(hud.UserDataService.GetUserVehicleObject("bus").RemainCooldownTime, LongFrame);
			game.BusArrives();
			// Only guest view models are kept from the character list.
			return game.Loaded<UserCharacterListViewModel>().List.OfType<GuestViewModel>().ToList();
		}

		[Fact]
		public void OnlyAtARepairedStopDoesTheBusBringGuestsWhoWantFood()
		{
			using (Start())
			{
				// What a tap on the bus asks first (UserVehicleSource.CanPerformAction): the bus has no train's fetcher.
				Assert.True(game.Loaded<UserVehicleListViewModel>().List.Single(x => x.UserVehicleObject.VehicleType == "bus").CanPerformAction);
				// The opening bus arrives at the unrepaired stop: no guest comes, and the bus
				// leaves the vehicle list.
				game.BusArrives();
				Assert.Empty(game.Loaded<UserCharacterListViewModel>().List.OfType<GuestViewModel>());
				Assert.DoesNotContain(game.Loaded<UserVehicleListViewModel>().List, x => x.UserVehicleObject.VehicleType == "bus");

				// After the repair, the next bus brings two guests. Both are present at the
				// serving spot, and one of them wants berries.
				var guests = Guests();
				Assert.Equal(2, guests.Count);
				Assert.All(guests, x => Assert.Equal("present", x.UserCharacterObject.DesireServingSpotState));
				Assert.Contains(guests, x => x.UserCharacterObject.DesireItemId == Berries);
			}
			// After the game is disposed, both present guests are found in the saved table.
			Assert.Equal(2, game.Saved<int>("SELECT count(*) FROM user_character WHERE desire_serving_spot_state = 'present'"));
		}

		[Fact]
		public void AGuestAtTheServingSpotIsServedItsWishAndPaysForIt()
		{
			using (Start())
			{
				// BusArrives comes first here, as in the first test, so the arrival inside Guests
				// is the second one.
				game.BusArrives();
				var guest = Guests().First(x => x.UserCharacterObject.DesireItemId == Berries);
				var wish = guest.UserCharacterObject;
				// Entering the serving spot turns the guest's action to "order".
				game.Enter(game.Structure<ServingSpotViewModel>().UserStructureObject, guest, Vector3.one);
				Assert.Equal("order", wish.ActionType);

				guest.PerformActionCommand.Execute(null);
				Assert.Same(hud.GuestItemOrderPanelViewModel, hud.SelectedItem);
				// The player has no berries, so serving opens the not-enough-item panel. Buying
				// them completes the serve and uses them up, leaving 0.
				hud.GuestItemOrderPanelViewModel.ServeCommand.Execute(null);
				BuyMissingItems();
				Assert.Equal("served", wish.DesireServingSpotState);
				Assert.Equal(0, Quantity(Berries));
				Assert.Equal("berries", guest.ServeItemName);

				// The expected totals are taken before ServeCommand, which pays the order's coins
				// and xp.
				int coin = hud.UserDataObject.UserCoin + wish.ItemOrderCoin, xp = hud.UserDataObject.UserXp + wish.ItemOrderXp;
				guest.ServeCommand.Execute(null);
				Assert.Equal(coin, hud.UserDataObject.UserCoin);
				Assert.Equal(xp, hud.UserDataObject.UserXp);
				guest.LeaveStructureCommand.Execute(null);
				Assert.Equal("idle", wish.ActionType);
			}
			// One guest row is saved as served.
			Assert.Equal(1, game.Saved<int>("SELECT count(*) FROM user_character WHERE desire_serving_spot_state = 'served'"));
		}

		[Fact]
		public void ARejectedGuestLeavesAndTheServingSpotOpensItsOrdersFromLevelFive()
		{
			using (Start())
			{
				game.BusArrives();
				var guest = Guests().First();
				var spot = game.Structure<ServingSpotViewModel>();
				game.Enter(spot.UserStructureObject, guest, Vector3.one);
				// At the starting level the spot's own orders are locked, so tapping it only shows
				// the unlock text.
				spot.PerformActionCommand.Execute(null);
				Assert.Equal("Unlock at level 5!", spot.EffectPopUpText);

				guest.PerformActionCommand.Execute(null);
				// Rejecting and then leaving marks the guest "rejected" with action "leave".
				hud.GuestItemOrderPanelViewModel.RejectCommand.Execute(null);
				guest.LeaveStructureCommand.Execute(null);
				Assert.Equal("rejected", guest.UserCharacterObject.DesireServingSpotState);
				Assert.Equal("leave", guest.UserCharacterObject.ActionType);
			}
		}

		[Fact]
		public void AJacuzziEventTakesItsItemsAndATapWhenItEndsCollectsItsCoins()
		{
			using (Start())
			{
				// Unlocking land 2 brings in the jacuzzi facility.
				Land(2).PerformActionCommand.Execute(null);
				hud.UnlockTileGroupPanelViewModel.UnlockClickCommand.Execute(null);
				var jacuzzi = game.Structure<FacilityViewModel>();
				jacuzzi.PerformActionCommand.Execute(null);
				var panel = hud.FacilityPanelViewModel;
				Assert.Same(panel, hud.SelectedItem);
				// Spa Night needs level 3, so dropping it only shows a popup and starts nothing.
				panel.DropCommand.Execute(panel.FacilityEventList.Single(x => x.FacilityEventObject.EventName == "Spa Night"));
				Assert.Equal("Need Level 3 To Unlock", hud.EffectPopUpText);

				var party = panel.FacilityEventList.Single(x => x.FacilityEventObject.EventName == "Bubble Party");
				panel.DropCommand.Execute(party);
				// Bubble Party's berries are bought through the panel and spent, and the jacuzzi
				// switches to "event".
				BuyMissingItems();
				Assert.Equal("event", jacuzzi.UserStructureObject.ActionType);
				Assert.Equal(0, Quantity(Berries));
				jacuzzi.PerformActionCommand.Execute(null);
				// A second drop while the event runs is refused with a popup.
				panel.DropCommand.Execute(party);
				Assert.Equal("Event is running", hud.EffectPopUpText);

				game.Tick(60, LongFrame);
				Assert.Equal("idle", jacuzzi.UserStructureObject.ActionType);
				var coin = hud.UserDataObject.UserCoin;
				// Once the 60-second event is over, a single tap collects 50 coins and clears the
				// event.
				jacuzzi.PerformActionCommand.Execute(null);
				Assert.Equal(coin + 50, hud.UserDataObject.UserCoin);
				Assert.Null(jacuzzi.UserStructureObject.FacilityEventObject);
			}
		}

		[Fact]
		public void ABoughtPetInItsHouseIsFedTheCoconutItWants()
		{
			using (Start())
			{
				// The cheats raise xp, gems and items so that the pet house can be built and the
				// pet bought.
				hud.EnableCheat = true;
				hud.XpButtonCommand.Execute(null);
				hud.GemButtonCommand.Execute(null);
				hud.AddItemCommand.Execute(null);
				hud.BuildButtonCommand.Execute(null);
				hud.BuildPanelViewModel.LoadListCommand.Execute(BuildPanelViewModel.BuildSelectType.SpecialPet);
				hud.BuildPanelViewModel.List.Single(x => x.StructureStatusObject != null).PreBuildCommand.Execute(null);
				var house = game.Loaded<UserStructureListViewModel>().List.Single(x => x.UserStructureObject.ActionType == "prebuild");
				house.BuildCommand.Execute(false);
				// Waits out the build time so the house can be tapped.
				game.Tick(house.UserStructureObject.RemainActionTime, LongFrame);
				house.PerformActionCommand.Execute(null);
				var petElement = hud.BuildPanelViewModel.List.Single(x => x.CharacterStatusObject != null);
				petElement.BuyCommand.Execute(null);
				Engine.Step(0.1f);
				// The berries it costs are spent: its element no longer has all its items.
				Assert.False(petElement.IsAllItemBought);

				var pet = game.Loaded<UserCharacterListViewModel>().List.OfType<PetViewModel>().Single();
				Assert.Equal("present", pet.UserCharacterObject.DesireServingSpotState);
				game.Enter(house.UserStructureObject, pet, Vector3.one);
				Assert.True(pet.UserCharacterObject.HasDesireItem);
				pet.PerformActionCommand.Execute(null);
				Assert.Same(hud.PetItemOrderPanelViewModel, hud.SelectedItem);
				hud.PetItemOrderPanelViewModel.ServeCommand.Execute(null);
				Assert.Equal("coconut", pet.ServeItemName);
				pet.ServeCommand.Execute(null);
				// Serving takes the coconut from stock, leaving 4.
				Assert.Equal(4, Quantity(Coconut));
				Assert.Equal("served", pet.UserCharacterObject.DesireServingSpotState);
			}
			// Serving saves a refresh time of 120 on the character row the query selects.
			Assert.Equal(120, game.Saved<int>("SELECT remain_refresh_time FROM user_character WHERE character_id = 7"));
		}
	}
}
