// Stand-in for Vectrosity (not available for this build): a line whose drawing makes its (empty) object in the scene; nothing is drawn.
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        readonly string name;

        public VectorLine(string name, Vector3[] points, Color color, Material material, float width) { this.name = name; }

        public GameObject vectorObject { get; private set; }

        public bool active
        {
            get { return vectorObject != null && vectorObject.activeSelf; }
            set { if (vectorObject != null) vectorObject.SetActive(value); }
        }

        public void Draw3D()
        {
            if (vectorObject == null) vectorObject = new GameObject(name);
        }
    }
}
