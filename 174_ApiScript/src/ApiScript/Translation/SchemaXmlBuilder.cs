/*
 * Generates XML fragments that describe a table's schema: one attr element per column, api:set
 * elements for collection and schema, and a schema attribute. BuildAttributeXml and BuildSetXml
 * both write into the single PathBuilder field. Each calls builder.t(0) first and returns the
 * builder's ToString().
 */
namespace ApiScript.Translation
{
    internal class SchemaXmlBuilder : MV
    {
        private readonly PathBuilder builder = new PathBuilder();

        protected internal override string BuildAttributeXml()
        {
            Session session = this.E.Oq();
            this.builder.t(0);
            bool hasKey = false;
            for (int index = 0; index < this.f(); ++index)
            {
                // Each column arrives as name, type text, precision and scale. FieldMerger.n turns
                // the type text into a numeric code, and SchemaLoader.j turns that code into the
                // emitted type name.
                string[] parts = this.v(index);
                string name = parts[0];
                int type = FieldMerger.n(parts[1]);
                string typeName = SchemaLoader.j(type);
                this.builder.MN("    <attr name=\"" + StringHelper.qh(name, false, true) + "\" xs:type=\"" + typeName + "\"");
                // A column matching "_id" under StringHelper.SY becomes the key; every other
                // column is written as nullable.
                if (StringHelper.SY("_id", name))
                {
                    hasKey = true;
                    this.builder.MN(" key = \"true\"");
                }
                else
                    this.builder.MN(" isNullable = \"true\"");
                string precision = parts[2];
                string scale = parts[3];
                // Precision is written only for type codes 14, 10, 11, 12, 15, 8 and 7, and scale
                // only for 17, 6 and 7, from session.OS(type) when the column gives none. For
                // example, type 7 with precision "18" and an empty scale gets precision="18", a
                // scale from session.OS(7) and columnsize="18".
                if ((type == 14 || type == 10 || type == 11 || type == 12 || type == 15 || type == 8 || type == 7) && (precision != null && precision.Length > 0))
                    this.builder.MN(" precision = \"" + precision + "\"");
                if ((type == 17 || type == 6 || type == 7) && (scale != null && scale.Length > 0))
                    this.builder.MN(" scale = \"" + scale + "\"");
                else if (type == 17 || type == 6 || type == 7)
                    this.builder.MN(" scale = \"" + session.OS(type) + "\"");
                // Columnsize copies the precision for any type that has one, not only the types
                // listed above.
                if (precision != null && precision.Length > 0)
                    this.builder.MN(" columnsize = \"" + precision + "\"");
                this.builder.MN(" readonly = \"false\"");
                this.builder.MN(" other:bsonpath = \"$." + name + "\"");
                this.builder.MN("/>\r\n");
            }
            // Without a key column, a string _id key mapped to bson:ObjectId is appended, so the
            // output always has at least one key attr.
            if (!hasKey)
                this.builder.MN("    <attr name=\"_id\" xs:type=\"string\" key=\"true\" other:datasourcedatatype = \"bson:ObjectId\" other:bsonpath = \"$._id\"/>   \r\n");
            string result = this.builder.ToString();
            return result;
        }

        protected internal override string BuildSetXml()
        {
            this.builder.t(0);
            this.builder.MN("  <api:set attr=\"collection\" value=\"" + this.y.NR("TableName") + "\"/>\n");
            this.builder.MN("  <api:set attr=\"schema\" value=\"" + this.y.NR("SchemaName") + "\"/>\n");
            string result = this.builder.ToString();
            return result;
        }

        protected internal override string BuildSchemaAttribute()
        {
            // The SchemaName value is passed through SharedHelpers.RequireNotNull under the label
            // "schema" before it is embedded.
            string result = "other:schema=\"" + SharedHelpers.RequireNotNull<string>(this.y.NR("SchemaName"), "schema") + "\"";
            return result;
        }

        protected internal override string GetSchemaName(string name)
        {
            string result = "";
            return result;
        }
    }
}
