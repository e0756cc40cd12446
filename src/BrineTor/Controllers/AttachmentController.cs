/*
 * Attaches prop GameObjects to the bones of a humanoid Animator and drives the animator parameters
 * for worker actions. Props are loaded from Resources under "Props/" and instantiated. Each is
 * then parented to the matching HumanBodyBones bone, or to the animator's first child when the
 * name is not a bone name. Every successful attach is recorded in the attachments dictionary,
 * which ClearAttachments destroys and empties. ShowWorkerAnimation either sets a bool parameter
 * per structure action or fires a trigger and waits in a coroutine for that state to end before
 * calling back. The user data service is resolved from the Mvx container on first use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrineTor.Controllers;
using BrineTor.Services;
using BrineTor.Models;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using EvdaFen;

namespace BrineTor.Controllers {
    [RequireComponent(typeof(Animator))]
    public class AttachmentController : MonoBehaviour {
        private UserDataService _UserDataService;
        private Coroutine _CurrentCoroutine;

        /// <summary>
        /// Holds one entry per bone name, so a second attach to the same name replaces the stored
        /// reference. ClearAttachments and FindGameObjectAttachedToBone only see the latest object
        /// for each name.
        /// </summary>
        public Dictionary<string, GameObject> attachments = new Dictionary<string, GameObject>();
        
        public UserDataService UserDataService {
            get { 
                if(_UserDataService == null){
                    _UserDataService = Mvx.Resolve<UserDataService>();
                }
                return _UserDataService;
            }
        }

        /// <summary>
        /// Each SpotAnimationObject from the service supplies a prefab name under Props/ and a bone
        /// name. The bool returned by AttachGameObject is not checked here.
        /// </summary>
        public void AttachGameObjectBySpot (Animator animator, int structureId, string spotInfo) {      
            List<SpotAnimationObject> attachmentList = UserDataService.GetSpotAnimationObjectList(structureId, spotInfo);
            foreach(SpotAnimationObject attachmentObject in attachmentList) {
                GameObject prefab = Resources.Load("Props/" + attachmentObject.Attachment) as GameObject;
                GameObject go = Instantiate(prefab) as GameObject;
                AttachGameObject(animator, go, attachmentObject.BoneName);
            }
        }

        public bool AttachGameObject(Animator animator, GameObject go, string boneName) {
            // The string check is case-sensitive against the HumanBodyBones names. For example,
            // "RightHand" takes the bone branch, while "righthand" or a custom name falls to the
            // root branch below.
            if(Enum.IsDefined(typeof(HumanBodyBones), boneName)) {
                HumanBodyBones boneType = (HumanBodyBones)Enum.Parse(typeof(HumanBodyBones), boneName);
                if(go != null) {
                    // GetBoneTransform yields null when the rig has no mapping for this bone. In
                    // that case the method falls through to return false and the object stays
                    // unparented.
                    Transform bone = animator.GetBoneTransform(boneType);
                    if(bone != null) {
                        go.transform.parent = bone;
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localEulerAngles = Vector3.zero;
                        
                        // Mirror the attachment if it is on a left bone
                        if (boneName.StartsWith("Left")) {
                            // Negates only the local Z scale. A prop attached to "LeftHand" ends
                            // up at (1,1,-1) and loses any scale it had before, while right-side
                            // props keep their prefab scale.
                            go.transform.localScale = new Vector3(1, 1, -1);
                        }
                        
                        attachments[boneName] = go;
                        return true;
                    }
                }
            }
            else {
                // If the rig dimensions don't match, humanoid bones wont work, so we unfortunately have
                // to manually place at the root.
                if(go != null) {
                    // Uses the first child of the animator's transform as the anchor, so the
                    // animator object must have at least one child or GetChild throws.
                    go.transform.parent = animator.transform.GetChild(0); // This is the ModelRoot
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localEulerAngles = Vector3.zero;

                    attachments[boneName] = go;
                    return true;
                }
            }

            return false;
        }

        public void ClearAttachments () {
            foreach(KeyValuePair<String, GameObject> attachment in attachments) {
                Destroy(attachment.Value);
            }
            attachments.Clear();
        }

        public GameObject FindGameObjectAttachedToBone (string boneName) {
            if (attachments.ContainsKey(boneName)) {
                return attachments[boneName];
            }
            return null;
            
        }

        public void ShowWorkerAnimation (Animator animator, UserStructureObject userStructureObject) {
            GameObject prefab, go;
            ItemRequirementObject itemRequirementObject;
            string typeString;
            switch(userStructureObject.ActionType) {
                case "build" :
                case "repair" :
                    prefab = Resources.Load("Props/Hammer") as GameObject;
                    go = Instantiate(prefab) as GameObject;
                    AttachGameObject(animator, go, "RightHand");
                    animator.SetBool("Hammer", true);
                    break;
                case "remove" :
                    // First() throws if the service returns no requirement for removing this
                    // structure.
                    itemRequirementObject = UserDataService.GetItemRequirementList("remove", userStructureObject.StructureId, 1).First();
                    // Spaces are stripped from the item name, so an item named "Pick Axe" loads
                    // Props/PickAxe and sets the PickAxe bool parameter.
                    typeString = itemRequirementObject.UserItemObject.ItemName.Replace(" ", string.Empty);
                    prefab = Resources.Load("Props/" + typeString) as GameObject;
                    go = Instantiate(prefab) as GameObject;
                    AttachGameObject(animator, go, "RightHand");
                    animator.SetBool(typeString, true);
                    break;
                // Search uses no prop, only the bool. Action types other than these four leave the
                // animator unchanged.
                case "search" :
                    animator.SetBool("Search", true);
                    break;
            }
        }

        public void ShowWorkerAnimation (Animator animator, string animationName, Action callBack) {
            animator.SetTrigger(animationName);
            // The handle is kept so the coroutine can stop itself. A second call before the first
            // finishes overwrites the stored handle.
            _CurrentCoroutine = StartCoroutine(AnimationCoroutine(animator, animationName, callBack));
        }

        /// <summary>
        /// Resets the bool parameters set by ShowWorkerAnimation but leaves props in place; call
        /// ClearAttachments to remove those.
        /// </summary>
        public void ClearWorkerAnimation (Animator animator) {
            animator.SetBool("Hammer", false);
            animator.SetBool("PickAxe", false);
            animator.SetBool("Search", false);
            animator.SetBool("Shovel", false);
        }

        private IEnumerator AnimationCoroutine(Animator animator, string animationName, Action callBack) {
            // Waits one frame so the trigger set just before can move layer 0 into the named
            // state. Without this wait the loop would likely see the previous state and call back
            // at once.
            yield return null;
            // Only layer 0 is checked. If the trigger leads to a state with a different name, the
            // loop ends after the first frame.
            while (animator.GetCurrentAnimatorStateInfo(0).IsName(animationName)) {
                yield return null;
            }
            if(callBack != null) {
                callBack();
                callBack = null;
            }
            StopCoroutine(_CurrentCoroutine);
        }
    }
}
