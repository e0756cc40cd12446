/*
 * Frees the harness slot the body holds and forgets its entrance position, using the
 * "target_harness" entry stored by the Init context actions. When no harness is stored it only
 * removes the entrance position, and it always succeeds.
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

    [RAINAction("ReleaseSpot")]
    public class ReleaseSpot : RAINAction
    {
        public ReleaseSpot()
        {
        }

        public override ActionResult Execute(AI ai)
        {
            // Removed first, so TeleportToEntrance finds no entrance position after the release.
            ai.WorkingMemory.RemoveItem("entrance_position");
            Harness harness = ai.WorkingMemory.GetItem<Harness>("target_harness");
            if (harness != null)
            {
                harness.Vacate(ai.Body);
            }
            return ActionResult.SUCCESS;
        }
    }
}
