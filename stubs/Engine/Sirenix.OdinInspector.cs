// Stand-in for Odin Inspector's attributes (Sirenix.OdinInspector): editor-only markers, no behaviour.
using System;

namespace Sirenix.OdinInspector
{
    public enum TitleAlignments { Left, Centered, Right, Split }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TitleAttribute : Attribute
    {
        /// <summary>
        /// Every argument is dropped here, unlike Odin, whose attribute keeps them as members.
        /// </summary>
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute { }
}
