// Stands in for EasyButtons (inspector buttons for methods): the attribute only.
using System;

namespace EasyButtons
{
    public enum ButtonMode
    {
        AlwaysEnabled
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
        public ButtonAttribute(ButtonMode mode)
        {
            Mode = mode;
        }

        public ButtonMode Mode { get; private set; }
    }
}
