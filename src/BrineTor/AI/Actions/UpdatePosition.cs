/*
 * Reports the body's current position and heading to the character's view model through its
 * UpdatePositionCommand each time a behavior tree runs this action. Start caches the body
 * transform, UserDataService and CharacterView with its view model. Nothing is reported when no
 * view was found.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;
using BrineTor.Services;
using BrineTor.Models;
using Cirrious.CrossCore;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using BrineTor.Controllers;

namespace BrineTor.AI.Actions
{
    using AI = RAIN.Core.AI;

    [RAINAction("UpdatePosition")]
    public class UpdatePosition : RAINAction
    {
        /// <summary>
        /// Null until the first Start; its null check runs the lookups once per action instance.
        /// </summary>
        private Transform _cachedTransform;
        private UserDataService _userDataService;
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;

        public UpdatePosition()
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
                ICommand command = _viewModel.UpdatePositionCommand;

                UserCharacterViewModel.CharacterActionParameters parameters = new UserCharacterViewModel.CharacterActionParameters();

                parameters.Position = _cachedTransform.position;
                // Only the yaw is sent, as a Unity Euler angle in degrees from 0 to 360.
                parameters.Rotation = _cachedTransform.eulerAngles.y;
                // A new parameters object is built for each call.
                command.Execute(parameters);
            }

            return ActionResult.SUCCESS;
        }
    }
}
