/*
 * Holds one column's name parts and joins schema and name with a slash into a qualified name,
 * which Matches tries as one of three candidates.
 */
using System;

namespace rxo220u
{
    internal sealed class ColumnReference
    {
        public string Name;

        public string FieldName;

        public string SchemaName;

        public string ColumnName;

        public ColumnReference()
        {
            this.Name = "";
            this.FieldName = "";
            this.SchemaName = "";
            this.ColumnName = "";
        }

        /// <summary>
        /// Uses the argument as both Name and ColumnName, while FieldName stays empty.
        /// </summary>
        public ColumnReference(string fieldName)
        {
            this.Name = fieldName;
            this.FieldName = "";
            this.SchemaName = "";
            this.ColumnName = fieldName;
        }

        public ColumnReference(string fieldName, string name, string schemaName, string columnName)
        {
            this.Name = name;
            this.FieldName = fieldName;
            this.SchemaName = schemaName;
            this.ColumnName = columnName;
        }

        public string GetQualifiedName()
        {
            string text = this.Name;
            // A slash is added only when a non-empty schema lacks one at its end, so "dbo" or
            // "dbo/" with "col" both give "dbo/col", and an empty schema gives "col".
            if (this.SchemaName.Length > 0 && !this.SchemaName.EndsWith("/"))
            {
                text = "/" + text;
            }
            text = this.SchemaName + text;
            return text;
        }

        public bool Matches(string value)
        {
            // Tries ColumnName, then Name, then the qualified name, and stops at the first cuZ.U
            // that is true. The qualified name is passed as the second argument, not the first.
            return cuZ.U(this.ColumnName, value) || cuZ.U(this.Name, value) || cuZ.U(value, this.GetQualifiedName());
        }
    }
}
