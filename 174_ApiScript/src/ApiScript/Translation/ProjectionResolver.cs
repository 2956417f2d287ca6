/*
 * Infers column definitions for a collection by sampling its documents. Each entry point picks a
 * sample source, ScanDocuments tallies per-field type histograms into a BsonTypeRegistry, and the
 * registry is turned into ColumnDefinitions. ReadSampleColumns builds columns straight from the
 * registry and appends the built-in index column last. ReadResultColumns instead adds that
 * column's statistics to the registry and lets BuildSqlColumns shape columns around the request's
 * document list and query shape.
 */
using System;

namespace ApiScript.Translation
{
    internal sealed class ProjectionResolver : CollectionSchemaBase
    {
        public ProjectionResolver(MongoConnection c, string e) : base(c, e)
        {
        }

        protected internal override ColumnDefinition[] ReadSampleColumns(string c, string e)
        {
            var shape = QueryShape.j(e).d();
            var table = TableReference.Find(shape, Connection.GetParentConnection());
            var collection = table.Name;
            var path = table.Path;
            var source = (ISampleSource)null;
            // A preset SampleSource always takes priority over building a new source.
            if (this.SampleSource != null)
            {
                source = this.SampleSource;
            }
            else
            {
                // RowScanDepth -1 selects SingleBatchCursor or FindCommandRunner, and any other
                // depth selects BatchCursor or FindCommandCursor. In each pair the first class is
                // used when MinServerVersion is 5.1 or higher; ReadResultColumns repeats the same
                // choice.
                if (this.Options.RowScanDepth == -1)
                {
                    if (this.Options.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0)
                    {
                        source = new SingleBatchCursor(Connection, c, collection);
                    }
                    else
                    {
                        source = new FindCommandRunner(Connection, c, collection);
                    }
                }
                else
                {
                    if (this.Options.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0)
                    {
                        source = new BatchCursor(Connection, c, collection);
                    }
                    else
                    {
                        source = new FindCommandCursor(Connection, c, collection);
                    }
                }
            }
            var registry = this.ScanDocuments(source, path, e);
            var columns = this.BuildColumnsFromCollection(registry, CollectionName, c);
            // The index column gets one count at histogram slot 16 and takes position
            // columns.Fx(), so it comes after every sampled column.
            var indexStatistics = new BsonTypeStatistics(CollectionSchemaBase.EscapePathSegment(this.Options.BuiltInIndexColumn, this.Options.PeriodsSeparator), true);
            indexStatistics.Histogram[16]++;
            var indexColumn = CollectionSchemaBase.ColumnFactory.CreateFromEntry(columns.Fx(), CollectionName, c, e, indexStatistics, Connection);
            columns.Add(indexColumn);
            var result = columns.L(typeof(ColumnDefinition));
            return result;
        }

        protected internal override ColumnDefinition[] ReadResultColumns(string c, object e)
        {
            var statement = (FindRequest)e;
            var documents = statement.RW();
            var shape = statement.RF();
            var table = TableReference.Find(shape, Connection.GetParentConnection());
            var path = table.Path;
            var collection = table.Name;
            var source = (ISampleSource)null;
            if (this.SampleSource != null)
            {
                source = this.SampleSource;
            }
            else
            {
                if (this.Options.RowScanDepth == -1)
                {
                    if (this.Options.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0)
                    {
                        source = new SingleBatchCursor(Connection, c, collection);
                    }
                    else
                    {
                        source = new FindCommandRunner(Connection, c, collection);
                    }
                }
                else
                {
                    if (this.Options.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0)
                    {
                        source = new BatchCursor(Connection, c, collection);
                    }
                    else
                    {
                        source = new FindCommandCursor(Connection, c, collection);
                    }
                }
            }
            var registry = this.ScanDocuments(source, path, shape.E());
            // Here the index statistics join the registry before columns are built, instead of
            // being appended as a finished column.
            var indexStatistics = new BsonTypeStatistics(CollectionSchemaBase.EscapePathSegment(this.Options.BuiltInIndexColumn, this.Options.PeriodsSeparator), true);
            indexStatistics.Histogram[16]++;
            registry.Histograms.Add(indexStatistics);
            var columns = this.BuildSqlColumns(CollectionName, c, documents, shape, registry);
            var result = columns.L(typeof(ColumnDefinition));
            return result;
        }

        /// <summary>
        /// Get the field information of the table.
        /// </summary>
        private BsonTypeRegistry ScanDocuments(ISampleSource c, FieldPathNode e, string h)
        {
            // The loop ends on the first false from c.DW(). An exception from DW() is logged and
            // also ends the scan, so the method returns whatever was gathered so far.
            var registry = new BsonTypeRegistry(h);
            var idAdded = false;
            while (true)
            {
                var hasNext = false;
                try
                {
                    hasNext = c.DW();
                }
                catch (Exception e1)
                {
                    Connection.Log(StringHelper.sY(e1), 0);
                }
                if (!hasNext)
                {
                    break;
                }
                var document = c.DR();
                // The _id statistics come from the first document only. They are stored under the
                // escaped name P_id, and the type masked to 0-255 is used as the histogram slot.
                if (!idAdded)
                {
                    var idNode = document.FindChildByName("_id");
                    var idStatistics = new BsonTypeStatistics(CollectionSchemaBase.EscapePathSegment("P_id", this.Options.PeriodsSeparator), true);
                    idStatistics.Histogram[idNode.Type & 255]++;
                    // With ColumnSizeDetect, Count is raised to the length of the string that
                    // StringLengths.Dp() gives after Vk(idNode).
                    if (this.Options.ColumnSizeDetect)
                    {
                        StringLengths.Vk(idNode);
                        var idText = (String)StringLengths.Dp();
                        idStatistics.Count = System.Math.Max(idStatistics.Count, idText.Length);
                    }
                    registry.Histograms.Add(idStatistics);
                    idAdded = true;
                }
                // A document without a node at path e adds nothing beyond the _id statistics.
                var node = DocumentValueReader.FindNode(document, e);
                if (node == null)
                {
                    continue;
                }
                for (int i = 0; i < node.ChildCount(); ++i)
                {
                    var child = node.GetChildAt(i);
                    // The children of a code-3 child are cloned and collected one by one, while
                    // code-4 children are skipped entirely.
                    if (child.Type == 3)
                    {
                        for (int j = 0; j < child.ChildCount(); ++j)
                        {
                            this.CollectArrayColumns(registry, ElementTreeWriter.CloneNodeTree(child.GetChildAt(j)), false);
                        }
                        continue;
                    }
                    if (child.Type == 4)
                    {
                        continue;
                    }
                    // Any other child is collected as a new leaf that copies its type and value
                    // and is named by GetFieldPath applied to child.Parent.
                    var fieldPath = GetFieldPath(child.Parent, this.Options);
                    var leaf = new BsonNode();
                    leaf.Name = fieldPath;
                    leaf.Type = child.Type;
                    leaf.Value = child.Value;
                    this.CollectArrayColumns(registry, leaf, false);
                }
            }
            return registry;
        }
    }
}
