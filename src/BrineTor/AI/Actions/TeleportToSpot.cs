/*
 * Moves the body to the "spot_position" stored in working memory, but only while a target harness
 * is stored and its game object is active; it always succeeds.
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

    [RAINAction("TeleportToSpot")]
    public class TeleportToSpot : RAINAction
    {
        public TeleportToSpot()
        {
        }

        public override ActionResult Execute(AI ai)
        {
            Harness harness = ai.WorkingMemory.GetItem<Harness>("target_harness");
            // activeSelf checks the harness object's own flag, not whether its parents are active.
            if (harness != null && harness.gameObject.activeSelf)
            {
                Vector3 pos = ai.WorkingMemory.GetItem<Vector3>("spot_position");
                ai.Kinematic.Position = pos;
            }
            return ActionResult.SUCCESS;
        }
    }
}
