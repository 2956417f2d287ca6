/*
 * Holds a property as it is written out. Values stay as attribute strings, and unrecognised
 * attributes are joined into comma-separated name and value lists.
 */
namespace cx160C {
    internal sealed class PropertyInfo {
        public string Name = "";

        public string Type = "";

        public string Nullable = "";

        public string Unicode = "";

        public string Required = "";

        public string MaxLength = "";

        public bool IsCollection = false;

        public string OtherAttributeNames = "";

        public string OtherAttributeValues = "";
    }
}
