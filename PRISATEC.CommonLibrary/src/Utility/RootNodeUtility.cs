/*
 * Models the navigation tree that ServiceTools deserializes: a root holding top-level nodes plus
 * version and naming strings, with each node nesting its children in items. Without JsonProperty
 * attributes, keys bind by property name, case-insensitively.
 */
namespace PRISATEC.CommonLibrary.Utility
{
    public class RootNodeUtility
    {
        public TreeNodeUtility[] RootNodes { get; set; }

        public string Version { get; set; }

        public string ApplicationName { get; set; }

        public string SymbolName { get; set; }
    }

    public class TreeNodeUtility
    {
        public int Type { get; set; }
        public string text { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }
        public string Desc { get; set; }
        public string Icon { get; set; }
        public string Priority { get; set; }
        public string ParentId { get; set; }
        public string UniqueKeyId { get; set; }
        public string Reference { get; set; }
        public TreeNodeUtility[] items { get; set; }
    }
}
