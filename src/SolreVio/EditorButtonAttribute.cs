using System;

namespace SolreVio
{
    /// <summary>
    /// Marks a method that an inspector shows as a button; it changes nothing at runtime.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class EditorButtonAttribute : Attribute
    {
    }
}
