/*
 * Removes the character from the user data when a behavior tree runs this action, and for workers
 * recomputes the stored worker counts. Start first caches the body transform, UserDataService and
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

    [RAINAction("LeaveResort")]
    public class LeaveResort : RAINAction
    {
        /// <summary>
        /// Null until the first Start; its null check runs the lookups once per action instance.
        /// </summary>
        private Transform _cachedTransform;
        private UserDataService _userDataService;
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;

        public LeaveResort()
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
            // Without a view, which happens when the body has no parent, nothing is removed.
            if (_view != null)
            {
                _userDataService.RemoveUserCharacter(_viewModel.UserCharacterObject);

                // The comparison is exact and case-sensitive; the three counts are refreshed only
                // after the removal above.
                if (_viewModel.UserCharacterObject.CharacterType == "worker")
                {
                    _userDataService.UpdateAvailableActionWorkerCount();
                    _userDataService.UpdateAvailableWorkerCount();
                    _userDataService.UpdateTotalWorkerCount();
                }
            }

            return ActionResult.SUCCESS;
        }
    }
}
