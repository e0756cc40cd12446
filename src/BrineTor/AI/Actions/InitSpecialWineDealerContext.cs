/*
 * Seats the special wine dealer in the guest harness slot its user data assigns it, when a
 * behavior tree runs this action. Start caches the body transform, UserDataService and
 * CharacterView with its view model. Execute resolves the spot and structure, moves the body onto
 * the slot and claims it. On success it stops the motor parameters and path finding, copies the
 * structure's animator controller and plays the slot's base state. Harness, slot and entrance
 * position are written to working memory, and Execute always returns SUCCESS.
 */
using RAIN.Action;
using RAIN.Core;
using RAIN.Motion;
using RAIN.Navigation;
using UnityEngine;
using BrineTor.Services;
using BrineTor.Models;
using Cirrious.CrossCore;
using System.Runtime.CompilerServices;
using BrineTor.Controllers;

namespace BrineTor.AI.Actions
{
    using AI = RAIN.Core.AI;

    [RAINAction("InitSpecialWineDealerContext")]
    public class InitSpecialWineDealerContext : RAINAction
    {
        /// <summary>
        /// Null until the first Start; the check on it runs the lookups once per action instance.
        /// </summary>
        private Transform _cachedTransform;
        private UserDataService _userDataService;
        /// <summary>
        /// Stays null when the body has no parent, and Execute then does nothing.
        /// </summary>
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;

        public InitSpecialWineDealerContext()
        {
        }

        public override void Start(AI ai)
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = ai.Body.transform;
                _userDataService = Mvx.Resolve<UserDataService>();
                if (_cachedTransform.parent != null)
                {
                    _view = _cachedTransform.GetComponentInParent<CharacterView>();
                    _viewModel = _view.ViewModel;
                }
            }

            base.Start(ai);
        }

        public override ActionResult Execute(AI ai)
        {
            if(_view != null)
            {
                UserStructureSpotObject spot = _userDataService.GetUserStructureSpotObject(_viewModel.UserCharacterObject);
                if (spot != null)
                {
                    // Spot 2 in the user data becomes slot index 1 on the harness.
                    int spotIndex = spot.Spot - 1;
                    UserStructureObject structure = _userDataService.GetUserStructureObject(spot.UserStructureId, 0);
                    
                    // Without a registered guest harness, the dealer keeps the action type from
                    // its spot record and stays where it is.
                    if (structure != null && Harness.GuestHarnessDictionary.ContainsKey(structure))
                    {
                        Harness harness = Harness.GuestHarnessDictionary[structure];

                        ai.WorkingMemory.SetItem<GameObject>("target", harness.gameObject);
                        ai.WorkingMemory.SetItem<Harness>("target_harness", harness);
                        ai.WorkingMemory.SetItem<int>("target_harness_spot", spotIndex);
                        // The entrance position is stored before the claim, so it is available
                        // even if OccupySlot fails.
                        Vector3 entrancePosition = (harness as CustomHarness).GetEntrancePosition();
                        ai.WorkingMemory.SetItem<Vector3>("entrance_position", entrancePosition);
                        ai.Kinematic.Position = harness.GetSlotPosition(spotIndex);

                        if (harness.OccupySlot(ai.Body, spotIndex))
                        {
                            CharacterMotor motor = ai.Motor as CharacterMotor;
                            AstarNavigator navigator = ai.Navigator as AstarNavigator;
                            motor.UseParameter = false;
                            // LeaveStructure turns the motor parameters and path finding back on.
                            navigator.pathFinder.enabled = false;

                            ai.Kinematic.Orientation = (harness as CustomHarness).CustomPositions[spotIndex].rotation.eulerAngles;

                            Animator avatarAnimator = harness.GetComponentInParent<Animator>();

                            if (avatarAnimator != null)
                            {
                                Animator animator = ai.Body.GetComponent<Animator>();
                                animator.runtimeAnimatorController = avatarAnimator.runtimeAnimatorController;

                                // Unlike guests, the dealer always uses the bare slot state, for
                                // example "Spot_01" for slot index 0.
                                string spotState = string.Format("Spot_{0:00}", spotIndex + 1);

                                animator.Play(spotState);

                                AttachmentController attachmentController = ai.Body.GetComponent<AttachmentController>();
                                attachmentController.AttachGameObjectBySpot(animator, structure.StructureId, spotState);
                            }

                            ai.WorkingMemory.SetItem<string>("action_type", spot.UserCharacterObject.ActionType);
                        }
                        else
                        {
                            // A slot that cannot be claimed leaves the dealer idle.
                            ai.WorkingMemory.SetItem<string>("action_type", "idle");
                        }
                    }
                    else
                    {
                        ai.WorkingMemory.SetItem<string>("action_type", spot.UserCharacterObject.ActionType);
                    }
                }
                else
                {
                    // With no spot, the action type comes straight from the character record.
                    ai.WorkingMemory.SetItem<string>("action_type", _viewModel.UserCharacterObject.ActionType);
                }
            }

            return ActionResult.SUCCESS;
        }
    }
}
