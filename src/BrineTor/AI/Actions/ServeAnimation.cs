/*
 * Plays the served state of the character's harness slot and attaches its props, when a behavior
 * tree runs this action. It reads the "target" object and "target_harness_spot" slot index that
 * the Init context actions stored. It borrows the animator controller of the structure holding the
 * harness and plays "Spot_NN_Served" on the body's animator. Start caches the body transform,
 * UserDataService and view, though Execute uses only working memory.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;
using BrineTor.Services;
using BrineTor.Models;
using Cirrious.CrossCore;
using System.Runtime.CompilerServices;
using BrineTor.Controllers;

namespace BrineTor.AI.Actions
{
    using AI = RAIN.Core.AI;

    [RAINAction("ServeAnimation")]
    public class ServeAnimation : RAINAction
    {
        /// <summary>
        /// Null until the first Start; its null check runs the lookups once per action instance.
        /// </summary>
        private Transform _cachedTransform;
        private UserDataService _userDataService;
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;

        public ServeAnimation()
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
            GameObject target = ai.WorkingMemory.GetItem<GameObject>("target");

            if (target != null)
            {
                // The target object is expected to carry the Harness component it was stored from
                // by the Init actions.
                Harness harness = target.GetComponent<Harness>();
                Animator animator = ai.Body.GetComponent<Animator>();
                Animator avatarAnimator = harness.GetComponentInParent<Animator>();

                if (avatarAnimator != null)
                {
                    int spotIndex = ai.WorkingMemory.GetItem<int>("target_harness_spot");

                    animator.runtimeAnimatorController = avatarAnimator.runtimeAnimatorController;
                    // Slot index 1 gives "Spot_02_Served".
                    string spotState = string.Format("Spot_{0:00}_Served", spotIndex + 1);

                    animator.Play(spotState);

                    UserStructureObject structure = harness.UserStructureObject;

                    AttachmentController attachmentController = ai.Body.GetComponent<AttachmentController>();
                    // The structure id comes from the harness itself, not from the user data.
                    attachmentController.AttachGameObjectBySpot(animator, structure.StructureId, spotState);
                }
            }

            return ActionResult.SUCCESS;
        }
    }
}
