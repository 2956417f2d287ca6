using System;

namespace DataProvider
{
    sealed class JsonQueryRequest : QueryTranslatorBase
    {
        private QueryBase query;
        private readonly LogWriter log;

        protected internal JsonQueryRequest(IDataSource dataSource, ConnectionSettings settings, LogWriter log, QueryBase query) : base(dataSource, settings)
        {
            this.log = log;
            this.query = query;
        }

        protected internal override byte[] GetOpeningBytes()
        {
            if (!(this.query is FindQuery)) {
                return DocumentPrefix;
            }
            FindQuery findQuery = (FindQuery)this.query;
            QueryNode filter = null;
            // A throw from Parse is logged with the input text and leaves filter null, which the
            // next check turns into DocumentPrefix.
            try {
                filter = QueryNode.Parse(findQuery.GetFilter());
            } catch (Exception ex) {
                if (log != null) {
                    string message = Messages.Format("Unable to parse the json input, {0}, {1}.", new object[] { findQuery.GetFilter(), NameUtil.Ag(ex) });
                    this.log.Log(message, 0);
                }
            }
            if (null == filter) {
                return DocumentPrefix;
            }
            BsonDocumentWriter writer = new BsonDocumentWriter(null);
            writer.BeginDocument();
            writer.BeginElement("$query", 3);
            // This serializer writes into the same writer, so the parsed filter lands inside the
            // $query element.
            JsonTreeSerializer serializer = new JsonTreeSerializer(writer);
            serializer.Render(filter);
            writer.EndElement();
            if (!NameUtil.qp(Config.g)) {
                WriteReadPreference(writer, Config.g);
            }
            writer.EndDocument();
            byte[] bytes = writer.ToBytes();
            return bytes;
        }

        protected internal override byte[] GetClosingBytes()
        {
            if (!(this.query is FindQuery)) {
                return DocumentPrefix;
            }
            FindQuery findQuery = (FindQuery)this.query;
            QueryNode projection = null;
            try {
                projection = QueryNode.Parse(findQuery.GetProjection());
            } catch (Exception ex) {
                if (log != null) {
                    string message = Messages.Format("Unable to parse the json input, {0}, {1}.", new object[] { findQuery.GetProjection(), NameUtil.Ag(ex) });
                    this.log.Log(message, 0);
                }
            }
            if (projection == null) {
                return DocumentPrefix;
            }
            // Unlike the filter, the projection is rendered by a serializer with no writer, and
            // its result is cast to bytes and returned as the whole closing document.
            JsonTreeSerializer serializer = new JsonTreeSerializer();
            serializer.Render(projection);
            byte[] bytes = (byte[])serializer.GetResult();
            return bytes;
        }
    }
}
