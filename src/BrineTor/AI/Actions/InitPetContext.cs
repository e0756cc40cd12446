/*
 * Places a pet at the structure slot its user data assigns it, when a behavior tree runs this
 * action. Start caches the body transform, UserDataService and CharacterView with its view model.
 * Execute finds the pet's spot and structure and handles two structure types. At a treasure box
 * the pet takes a worker harness slot and turns to face it; at a pet house it is moved onto a
 * guest harness slot and plays that slot's idle state. Harness, slot and entrance details go into
 * working memory for later actions, and Execute always returns SUCCESS.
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

namespace BrineTor.AI.Actions
{
    using AI = RAIN.Core.AI;

    [RAINAction("InitPetContext")]
    public class InitPetContext : RAINAction
    {
        /// <summary>
        /// Null until the first Start; its null check makes the lookups run once per action
        /// instance.
        /// </summary>
        private Transform _cachedTransform;
        private UserDataService _userDataService;
        /// <summary>
        /// Stays null when the body has no parent, and Execute then does nothing.
        /// </summary>
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;

        public InitPetContext()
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
            if (_view != null)
            {
                UserStructureSpotObject spot = _userDataService.GetUserStructureSpotObject(_viewModel.UserCharacterObject);
                if(spot != null)
                {
                    // Spot numbers are 1-based and harness slots 0-based, so Spot 1 becomes index
                    // 0.
                    int spotIndex = spot.Spot - 1;

                    AstarNavigator navigator = ai.Navigator as AstarNavigator;
                    // Path finding is switched off as soon as a spot exists, before the structure
                    // is even looked up.
                    navigator.pathFinder.enabled = false;

                    UserStructureObject structure = _userDataService.GetUserStructureObject(spot.UserStructureId, 0);
                    if (structure != null)
                    {
                        // Treasure boxes are looked up among worker harnesses and pet houses among
                        // guest harnesses; any other structure type writes no action type here.
                        if(structure.StructureType == "treasure_box" && Harness.WorkerHarnessDictionary.ContainsKey(structure))
                        {
                            Harness harness = Harness.WorkerHarnessDictionary[structure];

                            ai.WorkingMemory.SetItem<GameObject>("target", harness.gameObject);
                            ai.WorkingMemory.SetItem<Harness>("target_harness", harness);
                            ai.WorkingMemory.SetItem<int>("target_harness_spot", spotIndex);

                            // The result of OccupySlot is not checked in this branch; the action
                            // type is written either way.
                            harness.OccupySlot(ai.Body, spotIndex);
                            ai.WorkingMemory.SetItem<string>("action_type", spot.UserCharacterObject.ActionType);
                            Vector3 time = harness.transform.position - ai.Kinematic.Position;
                            // Zeroing y keeps the turn horizontal, so the pet faces the harness
                            // without tilting up or down.
                            time.y = 0;
                            ai.Kinematic.Orientation = Quaternion.LookRotation(time).eulerAngles;
                        }
                        else if(structure.StructureType == "pet_house" && Harness.GuestHarnessDictionary.ContainsKey(structure))
                        {
                            Harness harness = Harness.GuestHarnessDictionary[structure];

                            ai.WorkingMemory.SetItem<GameObject>("target", harness.gameObject);
                            ai.WorkingMemory.SetItem<Harness>("target_harness", harness);
                            ai.WorkingMemory.SetItem<int>("target_harness_spot", spotIndex);
                            // The cast expects a CustomHarness; the entrance position is stored
                            // before the slot is claimed.
                            Vector3 entrancePosition = (harness as CustomHarness).GetEntrancePosition();
                            ai.WorkingMemory.SetItem<Vector3>("entrance_position", entrancePosition);
                            ai.Kinematic.Position = harness.GetSlotPosition(spotIndex);

                            // If the slot cannot be taken, no action type is written in this
                            // branch and the motor and facing are left unchanged.
                            if (harness.OccupySlot(ai.Body, spotIndex))
                            {
                                CharacterMotor motor = ai.Motor as CharacterMotor;
                                motor.UseParameter = false;
                                ai.Kinematic.Orientation = (harness as CustomHarness).CustomPositions[spotIndex].rotation.eulerAngles;

                                Animator animator = ai.Body.GetComponent<Animator>();
                                Animator avatarAnimator = harness.GetComponentInParent<Animator>();

                                if (avatarAnimator != null)
                                {
                                    animator.runtimeAnimatorController = avatarAnimator.runtimeAnimatorController;
                                    // Slot index 0 plays "Spot_01_Idle" and slot index 1 plays
                                    // "Spot_02_Idle".
                                    animator.Play(string.Format("Spot_{0:00}_Idle", spotIndex + 1));
                                }

                                ai.WorkingMemory.SetItem<string>("action_type", spot.UserCharacterObject.ActionType);
                            }
                        }
                    }
                    else
                    {
                        // A spot whose structure cannot be found leaves the pet idle.
                        ai.WorkingMemory.SetItem<string>("action_type", "idle");
                    }
                }
                else
                {
                    ai.WorkingMemory.SetItem<string>("action_type", "idle");
                }

                // These fields are copied whenever the view exists, whether or not a spot was
                // found.
                ai.WorkingMemory.SetItem<int>("action_user_structure_id", _viewModel.UserCharacterObject.ActionUserStructureId);
                ai.WorkingMemory.SetItem<int>("desire_serving_spot_id", _viewModel.UserCharacterObject.DesireServingSpotId);
                ai.WorkingMemory.SetItem<string>("desire_serving_spot_state", _viewModel.UserCharacterObject.DesireServingSpotState);
            }

            return ActionResult.SUCCESS;
        }
    }
}
