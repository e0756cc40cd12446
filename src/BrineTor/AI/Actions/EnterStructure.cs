/*
 * Makes a RAIN AI character claim a free spot at the harness found in working memory under
 * "target_harness". Start caches the body's transform and, when the body has a parent, the
 * CharacterView above it and that view's view model. Execute then tries the spots in order. For
 * the first spot it gets, it writes the spot index and position to working memory and runs the
 * view model's enter command. It fails when there is no view or no harness.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;

namespace BrineTor.AI.Actions
{
    using AI = RAIN.Core.AI;

    [RAINAction("EnterStructure")]
    public class EnterStructure : RAINAction
    {
        private Transform _cachedTransform;
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;

        public EnterStructure()
        {
        }

        public override void Start(AI ai)
        {
            // The fields are filled only on the first Start of this action instance; later Starts
            // skip this block, so a _view left null here stays null and Execute keeps failing.
            if (_cachedTransform == null)
            {
                _cachedTransform = ai.Body.transform;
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
            Harness harness = ai.WorkingMemory.GetItem<Harness>("target_harness");
            if (_view == null || harness == null)
            {
                return ActionResult.FAILURE;
            }

            // The first index for which OccupySlot returns true is used, so the lowest index that
            // can be taken wins.
            for (int spotIndex = 0; spotIndex < harness.MaxPositions; spotIndex++)
            {
                if (harness.OccupySlot(ai.Body, spotIndex))
                {
                    ai.WorkingMemory.SetItem<int>("target_harness_spot", spotIndex);
                    ai.WorkingMemory.SetItem<Vector3>("spot_position", harness.GetSlotPosition(spotIndex));

                    UserCharacterViewModel.CharacterActionParameters parameters = new UserCharacterViewModel.CharacterActionParameters();
                    parameters.ActionUserStructureId = harness.UserStructureObject.UserStructureId;
                    // The command counts spots from 1, while the harness and working memory use
                    // 0-based indices: index 2 is sent as spot 3.
                    parameters.Spot = spotIndex + 1;
                    parameters.Position = _cachedTransform.position;
                    parameters.Rotation = _cachedTransform.eulerAngles.y;
                    _viewModel.EnterStructureCommand.Execute(parameters);

                    return ActionResult.SUCCESS;
                }
            }

            // Every spot is taken: wait at the structure.
            return ActionResult.RUNNING;
        }
    }
}
