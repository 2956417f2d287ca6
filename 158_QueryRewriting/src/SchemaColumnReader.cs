/*
 * Lists a table's columns as NamedExpression entries. Descriptors are looked up by the target's
 * catalog, schema and table, only those whose IsSigned is true are kept, and GetNativeTypeName
 * supplies both expression arguments.
 */
namespace QueryRewriting
{
    class SchemaColumnReader : ColumnReaderBase
    {
        public virtual ColumnCollection<NamedReference> ReadColumns(ConfigSource source, QueryContext context, DbObject target)
        {
            ColumnCollection<NamedReference> columns = new ColumnCollection<NamedReference>(); MappingSpec spec = target.GetIdentifier(); ColumnDescriptor[] descriptors = context.GetColumns(spec.GetCatalog(), spec.GetSchema(), spec.GetTable());
            for (int i = 0; i < descriptors.Length; i++) { ColumnDescriptor descriptor = descriptors[i]; string name = descriptor.GetNativeTypeName(); if (descriptor.IsSigned()) { columns.Add(new NamedExpression(name, name)); } }
            ColumnCollection<NamedReference> result = columns; return result;
        }
    }
}
