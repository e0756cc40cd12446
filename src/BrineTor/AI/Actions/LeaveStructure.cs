/*
 * Undoes the seating done by the Init context actions when a character leaves a structure. Path
 * finding and motor parameters come back on, attachments are cleared, the default animator
 * controller is restored and the blob renderer is shown again. Harness entries then leave working
 * memory and the view model's leave command runs. Start first caches the body transform,
 * UserDataService and CharacterView with its view model.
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

    [RAINAction("LeaveStructure")]
    public class LeaveStructure : RAINAction
    {
        /// <summary>
        /// Null until the first Start; its null check runs the lookups once per action instance.
        /// </summary>
        private Transform _cachedTransform;
        private UserDataService _userDataService;
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;

        public LeaveStructure()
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
            CharacterMotor motor = ai.Motor as CharacterMotor;
            AstarNavigator navigator = ai.Navigator as AstarNavigator;

            // The Init actions switched both off while seated; without this the character could
            // not walk away.
            navigator.pathFinder.enabled = true;
            motor.UseParameter = true;
            AttachmentController attachmentController = ai.Body.GetComponent<AttachmentController>();
            attachmentController.ClearAttachments();

            Animator animator = ai.Body.GetComponent<Animator>();

            //Give them another animator, we don't want them playing with spot animations
            animator.runtimeAnimatorController = _view.DefaultAnimatorController;

            if(_viewModel.UserCharacterObject.CharacterType == "worker")
            {
                // Workers also had a worker animation started by ShowWorkerAnimation, which is
                // cleared here.
                attachmentController.ClearWorkerAnimation(animator);
            }

            //Make blob visible again
            Transform blob = ai.Body.transform.FindChild("Blob");
            // FindChild looks only at direct children named "Blob"; the renderer is re-enabled
            // only if such a child exists.
            if (blob != null)
            {
                blob.GetComponent<Renderer>().enabled = true;
            }


            // ReleaseSpot reads "target_harness" to vacate the slot, so it has to run before these
            // removals. "target" and "entrance_position" are not removed here.
            ai.WorkingMemory.RemoveItem("target_harness");
            ai.WorkingMemory.RemoveItem("target_harness_spot");

            _viewModel.LeaveStructureCommand.Execute(null);

            return ActionResult.SUCCESS;
        }
    }
}
