/*
 * Assigns a worker to the worker harness slot of the structure it works at, when a behavior tree
 * runs this action. Start caches the body transform, UserDataService and CharacterView with its
 * view model. Execute resolves the spot and structure, claims the slot, turns the body toward the
 * harness and moves it onto the slot. It then starts the worker animation through the
 * AttachmentController, with extra setup for adventure structures. Harness, slot and timing fields
 * go into working memory, and Execute always returns SUCCESS.
 */
using RAIN.Action;
using RAIN.Core;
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

    [RAINAction("InitWorkerContext")]
    public class InitWorkerContext : RAINAction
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

        public InitWorkerContext()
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
                if (spot != null)
                {
                    int spotIndex = spot.Spot - 1;

                    AstarNavigator navigator = ai.Navigator as AstarNavigator;
                    // Path finding is switched off once a spot exists, even when no harness is
                    // found afterwards.
                    navigator.pathFinder.enabled = false;

                    UserStructureObject structure = _userDataService.GetUserStructureObject(spot.UserStructureId, 0);
                    if (structure != null && Harness.WorkerHarnessDictionary.ContainsKey(structure))
                    {
                        Harness harness = Harness.WorkerHarnessDictionary[structure];

                        ai.WorkingMemory.SetItem<GameObject>("target", harness.gameObject);
                        ai.WorkingMemory.SetItem<Harness>("target_harness", harness);
                        ai.WorkingMemory.SetItem<int>("target_harness_spot", spotIndex);

                        // The result of OccupySlot is not checked; the worker is placed and
                        // animated either way.
                        harness.OccupySlot(ai.Body, spotIndex);
                        ai.WorkingMemory.SetItem<string>("action_type", spot.UserCharacterObject.ActionType);

                        Animator animator = ai.Body.GetComponent<Animator>();
                        AttachmentController attachmentController = ai.Body.GetComponent<AttachmentController>();
                        // The facing is computed from the position before the move below, with y
                        // zeroed so the turn stays horizontal.
                        Vector3 time = harness.transform.position - ai.Kinematic.Position;
                        time.y = 0;
                        ai.Kinematic.Orientation = Quaternion.LookRotation(time).eulerAngles;
                        ai.Kinematic.Position = harness.GetSlotPosition(spotIndex);

                        // Only a structure whose type and action type are both "adventure"
                        // overrides the facing with the slot's custom rotation and borrows the
                        // structure's animator controller.
                        if (structure.StructureType == "adventure" && structure.ActionType == "adventure")
                        {
                            ai.Kinematic.Orientation = (harness as CustomHarness).CustomPositions[spotIndex].rotation.eulerAngles;
                            Animator avatarAnimator = harness.GetComponentInParent<Animator>();

                            if (avatarAnimator != null)
                            {

                                animator.runtimeAnimatorController = avatarAnimator.runtimeAnimatorController;
                            }
                            // Adventure attachments use the fixed state "AdventureSpot_01"
                            // regardless of slot index.
                            attachmentController.AttachGameObjectBySpot(animator, structure.StructureId, "AdventureSpot_01");
                        }
                        // Runs for every worker seated in a harness, adventure or not.
                        attachmentController.ShowWorkerAnimation(animator, structure);
                    }
                    else
                    {
                        // A spot without a registered worker harness leaves the worker idle.
                        ai.WorkingMemory.SetItem<string>("action_type", "idle");
                    }
                }
                else
                {
                    ai.WorkingMemory.SetItem<string>("action_type", _viewModel.UserCharacterObject.ActionType);
                }

                // Copied whenever the view exists, whether or not a spot was found.
                ai.WorkingMemory.SetItem<int>("action_user_structure_id", _viewModel.UserCharacterObject.ActionUserStructureId);
                ai.WorkingMemory.SetItem<int>("remain_structure_time", _viewModel.UserCharacterObject.RemainStructureTime);
                ai.WorkingMemory.SetItem<int>("remain_staying_time", _viewModel.UserCharacterObject.RemainStayingTime);
            }

            return ActionResult.SUCCESS;

        }
    }
}
