// Stand-in for Sirenix.OdinInspector, the editor's inspector attributes: declarations only,
// since they only shape the editor's inspector.
using System;

namespace Sirenix.OdinInspector
{
    public class VerticalGroupAttribute : Attribute
    {
        /// <summary>
        /// The group id is dropped in this stub, while Odin's attribute keeps it for its inspector.
        /// </summary>
        public VerticalGroupAttribute(string groupId) { }
        public float PaddingTop { get; set; }
        public float PaddingBottom { get; set; }
    }

    public class BoxGroupAttribute : Attribute { public BoxGroupAttribute(string group) { } }
    public class FoldoutGroupAttribute : Attribute { public FoldoutGroupAttribute(string groupName) { } }
    public class ShowIfAttribute : Attribute { public ShowIfAttribute(string condition, object optionalValue) { } }
    public class MultiLinePropertyAttribute : Attribute { }

    public class ListDrawerSettingsAttribute : Attribute
    {
        public bool Expanded { get; set; }
        public bool ShowIndexLabels { get; set; }
        public bool DraggableItems { get; set; }
        public bool ShowPaging { get; set; }
        public int NumberOfItemsPerPage { get; set; }
    }
}
