/*
 * Holds everything a schema parse collects for later model building: element definitions in two
 * lookup tables, code lists keyed by field name, and the top-level elements in the order they were
 * added. It also keeps the schema's name, version and nesting level. SchemaFileParser and
 * FieldRecordReader fill it, and SchemaModelBuilder reads it once parsing is done.
 */
using System.Collections;

namespace Archiving
{
    internal sealed class SchemaDefinition : ClaimBase
    {
        /// <summary>
        /// 0 when the Meta agency is "X12" and 1 otherwise, as set by ApplyMetaInfo.
        /// BuildSchemaModel maps these two values to the standard names it records.
        /// </summary>
        private int nestingLevel;

        private System.Collections.Hashtable elementsByName = new System.Collections.Hashtable();
        private System.Collections.Hashtable elementsByRef = new System.Collections.Hashtable();
        private System.Collections.Hashtable fieldGroups = new System.Collections.Hashtable();

        private string schemaName;
        private string schemaVersion;
        private ObjectList rootElements = new ObjectList();

        public int GetNestingLevel()
        {
            int c = this.nestingLevel;
            return c;
        }

        public void SetNestingLevel(int n)
        {
            this.nestingLevel = n;
        }

        public string GetSchemaName()
        {
            string c = this.schemaName;
            return c;
        }

        public void SetSchemaName(string c)
        {
            this.schemaName = c;
        }

        public string GetSchemaVersion()
        {
            string c = this.schemaVersion;
            return c;
        }

        public void SetSchemaVersion(string c)
        {
            this.schemaVersion = c;
        }

        public void AddElementByName(SchemaElement2 n)
        {
            CollectionUtil.D(elementsByName, n.GetName(), n);
        }

        public SchemaElement2 GetElementByName(string c)
        {
            SchemaElement2 i = (SchemaElement2)CollectionUtil.s(elementsByName, c);
            return i;
        }

        /// <summary>
        /// The table is keyed by the element's own name, not its referenced name, so
        /// GetElementByRef finds the element whose GetName equals the given string.
        /// </summary>
        public void AddElementByRef(SchemaElement2 n)
        {
            CollectionUtil.D(elementsByRef, n.GetName(), n);
        }

        public SchemaElement2 GetElementByRef(string c)
        {
            SchemaElement2 i = (SchemaElement2)CollectionUtil.s(elementsByRef, c);
            return i;
        }

        public void AddFieldGroup(string c, ObjectList qa)
        {
            CollectionUtil.D(fieldGroups, c, qa);
        }
        public ObjectList GetFieldGroup(string c)
        {
            ObjectList i = (ObjectList)CollectionUtil.s(fieldGroups, c);
            return i;
        }

        public ObjectList GetRootElements()
        {
            ObjectList c = rootElements;
            return c;
        }

        public void AddRootElement(SchemaElement2 n)
        {
            this.rootElements.Add(n);
        }
    }
}
