// Stand-in for RAIN AI (not available for this build): the AI rig, its body, memory, mind, motor and navigator slots; no behaviour tree runs headless, so actions run only when called.
using System.Collections.Generic;
using UnityEngine;

namespace RAIN.Core
{
    public class AIRig : MonoBehaviour
    {
        public AI AI { get; } = new AI();
        public bool UseUnityMessages { get; set; }
    }

    public class AI
    {
        public AI()
        {
            Kinematic = new Kinematic(this);
        }

        public GameObject Body { get; set; }
        public Kinematic Kinematic { get; }
        public Memory.BasicMemory WorkingMemory { get; } = new Memory.BasicMemory();
        public Minds.BasicMind Mind { get; } = new Minds.BasicMind();
        public Motion.MecanimMotor Motor { get; set; }
        public Navigation.RAINNavigator Navigator { get; set; }
    }

    public class Kinematic
    {
        readonly AI ai;
        internal Kinematic(AI ai) { this.ai = ai; }

        public Vector3 Position
        {
            get { return ai.Body == null ? Vector3.zero : ai.Body.transform.position; }
            set { if (ai.Body != null) ai.Body.transform.position = value; }
        }

        public Vector3 Orientation
        {
            get { return ai.Body == null ? Vector3.zero : ai.Body.transform.eulerAngles; }
            set { if (ai.Body != null) ai.Body.transform.eulerAngles = value; }
        }
    }
}

namespace RAIN.Memory
{
    public class BasicMemory
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public T GetItem<T>(string name) { return items.TryGetValue(name, out var v) && v is T t ? t : default(T); }
        public void SetItem<T>(string name, T value) { items[name] = value; }
        public void RemoveItem(string name) { items.Remove(name); }
        public bool ItemExists(string name) { return items.ContainsKey(name); }
        public void Clear() { items.Clear(); }
    }
}

namespace RAIN.Minds
{
    public class BasicMind
    {
        /// <summary>
        /// Empty in this stub, so nothing is reset; in RAIN this call restarts the mind's behaviour
        /// tree.
        /// </summary>
        public void ResetBehavior() { }
    }
}

namespace RAIN.Motion
{
    public class MecanimMotor
    {
        public Animator UnityAnimator { get; set; }
    }

    public class CharacterMotor : MecanimMotor
    {
        public bool UseParameter { get; set; }
    }
}

namespace RAIN.Navigation
{
    public abstract class RAINNavigator { }
}
