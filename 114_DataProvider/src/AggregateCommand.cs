/*
 * Builds an aggregate command document from a find request. The request's filters, grouping, sort,
 * projection, skip and limit become numbered stages in a pipeline array, and the whole command is
 * optionally nested under $query next to a read preference. GetOpeningBytes drives WriteAggregate
 * and WritePipeline, which call the stage writers in a fixed order. The group stage names each
 * entry of Fields g0, g1 and so on, and the later match, sort and project stages refer to those
 * names, so an entry's index in Fields is the key shared between stages. The _matchStage field
 * tells WriteFieldExpression whether the match being written runs before or after grouping.
 */
using System;

namespace DataProvider
{
    internal sealed class AggregateCommand : FindRequest
    {
        /// <summary>
        /// These are the values of _matchStage. With MatchBeforeGroup, filter columns keep their
        /// own names. Any other value, including the initial 0, makes WriteFieldExpression rename
        /// columns found in Fields to their g names.
        /// </summary>
        private const int MatchAfterGroup = 1;
        private const int MatchBeforeGroup = 2;

        /// <summary>
        /// WritePipeline sets this just before it writes each match stage, and WriteFieldExpression
        /// reads it while that stage's filter is written.
        /// </summary>
        private int _matchStage;

        protected internal AggregateCommand(
            IDataSource source,
            ConnectionSettings settings) : base(source, settings)
        {

        }

        protected internal override byte[] GetOpeningBytes()
        {
            BsonDocumentWriter document = new BsonDocumentWriter(null);

            // create the aggregate command
            document.BeginDocument();
            // When qp of the read preference is false, the aggregate elements are nested under
            // $query and the read preference is written beside them. Otherwise they sit at the top
            // level of the command.
            if (!NameUtil.qp(Config.ReadPreference))
            {
                document.BeginElement("$query", 3);
                WriteAggregate(document);
                document.EndElement();
                QueryTranslatorBase.WriteReadPreference(document, Config.ReadPreference);
            }
            else
            {
                WriteAggregate(document);
            }
            document.EndDocument();

            return document.ToBytes();
        }

        protected internal override void WriteFieldExpression(BsonDocumentWriter document, BinaryExpression expression)
        {
            TableSource left = expression.ih();
            if (left is ColumnDefinition)
            {
                // The Options match runs before $group, so the original field names still exist
                // and the expression is written unchanged.
                if (_matchStage == MatchBeforeGroup)
                {
                    base.WriteFieldExpression(document, expression);
                    return;
                }

                // Only a column that matches an entry of Fields is renamed. A column that matches
                // none falls through to the base writer unchanged.
                ColumnDefinition field = QueryTranslatorBase.FilterWriter.FindField(Fields, (ColumnDefinition)left);
                if (field != null)
                {
                    // after the group stage the field is known as {"g" + index}
                    int index = Fields.IndexOf(field);
                    // For example, with Fields holding name and sum(price), a LimitInfo condition
                    // whose left side is sum(price) is written against g1.
                    ColumnDefinition modifiedKey = new SourceMapping("g" + index);

                    ColumnRef scope;
                    // The renamed key reuses the field's scope when it has one. Otherwise it gets
                    // a new ColumnRef built from the field's name and a value taken from
                    // expression.iZ().
                    if (field.GetScope() != null)
                    {
                        scope = field.GetScope();
                    }
                    else
                    {
                        ColumnInfo info = new ColumnInfo(field.GetName(), expression.iZ().im().q(), 2000);
                        scope = new ColumnRef(info);
                    }
                    modifiedKey.SetScope(scope);

                    // A new BinaryExpression is built, so the caller's expression is left
                    // untouched, and dU() and iZ() are passed through as they are.
                    base.WriteFieldExpression(document, new BinaryExpression(modifiedKey, expression.dU(), expression.iZ()));
                    return;
                }
            }
            base.WriteFieldExpression(document, expression);
        }

        /// <summary>
        /// Writes the body of the $sort stage. Sorting runs after $group, so a sort column found in
        /// Fields is written under its g name, and other columns keep the key from X(). Ascending
        /// writes 1, and every other direction writes -1.
        /// </summary>
        protected internal override void WriteSortDocument(BsonDocumentWriter document, Collection<FilterNode> fields)
        {
            using (Enumerator2<FilterNode> sortFields = fields.Enumerate())
            {
                while (sortFields.MoveNext())
                {
                    FilterNode sort = sortFields.Current;
                    ColumnDefinition field = QueryTranslatorBase.FilterWriter.FindField(Fields, (ColumnDefinition)sort.B());
                    string key = sort.X();
                    if (field != null)
                    {
                        int index = Fields.IndexOf(field);
                        key = "g" + index;
                    }

                    document.BeginElement(key, 16);
                    if (sort.l() == SortDirection.Ascending)
                    {
                        document.SetValue("1");
                    }
                    else
                    {
                        document.SetValue("-1");
                    }
                    document.EndElement();
                }
            }
        }

        private void WriteAggregate(BsonDocumentWriter document)
        {
            // The aggregate value comes from Schema.A(), the same call DropCommand uses for its
            // drop element.
            document.BeginElement("aggregate", 2);
            document.SetValue(Schema.A());
            document.EndElement();

            document.BeginElement("pipeline", 4);
            WritePipeline(document);
            document.EndElement();

            // The empty cursor option is written only for MinServerVersion 3.5 (j.i) or later.
            if (!(Config.MinServerVersion.j < 3 || (Config.MinServerVersion.j == 3 && Config.MinServerVersion.i < 5)))
            {
                // For example, a minimum version of 3.4 leaves this element out, while 3.5 or 4.0
                // writes it with nothing inside.
                document.BeginElement("cursor", 3);
                document.EndElement();
            }
        }

        /// <summary>
        /// Stage order matters: the Options match, then group, then the LimitInfo match (which sees
        /// g names), then sort, project, skip and limit.
        /// </summary>
        private void WritePipeline(BsonDocumentWriter document)
        {
            // The counter starts at -1 and is raised just before each stage, so the array keys
            // stay consecutive from 0 whichever stages are left out. With no Options and no
            // LimitInfo, for example, the group stage is 0 and the sort stage is 1.
            int stage = -1;

            if (Options != null)
            {
                _matchStage = MatchBeforeGroup;
                stage++;
                document.BeginElement(stage.ToString(), 3);
                WriteMatchStage(document, Options);
                document.EndElement();
            }

            // When IsComplete holds, the group-by list is every entry of Fields followed by every
            // entry of Projections, and WriteGroupStage keys the group only on the SourceMapping
            // entries among them. Without IsComplete, the Projections alone are used, and with
            // neither, no group stage is written.
            if (IsComplete)
            {
                stage++;
                Collection<TableSource> groupBy = new Collection<TableSource>();
                using (Enumerator2<ColumnDefinition> fields = Fields.Enumerate())
                {
                    while (fields.MoveNext())
                    {
                        groupBy.Add(fields.Current);
                    }
                }
                if (Projections != null)
                {
                    using (Enumerator2<TableSource> projections = Projections.Enumerate())
                    {
                        while (projections.MoveNext())
                        {
                            groupBy.Add(projections.Current);
                        }
                    }
                }
                document.BeginElement(stage.ToString(), 3);
                WriteGroupStage(document, groupBy);
                document.EndElement();
            }
            else if (Projections != null)
            {
                stage++;
                document.BeginElement(stage.ToString(), 3);
                WriteGroupStage(document, Projections);
                document.EndElement();
            }

            if (LimitInfo != null)
            {
                // This is set before writing so that columns in LimitInfo are renamed to the g
                // names produced by the group stage.
                _matchStage = MatchAfterGroup;
                stage++;
                document.BeginElement(stage.ToString(), 3);
                WriteMatchStage(document, LimitInfo);
                document.EndElement();
            }

            // A sort list that is null or empty writes no stage, and the same holds for Fields
            // below.
            if (SortFields != null && SortFields.GetCount() > 0)
            {
                stage++;
                document.BeginElement(stage.ToString(), 3);
                WriteSortStage(document, SortFields);
                document.EndElement();
            }

            if (Fields != null && Fields.GetCount() > 0)
            {
                stage++;
                document.BeginElement(stage.ToString(), 3);
                WriteProjectStage(document, Fields);
                document.EndElement();
            }

            // -1 means no skip and no limit. $skip comes before $limit, so Depth 10 with LastIndex
            // 5 returns documents 6 to 15, at most 10.
            if (LastIndex != -1)
            {
                stage++;
                document.BeginElement(stage.ToString(), 3);
                WriteSkipStage(document, LastIndex);
                document.EndElement();
            }

            if (Depth != -1)
            {
                stage++;
                document.BeginElement(stage.ToString(), 3);
                WriteLimitStage(document, Depth);
                document.EndElement();
            }
        }

        private void WriteMatchStage(BsonDocumentWriter document, TableSource filter)
        {
            document.BeginElement("$match", 3);
            WriteExpression(document, filter);
            document.EndElement();
        }

        /// <summary>
        /// Maps each g field from the group stage back to an output name. The entry at each index
        /// of Fields reads $g plus that index, so Fields must be in the same order as when
        /// WriteGroupStage ran.
        /// </summary>
        private void WriteProjectStage(BsonDocumentWriter document, Collection<ColumnDefinition> fields)
        {
            document.BeginElement("$project", 3);
            QueryTranslatorBase.FilterWriter.WriteFieldEquality(document, "_id", null);

            for (int index = 0; index < fields.GetCount(); index++)
            {
                ColumnDefinition field = fields.GetAt(index);
                string source = "$g" + index;

                if (field is FunctionCall)
                {
                    FunctionCall function = (FunctionCall)field;
                    TableSource argument = function.j().GetAt(0);

                    // For count_distinct, the size of the group value is written instead of the
                    // value itself, and the naming below is skipped.
                    if (NameUtil.TF("count_distinct", function.GetName()))
                    {
                        QueryTranslatorBase.FilterWriter.WriteSize(document, field.GetAlias(), source);
                        continue;
                    }

                    // In the count branch, a non-wildcard argument that is not a grouped column
                    // also gets a size. A grouped column was counted with $sum 1 in the group
                    // stage and is copied like any other field.
                    if (NameUtil.TF("count", function.GetName()) && !(argument is WildcardColumn))
                    {
                        if (!IsGroupedColumn(((ColumnDefinition)argument).GetName()))
                        {
                            QueryTranslatorBase.FilterWriter.WriteSize(document, false, field.GetAlias(), source);
                            continue;
                        }
                    }
                }

                // A field with a distinct alias is output under that alias. Otherwise its name is
                // a path parsed from alias and name and built with BuildValue and an underscore,
                // the same builder the group stage uses for its keys.
                if (field.HasDistinctAlias())
                {
                    QueryTranslatorBase.FilterWriter.WriteFieldEquality(document, field.GetAlias(), source);
                }
                else
                {
                    PathNode path = PathNode.ParseDelimited(field.GetAlias(), field.GetName(), ",", Config.PeriodsSeparator[0]);
                    QueryTranslatorBase.FilterWriter.WriteFieldEquality(document, PathNode.BuildValue(path, "_"), source);
                }
            }

            document.EndElement();
        }

        /// <summary>
        /// Writes the $group stage: an _id that defines the groups, then one accumulator for each
        /// entry of Fields, named g plus its index.
        /// </summary>
        private void WriteGroupStage(BsonDocumentWriter document, Collection<TableSource> groupBy)
        {
            document.BeginElement("$group", 3);

            // An empty group-by list writes _id with no value instead of a key document.
            if (groupBy.GetCount() == 0)
            {
                document.BeginElement("_id", 10);
                document.EndElement();
            }
            else
            {
                document.BeginElement("_id", 3);
                TypedHashtable<string, PathNode> keys = new TypedHashtable<string, PathNode>();
                for (int index = 0; index < groupBy.GetCount(); index++)
                {
                    // Entries that are not SourceMapping add nothing to _id.
                    SourceMapping mapping = groupBy.GetAt(index) as SourceMapping;
                    if (mapping == null)
                    {
                        continue;
                    }

                    // The matching entry of Fields is preferred so that its alias can name the
                    // key, and the mapping itself is the fallback.
                    ColumnDefinition field = QueryTranslatorBase.FilterWriter.FindField(Fields, mapping);
                    if (field == null)
                    {
                        field = mapping;
                    }

                    PathNode path = PathNode.ParseDelimited(field.GetName(), field.GetName(), ",", Config.PeriodsSeparator[0]);
                    string key;
                    if (field.HasDistinctAlias())
                    {
                        key = field.GetAlias();
                    }
                    else
                    {
                        key = PathNode.BuildValue(path, "_");
                    }

                    // The hashtable only records keys already written, so a second entry with the
                    // same key is skipped and the first one wins. For example, a column listed in
                    // both Fields and Projections appears once in _id.
                    if (keys.ContainsKey(key))
                    {
                        continue;
                    }
                    keys.Replace(key, path);

                    document.BeginElement(key, 2);
                    // The value is the path built with dots and prefixed with $, so the key reads
                    // the input document's own field.
                    document.SetValue("$" + PathNode.BuildValue(path, "."));
                    document.EndElement();
                }
                document.EndElement();
            }

            // Every index of Fields is visited, so the g numbering matches what WriteProjectStage,
            // WriteSortDocument and WriteFieldExpression expect.
            for (int index = 0; index < Fields.GetCount(); index++)
            {
                ColumnDefinition field = Fields.GetAt(index);
                string name = "g" + index;

                if (field is FunctionCall)
                {
                    FunctionCall function = (FunctionCall)field;
                    string accumulator = QueryTranslatorBase.FilterWriter.AccumulatorOperator(function.GetName());
                    TableSource argument = function.j().GetAt(0);
                    // A first argument that is not a column writes no accumulator, which leaves
                    // that g index unused in this stage.
                    if (!(argument is ColumnDefinition))
                    {
                        continue;
                    }
                    string source = "$" + ((ColumnDefinition)argument).GetName();

                    // In the count branch, a wildcard argument and a grouped column both add 1 per
                    // document with $sum. A count of any other column falls through to the
                    // operator from AccumulatorOperator and is sized later in the project stage.
                    if (NameUtil.TF("count", function.GetName()))
                    {
                        if (argument is WildcardColumn)
                        {
                            QueryTranslatorBase.FilterWriter.WriteGroupField(document, name, "$sum", 16, "1");
                            continue;
                        }

                        if (IsGroupedColumn(((ColumnDefinition)argument).GetName()))
                        {
                            QueryTranslatorBase.FilterWriter.WriteGroupField(document, name, "$sum", 16, "1");
                            continue;
                        }
                    }

                    QueryTranslatorBase.FilterWriter.WriteGroupAccumulator(document, name, accumulator, source);
                }
                else
                {
                    // A plain column gets one value per group, read with $first from its dotted
                    // path.
                    PathNode path = PathNode.ParseDelimited(field.GetName(), field.GetName(), ",", Config.PeriodsSeparator[0]);
                    QueryTranslatorBase.FilterWriter.WriteGroupAccumulator(document, name, "$first", "$" + PathNode.BuildValue(path, "."));
                }
            }

            document.EndElement();
        }

        /// <summary>
        /// Returns true when some SourceMapping in Projections has TF hold for its name and the
        /// given name, and false when Projections is null or nothing matches. Entries of Fields are
        /// not checked, even when IsComplete adds them to the group.
        /// </summary>
        private bool IsGroupedColumn(string name)
        {
            if (Projections == null)
            {
                return false;
            }
            using (Enumerator2<TableSource> projections = Projections.Enumerate())
            {
                while (projections.MoveNext())
                {
                    SourceMapping mapping = projections.Current as SourceMapping;
                    if (mapping != null && NameUtil.TF(mapping.GetName(), name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void WriteSortStage(BsonDocumentWriter document, Collection<FilterNode> fields)
        {
            document.BeginElement("$sort", 3);
            WriteSortDocument(document, fields);
            document.EndElement();
        }

        /// <summary>
        /// The count is written as text with ToString. Depth and LastIndex of -1 never reach here
        /// because WritePipeline checks them first.
        /// </summary>
        private void WriteSkipStage(BsonDocumentWriter document, int count)
        {
            document.BeginElement("$skip", 16);
            document.SetValue(count.ToString());
            document.EndElement();
        }

        private void WriteLimitStage(BsonDocumentWriter document, int count)
        {
            document.BeginElement("$limit", 16);
            document.SetValue(count.ToString());
            document.EndElement();
        }

        protected internal override byte[] GetClosingBytes()
        {
            // No trailing document is built here, and the shared DocumentPrefix bytes are returned
            // as they are.
            byte[] buffer = QueryTranslatorBase.DocumentPrefix;

            return buffer;
        }
    }
}
