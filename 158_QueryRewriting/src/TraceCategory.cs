/*
 * Describes a kind of traced event: a description, two flags and a severity, all fixed at
 * construction. Instances are immutable, so the With methods return a copy with one field
 * replaced. The static fields provide predefined categories that callers pick from and adjust
 * through those copies.
 */
#pragma warning disable 109
namespace QueryRewriting
{
    internal class TraceCategory
    {
        /// <summary>
        /// Event type
        /// </summary>
        private readonly string description;
        /// <summary>
        /// Start phase
        /// </summary>
        private readonly bool enabled;
        /// <summary>
        /// End phase
        /// </summary>
        private readonly bool filtered;
        private readonly global::TraceSeverity severity;

         
        /// <summary>
        /// The parameters map in order to description, enabled, filtered and severity.
        /// </summary>
        public TraceCategory(string a,bool b,bool d,global::TraceSeverity level)
        {
            description = a;
            enabled = b;
            filtered = d;
            severity = level;
        }


        public string GetDescription()
        {
            string value = description;
            return value;
        }
        
        /// <summary>
        /// The receiver keeps its old description. For example, Sorting.WithDescription("x") yields
        /// description "x", enabled false, filtered true and severity qry_ctx, while Sorting itself
        /// is unchanged.
        /// </summary>
        public TraceCategory WithDescription(string description)
        {
            TraceCategory copy = new TraceCategory(description,enabled,filtered,severity);
            return copy;
        }                

        public bool GetEnabled()
        {
            bool value = enabled;
            return value;
        }
        
        /// <summary>
        /// Copies the other three fields and replaces only the enabled flag, leaving the receiver
        /// untouched.
        /// </summary>
        public TraceCategory WithEnabled(bool enabled)
        {
            TraceCategory copy = new TraceCategory(description,enabled,filtered,severity);
            return copy;
        }                

        public bool GetFiltered()
        {
            bool value = filtered;
            return value;
        }
        
        public global::TraceSeverity GetSeverity()
        {
            global::TraceSeverity value = severity;
            return value;
        }
        
        /// <summary>
        /// Copies description and both flags, replacing only the severity.
        /// </summary>
        public TraceCategory WithSeverity(global::TraceSeverity level)
        {
            TraceCategory copy = new TraceCategory(description,enabled,filtered,level);
            return copy;
        }                


		/// <summary>
		/// Several entries share an empty description and differ only in flags and severity.
		/// EmptyVerbose and EmptyLevelThree, for example, are both enabled and filtered, but have
		/// severities mock_ctx and qry_ctx.
		/// </summary>
		public static TraceCategory CheckMetaQueryContext = new TraceCategory("Check meta query context",false,false,global::TraceSeverity.as_ctx);        
		public static TraceCategory EmptyLevelTwo = new TraceCategory("",false,false,global::TraceSeverity.mock_ctx);        
		public static TraceCategory EmptyVerbose = new TraceCategory("",true,true,global::TraceSeverity.mock_ctx);        
		public static TraceCategory JoinedUpdateInSet = new TraceCategory("Joined UPDATE or UPDATE with SELECT queries in the SET is being executed",true,true,global::TraceSeverity.qry_ctx);                
		public static TraceCategory EmptyLevelThree = new TraceCategory("",true,true,global::TraceSeverity.qry_ctx);        
		public static TraceCategory ExecutingJoinQuery = new TraceCategory("Executing join query",false,true,global::TraceSeverity.qry_ctx);        
		public static TraceCategory ExecutingMockingQuery = new TraceCategory("Executing mocking query",false,true,global::TraceSeverity.mock_ctx);        
		public static TraceCategory EmptyFilteredLevelThree = new TraceCategory("",false,true,global::TraceSeverity.qry_ctx);        
		public static TraceCategory LookForPendingSlices = new TraceCategory("Look for pending slices",false,false,global::TraceSeverity.as_ctx);        
		public static TraceCategory EmptyVerboseLevelOne = new TraceCategory("",true,true,global::TraceSeverity.as_ctx);        
		public static TraceCategory PushingQuery = new TraceCategory("Pushing query to data source",false,true,global::TraceSeverity.qry_ctx);        
		public static TraceCategory SubqueryExecution = new TraceCategory("Subquery Execution",false,true,global::TraceSeverity.mock_ctx);        
		public static TraceCategory SliceExecution = new TraceCategory("Slice execution",false,true,global::TraceSeverity.mock_ctx);        
		public static TraceCategory SlicingAsynchronously = new TraceCategory("Slicing a bunch of queries asynchronously",false,true,global::TraceSeverity.qry_ctx);        
		public static TraceCategory SlicingSynchronously = new TraceCategory("Slicing a bunch of queries synchronously",false,true,global::TraceSeverity.qry_ctx);        
		public static TraceCategory Sorting = new TraceCategory("Sorting",false,true,global::TraceSeverity.qry_ctx);        
		public static TraceCategory UpdateToTopAccess = new TraceCategory("UPDATE pushed to the top data access.",true,true,global::TraceSeverity.as_ctx);        
		public static TraceCategory BuildingDetailedFilter = new TraceCategory("Building detailed filter",false,true,global::TraceSeverity.mock_ctx);                
    }
}
