/*
 * Adds upkeep and helper members to UserDataService: a pass that unlinks structure spots from
 * characters no longer assigned there, a pass that copies each pet's desired structure and item
 * onto its user record, a statistic-key builder and sound playback. Both passes run their loops
 * through TryRunInTransaction, save each changed record and copy the change onto the matching
 * in-memory object, so the stored data and the objects agree. Two event-argument types carry an
 * order-board record object and a structure object.
 */
namespace BrineTor.Services
{
    using System;
    using System.Linq;

    using Cirrious.CrossCore.Core;
    using Cirrious.MvvmCross.Plugins.Sound;

    using EvdaFen.Data;

    using BrineTor.Models;
    using BrineTor.Models.DB;
    
    public partial class UserDataService : MvxMainThreadDispatchingObject
    {
        public void CheckIncorrectUserStructureSpot()
        {
            // A spot is unlinked when its character no longer exists or is assigned to a different
            // structure; spots with an id of 0 or below count as empty and are skipped.
            this.TryRunInTransaction(() =>
                {
                    foreach (var userStructureSpot in this.UserStructureSpotList)
                    {
                        if (userStructureSpot.UserCharacterId > 0)
                        {
                            var userCharacter = this.GetUserCharacter(userStructureSpot.UserCharacterId);
                            if (userCharacter == null || (userCharacter.ActionUserStructureId != userStructureSpot.UserStructureId))
                            {
                                // The in-memory spot object is cleared as well as the record, so
                                // the two agree; a missing object is skipped.
                                var userStructureSpotObject = this.GetUserStructureSpotObject(userStructureSpot.UserStructureId, userStructureSpot.Spot);
                                if (userStructureSpotObject != null)
                                {
                                    userStructureSpotObject.UserCharacterObject = null;
                                }

                                userStructureSpot.UserCharacterId = 0;
                                userStructureSpot.Save();
                            }
                        }
                    }
                });
        }
        
        public void UpdatePetDesire()
        {
            this.TryRunInTransaction(() =>
                {
                    foreach (var userCharacterObject in UserCharacterObjectList.Where(x => x.CharacterType == "pet"))
                    {
                        var userCharacter = this.GetUserCharacter(userCharacterObject.UserCharacterId);
                        var pet = this.GetCharacter(userCharacterObject.CharacterId) as Pet;
                        userCharacter.DesireServingSpotId = pet.DesireStructureId;
                        // With RemainRefreshTime at 0 the desire is shown as "present", otherwise
                        // as "served"; the quantity is always reset to 1.
                        userCharacter.DesireServingSpotState = userCharacter.RemainRefreshTime == 0 ? "present" : "served";
                        userCharacter.DesireItemId = pet.DesireItemId;
                        userCharacter.DesireItemQuantity = 1;
                        userCharacter.Save();

                        // Copying the saved values back onto the in-memory object keeps both in
                        // step without reloading.
                        userCharacterObject.DesireServingSpotId = userCharacter.DesireServingSpotId;
                        userCharacterObject.DesireServingSpotState = userCharacter.DesireServingSpotState;
                        userCharacterObject.DesireItemId = userCharacter.DesireItemId;
                        userCharacterObject.DesireItemQuantity = userCharacter.DesireItemQuantity;
                    }
                });
        }

        public string GetStatisticName(string gameSystem, string objectName)
        {
            // For example "quest" and "q1" give "quest@q1".
            return string.Format("{0}@{1}", gameSystem, objectName);
        }

        public void PlayAudio(string audioID)
        {
            if (this.IMvxSound == null) return;
            switch (audioID)
            {
                case "sfx_drop_expansion":
                case "sfx_item_purchased":
                case "sfx_quest_completed":
                    // For these effects the music is lowered to 90% around the Play call and then
                    // restored, so a volume of 0.5 becomes 0.45 and returns to 0.5.
                    float tempMusicVolume = this.IMvxSound.MusicVolume;
                    this.IMvxSound.MusicVolume *= 0.90f;
                    this.IMvxSound.Play(audioID);
                    this.IMvxSound.MusicVolume = tempMusicVolume;
                    break;

                default:
                    this.IMvxSound.Play(audioID);
                    break;
            }
        }

        public class OrderBoardTimeChangedEventArgs : EventArgs
        {
            public UserOrderBoardRecordObject UserOrderBoardRecordObject { get; set; }
        }

    }
}

/// <summary>
/// Declared outside the namespace, so it is referred to without the BrineTor.Services prefix.
/// </summary>
public class AdventureItemUpdatedEventArgs : System.EventArgs
{
    public BrineTor.Models.UserStructureObject UserStructureObject { get; set; }
}
