using System;

namespace Worm.Ui.Wpf.Annotations
{
    /// <summary>Marks a member kept for use outside this assembly (bindings, plug-ins).</summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class PublicAPIAttribute : Attribute
    {
    }
}
