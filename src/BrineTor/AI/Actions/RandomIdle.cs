/*
 * Plays an idle animation on the character's Mecanim animator each time a behavior tree runs this
 * action. Characters that are not workers get the generic Idle trigger with a random variant on
 * every run. Workers alternate between a named fidget trigger and the Idle trigger, tracked by
 * IsIdle. Idle characters at a structure being built or repaired are skipped.
 */
using RAIN.Action;
using RAIN.Core;
using RAIN.Motion;
using UnityEngine;
using BrineTor.Services;
using BrineTor.Models;
using Cirrious.CrossCore;
using System.Runtime.CompilerServices;

namespace BrineTor.AI.Actions
{
    using AI = RAIN.Core.AI;

    [RAINAction("RandomIdle")]
    public class RandomIdle : RAINAction
    {
        private Transform _cachedTransform;
        private UserDataService _userDataService;
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;
        /// <summary>
        /// Toggled at the end of every Execute. Non-workers have it forced to true at the start of
        /// each run, so only workers actually alternate.
        /// </summary>
        private bool IsIdle;
        /// <summary>
        /// Trigger names on the animator, indexed by the random value below.
        /// </summary>
        private string[] tempAnimationNames = new string[] { "FixingBowTie", "WipeDustOff", "StretchOneself", "CheckWatch" };

        public RandomIdle()
        {
        }

        /// <summary>
        /// Static, so one generator is shared by every RandomIdle instance.
        /// </summary>
        private static System.Random Random = new System.Random();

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

            UserStructureObject structure = _viewModel.UserDataService.GetUserStructureObject(_viewModel.UserCharacterObject.ActionUserStructureId, 0);

            if(_viewModel.UserCharacterObject.ActionType == "idle")
            {
                // Returns before touching the animator, so these characters play nothing new.
                if(structure.ActionType == "build" || structure.ActionType == "repair")
                {
                    return ActionResult.SUCCESS;
                }
            }


            ((ai.Motor) as MecanimMotor).UnityAnimator.SetBool("IsMale", _viewModel.UserCharacterObject.Gender.Equals("M"));

            if (!"worker".Equals(_viewModel.UserCharacterObject.CharacterType, System.StringComparison.OrdinalIgnoreCase))
            {
                IsIdle = true;
            }

            // Next(0, 3) yields 0, 1 or 2, so only the first three names can be chosen.
            int random = Random.Next(0, 3);

            if (IsIdle)
            {
                ((ai.Motor) as MecanimMotor).UnityAnimator.SetFloat("Random", random);
                ((ai.Motor) as MecanimMotor).UnityAnimator.SetTrigger("Idle");
            }
            else
            {
                ((ai.Motor) as MecanimMotor).UnityAnimator.SetTrigger(tempAnimationNames[random]);
            }

            // For a worker: on the first run IsIdle is false and a named trigger plays; it then
            // turns true, and the next run plays Idle.
            IsIdle = !IsIdle;
            return ActionResult.SUCCESS;
        }
    }
}
