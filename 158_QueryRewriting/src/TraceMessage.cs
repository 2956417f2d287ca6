/*
 * Holds a piece of trace text together with a bold flag. Instances are immutable: WithText and
 * Append build new messages and keep the receiver's bold flag, so sentences can be assembled from
 * the static fragments below without changing them. Many fragments end with a space, colon, quote
 * or tab so that a value can be appended directly after them.
 */
#pragma warning disable 109
namespace QueryRewriting
{
    internal class TraceMessage
    {
        private readonly string text;
        private readonly bool bold;

        /// <summary>
        /// The first argument is the text and the second is the bold flag.
        /// </summary>
        public TraceMessage(string Y,bool e)
        {
            text = Y;
            bold = e;
        }                

               
        /// <summary>
        /// Produces a message whose bold flag is false.
        /// </summary>
        public static TraceMessage CreatePlain(string value)
        {
            return new TraceMessage(value,false);
        }                

        /// <summary>
        /// Produces a message whose bold flag is true.
        /// </summary>
        public static TraceMessage CreateBold(string value)
        {
            return new TraceMessage(value,true);
        }                

               
        public string GetText()
        {
            return text;
        }                

        public bool IsBold()
        {
            return bold;
        }                

               
        /// <summary>
        /// Keeps the bold flag and replaces the whole text.
        /// </summary>
        public TraceMessage WithText(string value)
        {
            return new TraceMessage(value,bold);
        }                

        /// <summary>
        /// Concatenates with +, so a null on either side acts as an empty string.
        /// QueryEvaluatedIn.Append("12").Append(MillisecondsSuffix.GetText()) gives "Query has been
        /// evaluated in 12 msec", still bold.
        /// </summary>
        public TraceMessage Append(string value)
        {
            return new TraceMessage(text + value,bold);
        }                


		/// <summary>
		/// Some fragments form sentences only when joined. WhereCriteriaRearranged, then "a=1",
		/// OldCriteriaNote, "b=2" and ClosingBracket give "WHERE optimization rearranged the
		/// criteria chunk as: 'a=1' [the old was 'b=2']".
		/// </summary>
		public static TraceMessage AliasesRemoved = new TraceMessage("Aliases were removed from the original query",true);        
		public static TraceMessage ComposedQueryPush = new TraceMessage("Composed query to push ",true);        
		/// <summary>
		/// A colon followed by a line feed, so text appended after it starts on a new line.
		/// </summary>
		public static TraceMessage PushSeparator = new TraceMessage(": \n",true);        
		public static TraceMessage ReenteringExecModel = new TraceMessage("(re-entering ExecModel for evaluation) ",true);        
		public static TraceMessage SchemaOnlyNote = new TraceMessage("(schema only) ",true);        
		public static TraceMessage ContinuePendingSlices = new TraceMessage("Continue with pending slices",true);        
		public static TraceMessage SqlColumnNote = new TraceMessage("\t\tSqlColumn: ",true);        
		public static TraceMessage EmptySelectExpanded = new TraceMessage("Empty SELECT list is expanded implicitly with:\"\n",true);        
		public static TraceMessage ExecModelExecutesQuery = new TraceMessage("ExecModel is going to execute new query",true);        
		/// <summary>
		/// Created with bold false, as are several later entries, unlike most of this list.
		/// </summary>
		public static TraceMessage ExecutingHSlicedQuery = new TraceMessage("Executing h-sliced query! Composing united result set with slices",false);        
		public static TraceMessage FixUniqueAliasApplied = new TraceMessage("FixUniqueAlias normalization was applied to the query.",true);        
		public static TraceMessage ImplicitColumnReplaced = new TraceMessage("Implicitly queried column replaced with NULL constant.",true);        
		public static TraceMessage InitializingSliceMetadata = new TraceMessage("Initializing metadata for the slices",true);        
		public static TraceMessage MetaQueryContextLookup = new TraceMessage("Look for meta-query context with meta-query evaluation",true);        
		public static TraceMessage MockedQueryPushed = new TraceMessage("Part of the mocked query pushed directly to provider: ",true);        
		public static TraceMessage MockingEmptySelect = new TraceMessage("Mocking with nested query having an empty SELECT list.",true);        
		public static TraceMessage NewLine = new TraceMessage("\n",true);        
		public static TraceMessage NoPendingSlices = new TraceMessage("There are no pending slices",true);        
		public static TraceMessage PushedQueryReplaced = new TraceMessage("Pushed query replaced with metadata request:\n\t",false);        
		public static TraceMessage PushedQuerySchemaOnly = new TraceMessage("Pushed query assigned with CCmdBehavior.SCHEMA_ONLY because the empty resultset is expected:\n\t",true);        
		public static TraceMessage PushingToTopAccess = new TraceMessage("Pushing query to the top IDataAccess recursively",true);        
		public static TraceMessage PushingSliceToDriver = new TraceMessage("Pushing slice query to the driver",true);        
		public static TraceMessage QueryEvaluatedIn = new TraceMessage("Query has been evaluated in ",true);        
		public static TraceMessage MillisecondsSuffix = new TraceMessage(" msec",true);        
		/// <summary>
		/// Ends with an opening quote; QuoteClose closes it after the table name is appended.
		/// </summary>
		public static TraceMessage QueryingTableMetadata = new TraceMessage("Querying meta-data of table '",true);        
		public static TraceMessage QuoteClose = new TraceMessage("'",true);        
		public static TraceMessage ResolvingSubQuery = new TraceMessage("Resolving sub-query:\n\t",true);        
		public static TraceMessage ResolvingInSubQuery = new TraceMessage("Resolving sub-query in IN (SELECT ...) filter",false);        
		public static TraceMessage ConsumedByAlias = new TraceMessage("consumed by alias: ",true);        
		public static TraceMessage SharedResultSetForSource = new TraceMessage("Shared result set for data source name: ",true);        
		public static TraceMessage InstantiatedForAlias = new TraceMessage("instantiated for alias: ",true);        
		public static TraceMessage ListSeparator = new TraceMessage("; ",true);        
		public static TraceMessage SlicedPushedQueryReplaced = new TraceMessage("Sliced pushed query replaced with metadata request",false);        
		public static TraceMessage SlicedResultUnitedUnknownKey = new TraceMessage("Sliced result set will be fully united [unknown key value to group by]",false);        
		public static TraceMessage SlicedResultGroupedByKey = new TraceMessage("Sliced result set will be grouped by key value: ",false);        
		public static TraceMessage SqlParametersResolved = new TraceMessage("SQL engine resolved query parameters.",false);        
		public static TraceMessage VerticalSliceFailed = new TraceMessage("Slicing the pushed query vertically did not succeed: ",false);        
		public static TraceMessage VerticalSliceAttempt = new TraceMessage("Slicing the pushed query vertically: ",false);        
		public static TraceMessage WhereOptimizedToEmpty = new TraceMessage("WHERE optimization resulted to the empty filter",true);        
		public static TraceMessage OldCriteriaNote = new TraceMessage("' [the old was '",true);        
		public static TraceMessage WhereCriteriaRearranged = new TraceMessage("WHERE optimization rearranged the criteria chunk as: '",true);        
		public static TraceMessage ClosingBracket = new TraceMessage("']",true);        
	}
}
