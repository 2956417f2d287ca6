/*
 * Exposes six string fields through getters only: name, category, description, type name, display
 * name and default value.
 */
namespace QueryEngine
{
    class GridRow
    {
        private string name;
        private string category;
        private string description;
        private string typeName;
        private string displayName;
        private string defaultValue;

        public string GetName() => name;

        public string GetCategory()
        {
            return category;
        }


        public string GetDescription()
        {
            return description;
        }

        public string GetTypeName()
        {
            return typeName;
        }

        public string GetDisplayName()
        {
            return displayName;
        }


        public string GetDefaultValue()
        {
            return defaultValue;
        }
    }
}
