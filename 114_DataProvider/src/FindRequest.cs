using System;

namespace DataProvider
{
    class FindRequest : QueryTranslatorBase
    {
        protected internal JoinBase LimitInfo;
        /// <summary>
        /// Replaced wholesale by Initialize; left at this empty default, it yields an empty
        /// $orderby document.
        /// </summary>
        protected internal Collection<FilterNode> SortFields = new Collection<FilterNode>();
        protected internal Collection<TableSource> Projections = new Collection<TableSource>();

        protected internal FindRequest(IDataSource dataSource, ConnectionSettings settings) : base(dataSource, settings)
        {
        }

        protected internal override ItemList<SelectedField> BuildFieldList(Collection<ColumnDefinition> columns)
        {
            if (Request is SourceNode2) {
                // For a SourceNode2 request that SearchHelpers.MatchesAnyName reports against
                // ContentKinds, the given columns are discarded and an empty list goes to the
                // base.
                if (SearchHelpers.MatchesAnyName((SourceNode2)Request, SearchHelpers.ContentKinds)) {
                    return base.BuildFieldList(new Collection<ColumnDefinition>());
                }
            }
            return base.BuildFieldList(columns);
        }

        protected internal override byte[] GetOpeningBytes()
        {
            BsonDocumentWriter writer = new BsonDocumentWriter(null);
            writer.BeginDocument();
            writer.BeginElement("$query", 3);
            WriteExpression(writer, Options);
            writer.EndElement();
            // The read preference is written only when NameUtil.qp(Config.g) is false, and sits
            // between the two elements, so the order is $query, read preference, $orderby.
            if (!NameUtil.qp(Config.g)) {
                WriteReadPreference(writer, Config.g);
            }
            // $orderby is always written, as an empty document when there are no sort fields.
            writer.BeginElement("$orderby", 3);
            this.WriteSortDocument(writer, this.SortFields);
            writer.EndElement();
            writer.EndDocument();
            byte[] bytes = writer.ToBytes();
            return bytes;
        }

        protected internal override byte[] GetClosingBytes()
        {
            BsonDocumentWriter writer = new BsonDocumentWriter(null);
            writer.BeginDocument();
            ItemList<SelectedField> fields = this.BuildFieldList(this.Fields);
            FilterWriter.WriteProjection(writer, fields);
            writer.EndDocument();
            byte[] bytes = writer.ToBytes();
            return bytes;
        }

        protected internal override void Initialize(CacheScope scope)
        {
            base.Initialize(scope);
            // The cast requires Request to be a SelectStatement; any other request type throws
            // InvalidCastException here.
            SelectStatement statement = (SelectStatement)Request;
            SetSortFields(statement.ih());
            SetLimitInfo(statement.G());
            SetProjections(statement.dF());
            this.Depth = statement.N();
            this.LastIndex = statement.M();
            this.IsComplete = statement.E();
        }

        protected internal virtual void WriteSortDocument(BsonDocumentWriter writer, Collection<FilterNode> sortFields)
        {
            Enumerator2<FilterNode> fields = sortFields.K();
            try {
                while (fields.MoveNext()) {
                    FilterNode field = fields.Current;
                    // Each sort field's X() is passed to ParseDelimited with "," and Config.T[0],
                    // and the resulting path is rejoined with "." to name the element.
                    PathNode path = PathNode.ParseDelimited(field.X(), field.X(), ",", Config.T[0]);
                    writer.BeginElement(PathNode.BuildValue(path, "."), 16);
                    // Only JJ.Ascending writes "1"; every other direction writes "-1".
                    if (field.l() == JJ.Ascending) {
                        writer.SetValue("1");
                    } else {
                        writer.SetValue("-1");
                    }
                    writer.EndElement();
                }
            } finally {
                if (fields != null) {
                    ((IDisposable)fields).Dispose();
                }
            }
        }

        private void SetProjections(Collection<TableSource> projections)
        {
            this.Projections = projections;
        }

        private void SetLimitInfo(JoinBase limitInfo)
        {
            this.LimitInfo = limitInfo;
        }

        private void SetSortFields(Collection<FilterNode> sortFields)
        {
            this.SortFields = sortFields;
        }
    }
}
