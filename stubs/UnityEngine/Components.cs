// Stand-in for UnityEngine (the engine is not rebuilt): the engine's own components and assets, plain objects keeping their values (nothing is drawn, played or simulated).
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public Material sharedMaterial { get; set; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        /// <summary>
        /// A zero-size box at the object's position; Unity's bounds enclose what the renderer
        /// draws.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer
    {
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }
    }

    public class SpriteRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>
        /// The center is added without the object's rotation or scale and the box is never rotated,
        /// unlike Unity's world-space bounds.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.position + center, Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
    }

    public enum HumanBodyBones { Head, LeftHand, RightHand }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) { return state == name; }
    }

    public class Animator : Behaviour
    {
        string state;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void Play(string stateName) { state = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
        public void CrossFade(string stateName, float transitionDuration) { state = stateName; }
        /// <summary>
        /// Parameters are ignored, so no transition they drive ever happens; only Play and
        /// CrossFade change the reported state.
        /// </summary>
        public void SetBool(string name, bool value) { }
        public void SetFloat(string name, float value) { }
        public void SetTrigger(string name) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = state }; }
        /// <summary>
        /// Always null here; Unity returns the bone's transform on a humanoid rig.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return null; }
    }

    public class RuntimeAnimatorController : Object { }

    public class AnimationCurve { }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
    }

    public class AudioClip : Object { }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        public float pixelHeight { get { return Screen.height; } }
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); } }

        float HalfHeight(float depth) { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth; }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(p.z), w = h * Screen.width / pixelHeight;
            return new Vector3((p.x / w + 1f) * 0.5f, (p.y / h + 1f) * 0.5f, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z), w = h * Screen.width / pixelHeight;
            return transform.position + transform.rotation * new Vector3((position.x * 2f - 1f) * w, (position.y * 2f - 1f) * h, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / pixelHeight, position.z); }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var viewport = ScreenToViewportPoint(position);
            return new Ray(transform.position, ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, 1f)) - transform.position);
        }
    }

    public class ParticleSystem : Component
    {
        public float startLifetime { get; set; } = 5f;
        public float startDelay { get; set; }
        public float duration { get; set; } = 5f;
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        /// <summary>
        /// Only _Color is kept; Unity sets whatever color property the name gives.
        /// </summary>
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Never null; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object { }

    public enum TextureFormat { RGBA4444 }
    public enum TextureWrapMode { Clamp }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { }
        public void Release() { }
    }

    public class Mesh : Object
    {
        public void CombineMeshes(CombineInstance[] combine) { }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class AsyncOperation : YieldInstruction { }

    public class ResourceRequest : AsyncOperation { }
}
