// Stand-in for Sirenix Odin Inspector's attributes (the asset cannot be had here): inspector layout only, so they carry their
// arguments and do nothing else.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Small, Medium, Large, Gigantic }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class FoldoutGroupAttribute : Attribute
    {
        public string GroupName { get; }
        public FoldoutGroupAttribute(string groupName) { GroupName = groupName; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
        public ButtonSizes Size { get; }
        public ButtonAttribute(ButtonSizes size) { Size = size; }
    }
}
