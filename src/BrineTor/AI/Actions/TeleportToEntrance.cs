/*
 * Snaps the character to the entrance position stored in working memory, unless a
 * "moving_to_entrance" entry exists. For guests whose serving spot was rejected, it also puts back
 * the default animator controller. Start first caches the body transform, UserDataService and
 * CharacterView with its view model.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;
using BrineTor.Services;
using BrineTor.Models;
using Cirrious.CrossCore;
using System.Runtime.CompilerServices;

namespace BrineTor.AI.Actions
{
    using AI = RAIN.Core.AI;

    [RAINAction("TeleportToEntrance")]
    public class TeleportToEntrance : RAINAction
    {
        /// <summary>
        /// Null until the first Start; its null check runs the lookups once per action instance.
        /// </summary>
        private Transform _cachedTransform;
        private UserDataService _userDataService;
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;

        public TeleportToEntrance()
        {
        }

        public override void Start(AI ai)
        {
            if (_cachedTransform == null)
			{
				_cachedTransform = ai.Body.transform;
				_userDataService = Mvx.Resolve<UserDataService>();
				if(_cachedTransform.parent != null)
				{
					_view = _cachedTransform.GetComponentInParent<CharacterView>();
					_viewModel = _view.ViewModel;
				}
			}

			base.Start(ai);
        }

        public override ActionResult Execute(AI ai)
        {
            // Only the presence of "moving_to_entrance" is checked, not its value; with no
            // entrance position stored, the character stays where it is.
            if (ai.WorkingMemory.ItemExists("entrance_position")
                && ai.WorkingMemory.ItemExists("moving_to_entrance") == false)
            {
                Vector3 pos = ai.WorkingMemory.GetItem<Vector3>("entrance_position");
                ai.Kinematic.Position = pos;
            }


            // Both guest types are matched with exact, case-sensitive comparisons.
            if (_viewModel.UserCharacterObject.CharacterType == "guest" || _viewModel.UserCharacterObject.CharacterType == "unique_guest")
            {
                //A rejected serving spot state restores the default animator
                if (_viewModel.UserCharacterObject.DesireServingSpotState == "rejected")
                {
                    Animator animator = ai.Body.GetComponent<Animator>();
                    // This drops the structure's controller that was borrowed when the guest was
                    // seated.
                    animator.runtimeAnimatorController = _view.DefaultAnimatorController;
                }
            }

            return ActionResult.SUCCESS;
        }
    }
}
