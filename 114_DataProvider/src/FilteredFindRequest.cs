/*
 * Specializes a find request for one CollectionInfo: the projection is narrowed to a SourceMapping
 * named after the collection plus qualifying columns, and filter comparisons are rewritten before
 * the base writer emits them. An unqualified "P_id" column is renamed "_id" and given a ColumnRef
 * resolved from the schema definition. A column whose iJ() resolves to a child CollectionInfo is
 * written as a nested $elemMatch under that child's qualified name, and anything else falls
 * through to FindRequest unchanged.
 */
using System;

namespace DataProvider
{
    sealed class FilteredFindRequest : FindRequest
    {
        /// <summary>
        /// Supplies the name of the mapping that heads the projection built in BuildFieldList.
        /// </summary>
        private readonly CollectionInfo collection;

        protected internal FilteredFindRequest(IDataSource dataSource, ConnectionSettings settings, CollectionInfo collection) : base(dataSource, settings)
        {
            this.collection = collection;
        }

        protected internal override ItemList<SelectedField> BuildFieldList(Collection<ColumnDefinition> columns)
        {
            // The collection-named mapping goes in first, so it is present even when Schema.B() is
            // false and no other column is kept.
            Collection<ColumnDefinition> selected = new Collection<ColumnDefinition>();
            SourceMapping idColumn = new SourceMapping(this.collection.GetName());
            selected.Add(idColumn);
            if (!Schema.B()) {
                return base.BuildFieldList(selected);
            }
            for (int index = 0; index < columns.B(); index++) {
                ColumnDefinition column = columns.X(index);
                bool include = false;
                // A column is kept only when iJ() is non-null and NameUtil.TF(Schema.M(),
                // column.l()) is false; columns with a null iJ() are dropped.
                if (!(column.iJ() == null || NameUtil.TF(Schema.M(), column.l()))) {
                    include = true;
                }
                if (include) {
                    selected.Add(column);
                }
            }
            return base.BuildFieldList(selected);
        }

        protected internal override void WriteFieldExpression(BsonDocumentWriter writer, BinaryExpression expression)
        {
            TableSource left = expression.ih();
            TableSource right = expression.iZ();
            if (!(left is ColumnDefinition)) {
                base.WriteFieldExpression(writer, expression);
                return;
            }
            ColumnDefinition column = (ColumnDefinition)left;
            if (null == column.iJ()) {
                if (NameUtil.TF("P_id", column.A())) {
                    ColumnDefinition idColumn = new SourceMapping("_id");
                    ColumnRef reference = null;
                    // If resolving the collection name or definition throws, reference stays null
                    // and null is passed to D, so the comparison is still written against "_id".
                    try {
                        string collectionName = SearchHelpers.ResolveCollectionName(Schema, Config);
                        ScriptText definition = BulkInserter.s(Database, null, collectionName, Schema.A());
                        ColumnInfo idInfo = definition.Y("P_id");
                        reference = new ColumnRef(idInfo);
                    } catch (Exception) {
                    }
                    idColumn.D(reference);
                    // The rebuilt expression keeps the operator dU() and the right operand,
                    // swapping only the left column.
                    base.WriteFieldExpression(writer, new BinaryExpression(idColumn, expression.dU(), expression.iZ()));
                    return;
                } else {
                    base.WriteFieldExpression(writer, expression);
                    return;
                }
            } else {
                // When TryCreate yields null the column is not treated as nested and the
                // expression is written as is.
                CollectionInfo child = CollectionInfo.TryCreate(column.iJ(), Database);
                if (null == child) {
                    base.WriteFieldExpression(writer, expression);
                    return;
                }
                // Opens the outer element named by the child's qualified name; the final
                // EndElement closes it after the inner $elemMatch element.
                writer.BeginElement(child.GetQualifiedName(), 3);
                if (NameUtil.TF("P_id", column.A())) {
                    column = new SourceMapping("_id");
                }
                int valueType;
                if (right.iS()) {
                    SqlValue value = right.im();
                    valueType = value.GetTypeCode();
                } else {
                    // When iS() is false there is no value to ask, so 16 is used as the value
                    // type.
                    valueType = 16;
                }
                string collectionName;
                if (column.iJ() != null) {
                    collectionName = SearchHelpers.ResolveCollectionName(column.iJ(), Config);
                } else {
                    collectionName = SearchHelpers.ResolveCollectionName(Schema, Config);
                }
                string tableName = column.iJ() != null ? column.iJ().A() : Schema.Y();
                int bsonType;
                // A column with X() set takes its type from GetSqlTypeCode; otherwise
                // ComputeBsonType derives it from the database, resolved collection and table
                // names, column name and value type.
                if (column.X() != null) {
                    bsonType = SchemaReader.GetSqlTypeCode(column.X().W().p());
                } else {
                    bsonType = FilterWriter.ComputeBsonType(Database, collectionName, tableName, column.A(), valueType);
                }
                writer.BeginElement("$elemMatch", 3);
                FilterWriter.WriteComparison(column.A(), expression.dU(), right, bsonType, writer);
                writer.EndElement();
                writer.EndElement();
            }
        }
    }
}
