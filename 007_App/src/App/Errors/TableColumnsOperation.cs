/*
 * Reports the columns of one table. Execute runs DescribeKeySchemaOperation to record the hash
 * key, range key and attribute definitions. It then runs ListColumnsCommand with a row limit taken
 * from RowScanDepth; each resulting row names one column with the type and XPath seen in the
 * sample. BuildColumns merges those rows per column, sorts both groups, and writes the
 * attribute-definition columns first and then the remaining columns, with display names unique
 * across both groups. The public static keys name extra properties written on each column, which
 * SelectOperation and UpdateOperation read back.
 */
using System;

namespace App.Errors
{
    internal class TableColumnsOperation : BaseOperation, IOperation, IResultSink
    {
        public void Execute(IOperationContext context)
        {
            base.u(context);
            ILanguageService languageService = (ILanguageService)context.iM("language.service");
            IDataRow connection = languageService.ii("_connection");
            this.tableName = context.iR("tablename");
            this.internalTableName = base.s(this.tableName);
            base.L.dE("tablename", this.internalTableName);
            this.rows.Clear();
            this.u(new DescribeKeySchemaOperation(), base.L, this);
            // Only the first row of the describe run is read, so the key schema and attribute
            // definitions are expected in it.
            IDataRow schema = (IDataRow)this.rows.t(0);
            for (int i = 0; i < schema.xf("keyschema_attributename"); i++)
            {
                string attributeName = schema.dT("keyschema_attributename", i);
                string keyType = schema.dT("keyschema_keytype", i);
                // Key types other than HASH and RANGE are ignored, and if one type appears twice
                // the later attribute wins.
                if (keyType.Equals("HASH"))
                {
                    this.hashKey = attributeName;
                }
                else if (keyType.Equals("RANGE"))
                {
                    this.rangeKey = attributeName;
                }
            }
            for (int i = 0; i < schema.xf("attributedefinitions_attributename"); i++)
            {
                // Stored as name_type, e.g. id_S, so a sampled column matches only when both its
                // name and its type agree.
                this.attributeDefinitions.Add(schema.dT("attributedefinitions_attributename", i) + "_" + schema.dT("attributedefinitions_attributetype", i));
            }
            // Sample depth defaults to 50; a RowScanDepth that JsonHelper.ny reads as zero or
            // negative leaves it at 50.
            int num2 = 50;
            if (!JsonHelper.nP(connection.xd("RowScanDepth")))
            {
                int num3 = JsonHelper.ny(connection.xd("RowScanDepth"));
                if (num3 > 0)
                {
                    num2 = num3;
                }
            }
            base.L.dE("limit", string.Concat(num2));
            base.L.dE("SeparatorCharacter", SeparatorParser.o(connection.xd("SeparatorCharacter")));
            // Cleared so the describe row is not mixed into the column sample that BuildColumns
            // reads.
            this.rows.Clear();
            this.u(new ListColumnsCommand(), base.L, this);
            this.BuildColumns(context);
        }
        public void BuildColumns(IOperationContext context)
        {
            ILanguageService languageService = (ILanguageService)context.iM("language.service");
            IDataRow connection = languageService.ii("_connection");
            bool useSimpleNames = JsonHelper.G(connection.xd("UseSimpleNames"), false);
            KeyedMap<string, ColumnMapping> mappings = new KeyedMap<string, ColumnMapping>();
            ItemList<string> otherColumns = new ItemList<string>();
            ObjectList usedNames = new ObjectList();
            for (int i = 0; i < this.rows.y(); i++)
            {
                IDataRow row = (IDataRow)this.rows.t(i);
                string columnName = row.xd("amz:columnname");
                string type = row.xd("amz:type");
                // A sampled column equal in name and type to an attribute definition is skipped,
                // since the key loop writes it; the same name seen with another type still lands
                // in the other group.
                if (this.attributeDefinitions.Contains(columnName + "_" + type))
                {
                    continue;
                }
                // The first sighting of a name fixes its XPath; later sightings can only lower
                // TypeRank. Example: ranks 3 then 1 leave 1, and a later 2 is ignored.
                if (!otherColumns.Contains(columnName))
                {
                    ColumnMapping mapping = new ColumnMapping();
                    mapping.ColumnName = columnName;
                    mapping.XPath = row.xd("amz:xpath");
                    mapping.TypeRank = ColumnTypeMapper.y(type);
                    mappings.X(columnName, mapping);
                    otherColumns.Add(columnName);
                }
                else
                {
                    int rank = ColumnTypeMapper.y(type);
                    ColumnMapping existing = mappings.w(columnName);
                    if (rank < existing.TypeRank)
                    {
                        existing.TypeRank = rank;
                        mappings.X(columnName, existing);
                    }
                }
            }
            // Both groups are sorted so the output order does not depend on the order of the
            // sample.
            this.attributeDefinitions = this.SortNames(this.attributeDefinitions);
            otherColumns = this.SortNames(otherColumns);
            for (int i = 0; i < this.attributeDefinitions.o(); i++)
            {
                string definition = this.attributeDefinitions.C(i);
                // The definition is split at its last '_', so underscores inside the name survive.
                // For user_id_S (length 9, last '_' at index 7), StringUtil.o gets 0 and 7 and
                // StringUtil.e gets 8, giving user_id and S.
                string name = StringUtil.o(definition, 0, definition.Length - (definition.Length - definition.LastIndexOf('_')));
                string type = StringUtil.e(definition, definition.Length - (definition.Length - definition.LastIndexOf('_') - 1));
                string internalName = name;
                if (useSimpleNames)
                {
                    name = JsonHelper.nc(name);
                }
                // The lower-cased names recorded here are shared with the second loop, so a
                // non-key column whose name clashes with a key column gets a numeric suffix.
                name = this.MakeUnique(usedNames, name);
                usedNames.Add(name.ToLower());
                context.Eb("ColumnName", name);
                context.Eb(TableColumnsOperation.XPathKey, internalName);
                context.Eb("TableName", this.tableName);
                context.Eb(TableColumnsOperation.InternalNameKey, internalName);
                context.Eb("IsNullable", "false");
                context.Eb("IsKey", "true");
                context.Eb("Description", "The primary key column " + name + ".");
                // Attribute definitions that are neither the hash key nor the range key are
                // written as Secondary, and IsNullable, IsKey and Description are overwritten with
                // non-key values.
                if (internalName.Equals(this.hashKey))
                {
                    context.Eb(TableColumnsOperation.KeyTypeKey, "HASH");
                }
                else if (internalName.Equals(this.rangeKey))
                {
                    context.Eb(TableColumnsOperation.KeyTypeKey, "RANGE");
                }
                else
                {
                    context.Eb(TableColumnsOperation.KeyTypeKey, "Secondary");
                    context.Eb("IsNullable", "true");
                    context.Eb("IsKey", "false");
                    context.Eb("Description", "The secondary index " + name + ".");
                }
                this.X(context, type);
                context.Eb(TableColumnsOperation.InternalTypeKey, type);
                context.Eb("IsReadOnly", "false");
                context.iE();
            }
            // These columns take their XPath from the sample, while key columns use their stored
            // attribute name as the XPath.
            for (int i = 0; i < otherColumns.o(); i++)
            {
                string name = otherColumns.C(i);
                ColumnMapping mapping = mappings.w(name);
                // The stored type is the one for the lowest rank seen across the sample, turned
                // back into a type by ColumnTypeMapper.F.
                string type = ColumnTypeMapper.F(mapping.TypeRank);
                string internalName = name;
                if (useSimpleNames)
                {
                    name = JsonHelper.nc(name);
                }
                name = this.MakeUnique(usedNames, name);
                usedNames.Add(name.ToLower());
                context.Eb(TableColumnsOperation.XPathKey, mapping.XPath);
                context.Eb("ColumnName", name);
                context.Eb("TableName", this.tableName);
                context.Eb(TableColumnsOperation.InternalNameKey, internalName);
                context.Eb("IsKey", "false");
                context.Eb("IsDBGenerated", "false");
                this.X(context, type);
                context.Eb(TableColumnsOperation.InternalTypeKey, type);
                context.Eb("IsNullable", "true");
                context.Eb("IsReadOnly", "false");
                context.Eb("Description", "The column " + name + ".");
                context.iE();
            }
        }
        private string MakeUnique(ObjectList vector, string name)
        {
            // A name already taken in any letter case gets the first free suffix from 2 upward;
            // e.g. ID becomes ID2 when id is already used.
            if (vector.Contains(name.ToLower()))
            {
                for (int i = 2; i > 0; i++)
                {
                    if (!vector.Contains(name.ToLower() + i))
                    {
                        name = name + i;
                        break;
                    }
                }
            }
            return name;
        }
        /// <summary>
        /// Builds a new list and leaves source unchanged. Each entry goes to sorted.L at the index
        /// of the first entry that string.CompareTo ranks above it, or is appended otherwise. Equal
        /// entries fail the &lt; test, so duplicates follow their earlier copies.
        /// </summary>
        private ItemList<string> SortNames(ItemList<string> source)
        {
            ItemList<string> sorted = new ItemList<string>();
            for (int i = 0; i < source.o(); i++)
            {
                string text = source.C(i);
                bool flag = false;
                for (int j = 0; j < sorted.o(); j++)
                {
                    string text2 = sorted.C(j);
                    if (text.CompareTo(text2) < 0)
                    {
                        sorted.L(text, j);
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    sorted.Add(text);
                }
            }
            return sorted;
        }
        public string GetDescription()
        {
            TextBuffer buffer = new TextBuffer();
            buffer.xP("<rsb:info                     desc='Executes a stored procedure.'>");
            buffer.xP("<input name='*'               desc='Inputs may vary for various operations.' />");
            buffer.xP("<output name='tablename'           desc='Displayed table name.' />");
            buffer.xP("<output name='internaltablename'   desc='Internal table name.' />");
            buffer.xP("<output name='basetemplate'        desc='Base template for the table.' />");
            buffer.xP("</rsb:info>");
            string result = buffer.ToString();
            return result;
        }
        public void AddRow(IDataRow recArgs)
        {
            this.rows.Add(recArgs);
        }
        private int position = -1;
        private ObjectList rows = new ObjectList();
        private ItemList<string> attributeDefinitions = new ItemList<string>();
        private string hashKey = "";
        private string rangeKey = "";
        private string internalTableName = "";
        private string tableName = "";
        /// <summary>
        /// Property names written by BuildColumns on each column row and read back by
        /// SelectOperation and UpdateOperation; renaming one breaks those readers.
        /// </summary>
        public static string InternalNameKey = "other:internalname";
        public static string InternalTypeKey = "other:internaltype";
        public static string XPathKey = "other:xpath";
        public static string KeyTypeKey = "other:keytype";
    }
}
