/*
 * Worker character view that, once its art loads, turns off its finger collider and listens for
 * WorkerJobMessage; a message for this worker enables path finding and stores the job's harness
 * and structure data in AI memory.
 */
using System;
using BrineTor.Messages;

public class WorkerView : CharacterView
{
	public WorkerView ()
	{

	}

	protected override void OnCharacterArt_LoadCompleted (object sender, EventArgs e)
	{
		base.OnCharacterArt_LoadCompleted (sender, e);

		SetFingerCollider (false);
		Subscribe<WorkerJobMessage> (OnWorkerJobMessage);
	}

	/// <summary>
	/// Messages for other user character ids are ignored; action_type starts as "pending".
	/// </summary>
	private void OnWorkerJobMessage (WorkerJobMessage message)
	{
		// Found this worker
		if (ViewModel.UserCharacterObject.UserCharacterId != message.UserCharacterId) {
			return;
		}

		// enable to move
		AINavigator.pathFinder.enabled = true;
		AIMemory.SetItem<UnityEngine.GameObject> ("target", message.Harness.gameObject);
		AIMemory.SetItem<Harness> ("target_harness", message.Harness);
		AIMemory.SetItem<string> ("action_type", "pending");

		AIMemory.SetItem<string> ("structure_type", message.Harness.UserStructureObject.StructureType);
		AIMemory.SetItem<string> ("structure_name", message.Harness.UserStructureObject.StructureName);
	}
}
