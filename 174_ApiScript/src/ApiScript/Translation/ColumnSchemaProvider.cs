/*
 * Builds the column list for a table name that may point inside a collection. It resolves the name
 * to a TableReference, picks a sample source, and walks each sampled document along the
 * reference's path to tally per-field type histograms in a BsonTypeRegistry. Those histograms are
 * then turned into column definitions, and pseudo-columns are appended. ReadSampleColumns must run
 * first because it sets the tableReference field that GetFieldPath reads when CollectTypedArray
 * names its entries. Result-column reads are handed to a DirectSchemaGenerator instead of using
 * this sampling path.
 */
using System;

namespace ApiScript.Translation
{
    internal sealed class ColumnSchemaProvider : CollectionSchemaBase
    {
        /// <summary>
        /// Set by ReadSampleColumns and read by GetFieldPath; its Path is the node tree that
        /// sampled nodes are matched against and that field names are measured by.
        /// </summary>
        private TableReference tableReference;
        public ColumnSchemaProvider(MongoConnection connection, string collectionName)
            : base(connection, collectionName)
        {
        }
        protected internal override ColumnDefinition[] ReadSampleColumns(string schema, string table)
        {
            // The table name is wrapped in a query shape so that TableReference.Find can parse it
            // into a path tree and check it against the parent connection's catalog.
            QueryShape shape = QueryShape.j(table).d();
            tableReference = TableReference.Find(shape, Connection.GetParentConnection());
            string name = tableReference.Name;
            FieldPathNode path = tableReference.Path;
            ISampleSource source;
            // Source choice: an injected SampleSource wins. Otherwise, servers at or above
            // Version5_1 get a CollectionCursor. Older servers get a FindCommandRunner when
            // RowScanDepth is exactly -1 and a FindCommandCursor for any other depth.
            bool check = ((this.SampleSource) == null);
            if (!(check))
            {
                source = ((this.SampleSource));
            }
            else
            {
                check = (((this.Options).MinServerVersion.CompareTo(ServerVersion.Version5_1)) < 0);
                if (!(check))
                {
                    source = new CollectionCursor(Connection, schema, name);
                }
                else
                {
                    check = !(((this.Options).RowScanDepth == -1));
                    if (!(check))
                    {
                        source = new FindCommandRunner(Connection, schema, name);
                    }
                    else
                    {
                        source = new FindCommandCursor(Connection, schema, name);
                    }
                }
            }
            // Sampling is restricted to the reference path, so only fields reached along that path
            // get histograms.
            BsonTypeRegistry registry = this.CollectSampleStatistics(source, path, table);
            ChunkList<ColumnDefinition> columns = (this.BuildColumnsFromCollection(registry, CollectionName, schema));
            // Every table gets the built-in index pseudo-column, named with the PeriodsSeparator
            // escaping. A single count in histogram slot 16 gives it a type even though no sampled
            // data backs it.
            BsonTypeStatistics indexStats = new BsonTypeStatistics(CollectionSchemaBase.EscapePathSegment(((this.Options).BuiltInIndexColumn), ((this.Options).PeriodsSeparator)), true);
            indexStats.Label = ("This is a pseudo-column.");
            indexStats.Histogram[16]++;
            ColumnDefinition indexColumn = CollectionSchemaBase.ColumnFactory.CreateFromEntry(columns.Fx(), CollectionName, schema, table, indexStats, Connection);
            columns.Add(indexColumn);
            // When Options.Q is false, the id and parent-id pseudo-columns follow the index
            // column, built the same way. When it is true, the index column is the only
            // pseudo-column added.
            check = (this.Options).Q;
            if (!(check))
            {
                BsonTypeStatistics idStats = new BsonTypeStatistics(CollectionSchemaBase.EscapePathSegment(((this.Options).IdColumn), ((this.Options).PeriodsSeparator)), true);
                idStats.Label = ("This is a pseudo-column.");
                idStats.Histogram[16]++;
                ColumnDefinition idColumn = CollectionSchemaBase.ColumnFactory.CreateFromEntry(columns.Fx(), CollectionName, schema, table, idStats, Connection);
                columns.Add(idColumn);
                BsonTypeStatistics parentStats = new BsonTypeStatistics(CollectionSchemaBase.EscapePathSegment(((this.Options).ParentIdColumn), ((this.Options).PeriodsSeparator)), true);
                parentStats.Label = ("This is a pseudo-column.");
                parentStats.Histogram[16]++;
                ColumnDefinition parentColumn = CollectionSchemaBase.ColumnFactory.CreateFromEntry(columns.Fx(), CollectionName, schema, table, parentStats, Connection);
                columns.Add(parentColumn);
            }
            ColumnDefinition[] result = columns.L(typeof(ColumnDefinition));
            return result;
        }
        /// <summary>
        /// Delegates to a DirectSchemaGenerator over the parent connection and this connection. Any
        /// failure is rethrown as a plain Exception whose message StringHelper.sY produces from the
        /// caught exception, keeping the original as the inner exception.
        /// </summary>
        protected internal override ColumnDefinition[] ReadResultColumns(string schema, object context)
        {
            try
            {
                DirectSchemaGenerator generator = new DirectSchemaGenerator(Connection.GetParentConnection(), Connection, CollectionName);
                ColumnDefinition[] result = generator.ReadResultColumns(schema, context);
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(StringHelper.sY(ex), ex);
            }
        }
        /// <summary>
        /// Walks one sampled node against one step of the reference path. A node qualifies when its
        /// name equals the step name or its parent is a type 4 node, so elements under a type 4
        /// node pass whatever their names. Below a non-leaf step, walking continues only through
        /// type 3 and type 4 nodes, and scalar nodes end it. At a leaf step the node's children are
        /// tallied.
        /// </summary>
        private void CollectNodeColumns(BsonTypeRegistry registry, BsonNode node, FieldPathNode path)
        {
            bool matches = (node.Name.Equals(path.name) || (((node.Parent) != null) && (node.Parent.Type == 4)));
            if (!(matches))
            {
                return;
            }
            matches = !(path.isLeaf);
            if (!(matches))
            {
                int index = 0;
                while ((index < node.ChildCount()))
                {
                    BsonNode child = node.GetChildAt(index);
                    // Inside a type 3 node, a type 4 child goes to CollectLeafColumn. Every other
                    // pairing of node and child goes to CollectArrayColumns with the
                    // FlattenObjects option.
                    matches = (!(node.Type == 3) || !(child.Type == 4));
                    if (!(matches))
                    {
                        this.CollectLeafColumn(registry, child);
                    }
                    else
                    {
                        this.CollectArrayColumns(registry, child, this.Options.FlattenObjects);
                    }
                    index++;
                }
            }
            else
            {
                // Example for path a.b: a type 3 node named a sends its children on to step b. A
                // type 4 node named a keeps step a, so each of its elements, admitted by the
                // parent rule, is checked again at a and can then advance to b.
                FieldPathNode next = (((node.Type == 3)) ? (path.children.xp(0)) : (path));
                matches = ((node.Type != 3) && !(node.Type == 4));
                if (!(matches))
                {
                    int index = 0;
                    while ((index < node.ChildCount()))
                    {
                        BsonNode child = node.GetChildAt(index);
                        CollectNodeColumns(registry, child, next);
                        index++;
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// Type 3 nodes are not tallied here. Their children are recursed into, skipping type 4
        /// children entirely, and only nodes of other types reach the base implementation with the
        /// same FlattenObjects flag.
        /// </summary>
        protected internal override void CollectArrayColumns(BsonTypeRegistry registry, BsonNode node, bool flattenObjects)
        {
            bool notArray = !(3 == node.Type);
            if (!(notArray))
            {
                int index = 0;
                while ((index < node.ChildCount()))
                {
                    BsonNode child = node.GetChildAt(index);
                    notArray = !(child.Type == 4);
                    if (notArray)
                    {
                        CollectArrayColumns(registry, child, flattenObjects);
                    }
                    index++;
                }
            }
            else
            {
                base.CollectArrayColumns(registry, node, flattenObjects);
            }
            return;
        }
        /// <summary>
        /// Acts only on type 4 nodes. Type 3 elements recurse through CollectArrayColumns, and
        /// every other element is tallied under the name GetFieldPath gives it. Its statistics
        /// entry is created the first time that name is seen, so elements sharing a name share one
        /// histogram.
        /// </summary>
        protected internal override void CollectTypedArray(BsonTypeRegistry registry, BsonNode node)
        {
            bool skip = !(4 == node.Type);
            if (skip)
            {
                return;
            }
            int index = 0;
            while ((index < node.ChildCount()))
            {
                BsonNode child = node.GetChildAt(index);
                skip = !(3 == child.Type);
                if (!(skip))
                {
                    this.CollectArrayColumns(registry, child, this.Options.FlattenObjects);
                }
                else
                {
                    string fieldPath = GetFieldPath(child, this.Options);
                    BsonTypeStatistics stats = registry.FindByName(fieldPath);
                    skip = !((stats) == null);
                    if (!skip)
                    {
                        stats = new BsonTypeStatistics(fieldPath, false);
                        registry.Histograms.Add(stats);
                    }
                    int[] histogram = stats.Histogram;
                    // Only the low byte of the type picks the histogram slot; for example a type
                    // value of 258 would count under slot 2.
                    int type = child.Type & 255;
                    histogram[type]++;
                    // With column size detection on, Count keeps the largest length of the string
                    // Dp returns after Vk is given the element. For example, lengths 3, then 7,
                    // then 5 leave Count at 7.
                    skip = !((this.Options).ColumnSizeDetect);
                    if (!(skip))
                    {
                        StringLengths.Vk(child);
                        string text = ((string)StringLengths.Dp());
                        stats.Count = Math.Max(stats.Count, text.Length);
                    }
                }
                index++;
            }
        }
        /// <summary>
        /// Builds the node's full name, then builds a prefix from the reference path and passes the
        /// prefix's c() value with the name to StringUtility.A. The name of a scalar whose parent
        /// is a type 4 node ends the prefix one step earlier.
        /// </summary>
        protected internal override string GetFieldPath(BsonNode node, ConnectionSettings settings)
        {
            string path = this.BuildPath(node, true, settings);
            bool inArray = node.Type != 4 && node.Type != 3 && node.Parent.Type == 4;
            FieldPathNode current = tableReference.Path;
            PathBuilder prefix = new PathBuilder();
            // Trace with "." as separator and reference path a then b, where b has no children.
            // Normally the prefix becomes "a.b" and then "a.b." after the loop. For a scalar
            // inside an array, the loop stops after "a", because the step after a has no children,
            // giving "a.".
            do
            {
                bool proceed = prefix.c() > 0;
                if (proceed)
                {
                    prefix.MN(settings.PeriodsSeparator);
                }
                current = current.children.xp(0);
                proceed = (!(inArray) || !(((current.children) == null)));
                if (!(proceed))
                {
                    break;
                }
                prefix.MN(CollectionSchemaBase.EscapePathSegment(current.name, settings.PeriodsSeparator));
                proceed = (!(inArray) || !(((current.children.xp(0).children) == null)));
                if (!(proceed))
                {
                    break;
                }
            }
            while (((current.children) != null) && (current.children.Fx() > 0));
            bool hasPrefix = prefix.c() > 0;
            if (hasPrefix)
            {
                prefix.MN(settings.PeriodsSeparator);
            }
            string result = StringUtility.A(path, prefix.c());
            return result;
        }
        /// <summary>
        /// Pulls documents from the source until DW reports no more, tallying each document's
        /// top-level fields against the node at path.children.xp(0).
        /// </summary>
        private BsonTypeRegistry CollectSampleStatistics(ISampleSource source, FieldPathNode path, string table)
        {
            BsonTypeRegistry registry = new BsonTypeRegistry(table);
            bool idAdded = (false);
            for (; ; )
            {
                bool hasNext = (false);
                // A failure while advancing is logged through Connection.Log and ends sampling as
                // if the source were exhausted. The registry keeps whatever was tallied before the
                // failure.
                try
                {
                    hasNext = source.DW();
                }
                catch (Exception ex)
                {
                    Connection.Log(StringHelper.sY(ex), 0);
                }
                if (!(hasNext))
                {
                    break;
                }
                BsonNode document = source.DR();
                // Only the first document creates the escaped P_id pseudo-column, typed from the
                // type of its _id field. Later documents leave that entry untouched, even if their
                // _id types differ.
                hasNext = idAdded;
                if (!(hasNext))
                {
                    BsonNode idNode = document.FindChildByName("_id");
                    BsonTypeStatistics idStats = new BsonTypeStatistics(CollectionSchemaBase.EscapePathSegment("P_id", ((this.Options).PeriodsSeparator)), true);
                    idStats.Label = ("This is a pseudo-column.");
                    idStats.Histogram[idNode.Type & 255]++;
                    hasNext = !((this.Options).ColumnSizeDetect);
                    if (!(hasNext))
                    {
                        StringLengths.Vk(idNode);
                        string text = ((string)StringLengths.Dp());
                        idStats.Count = Math.Max(idStats.Count, text.Length);
                    }
                    registry.Histograms.Add(idStats);
                    idAdded = (true);
                }
                for (int index = 0; (index < document.ChildCount()); index++)
                {
                    BsonNode child = document.GetChildAt(index);
                    CollectNodeColumns(registry, child, path.children.xp(0));
                }
            }
            BsonTypeRegistry result = (registry);
            return result;
        }
    }
}
