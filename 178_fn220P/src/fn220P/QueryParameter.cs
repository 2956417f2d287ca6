namespace fn220P
{
    internal class QueryParameter : AbstractSerializableParameter<QueryParameter>
    {
        public QueryParameter()
        {
            // The location is fixed to "query". required stays false unless set.
            this.wf("query");
        }
    }
}
