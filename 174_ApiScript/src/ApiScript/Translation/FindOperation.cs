/*
 * Turns a find request into a find command document. ApplyContext must run first: it lets the base
 * store the request, then reads the sort keys and two counts from the context. GetRequestBytes
 * later writes them as optional fields around the projection, which is always written.
 */
namespace ApiScript.Translation {
    internal class FindOperation : OperationBase {
        private DocumentList<SortKey> sortKeys = new DocumentList<SortKey>();

        public FindOperation(DatabaseSession session, ConnectionSettings settings) : base(session, settings, new PathBuilder()) {
        }

        protected internal override void ApplyContext(FindRequest request) {
            base.ApplyContext(request);
            // A Context that is not a QueryState throws InvalidCastException here.
            QueryState state = (QueryState) Context;
            SetSortKeys(state.pH());
            BatchIndex = state.t();
            Limit = state.o();
        }

        protected internal override byte[] GetRequestBytes() {
            BsonWriter writer = new BsonWriter(null);
            writer.BeginDocument();
            writer.BeginSimpleElement("find", 2);
            writer.SetValue(Server.E());
            writer.EndElement();
            // When no expression is stored in ReadPreference, the filter field is left out
            // entirely rather than written as an empty document.
            if (ReadPreference != null) {
                writer.BeginSimpleElement("filter", 3);
                AppendFilter(writer, ReadPreference);
                writer.EndElement();
            }
            if (sortKeys != null && sortKeys.j() > 0) {
                writer.BeginSimpleElement("sort", 3);
                using (ElementEnumerator<SortKey> enumerator = sortKeys.P()) {
                    while (enumerator.MoveNext()) {
                        SortKey key = enumerator.Current;
                        // Each sort key becomes a field named by the key, with "1" for ascending
                        // and "-1" for any other order; e.g. keys a ascending and b descending
                        // give fields a = 1 and b = -1.
                        writer.BeginSimpleElement(key.A(), 16);
                        if (key.w() == SortOrder.Ascending) {
                            writer.SetValue("1");
                        } else {
                            writer.SetValue("-1");
                        }
                        writer.EndElement();
                    }
                }
                writer.EndElement();
            }
            // Projection is written even when Batch adds no paths; its fields come from the path
            // set built over Batch.
            writer.BeginSimpleElement("projection", 3);
            FilterTranslator.WriteSortKeys(writer, BuildPathSet(Batch));
            writer.EndElement();
            // Each count is written only when it is positive, so zero or a negative value leaves
            // its field out.
            if (Limit > 0) {
                writer.BeginSimpleElement("skip", 16);
                writer.SetValue("" + Limit);
                writer.EndElement();
            }
            if (BatchIndex > 0) {
                writer.BeginSimpleElement("limit", 16);
                writer.SetValue("" + BatchIndex);
                writer.EndElement();
            }
            if (!StringHelper.JJ(Options.ReadPreference)) {
                OperationBase.AppendReadPreference(writer, Options.ReadPreference, Options.ReadPreferenceTags);
            }
            AppendDatabase(writer);
            writer.EndDocument();
            byte[] bytes = writer.ToByteArray();
            return bytes;
        }

        private void SetSortKeys(DocumentList<SortKey> keys) {
            sortKeys = keys;
        }
    }
}
