// Stand-in for FullInspector's inspector attributes: markers that only shape the editor's
// inspector (grouping, showing properties, buttons, text areas); they have no run-time effect.
using System;

namespace FullInspector
{
    /// <summary>
    /// Puts the member in a named inspector tab.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class InspectorCategoryAttribute : Attribute
    {
        public InspectorCategoryAttribute(string category)
        {
        }
    }

    /// <summary>
    /// Shows a property or non-public field in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ShowInInspectorAttribute : Attribute
    {
    }

    /// <summary>
    /// Shows a button in the inspector that calls the method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class InspectorButtonAttribute : Attribute
    {
    }

    /// <summary>
    /// Edits a string in a multi-line text area of the given height.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorTextAreaAttribute : Attribute
    {
        public InspectorTextAreaAttribute(float height = 250f)
        {
        }
    }
}
