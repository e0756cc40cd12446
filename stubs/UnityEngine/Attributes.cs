// Stand-in for UnityEngine (the engine is not rebuilt): serialization and editor attributes (markers only).
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class SelectionBaseAttribute : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
