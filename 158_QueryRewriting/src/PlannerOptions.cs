/*
 * Holds planner settings with defaults. A few can be changed only through protected configuration
 * methods or the threshold setter, and all are read through plain getters. Default is one shared
 * instance created at type initialization. Subclasses supply CreateOptions to produce new
 * instances, since the base returns null. ConfigureWithHint is the single path that sets tracing,
 * depth, join kinds and hint together.
 */
namespace QueryRewriting {
    internal abstract class PlannerOptions {
        /// <summary>
        /// Shared by every caller that reads Default, so changes made through it are seen
        /// everywhere.
        /// </summary>
        public static PlannerOptions Default = new DefaultPlannerOptions();

        private bool indexScanAllowed = false;

        private bool hashJoinAllowed = false;

        private bool parallelEnabled = false;

        /// <summary>
        /// Also the exclusive upper bound accepted by SetParallelThreshold.
        /// </summary>
        private int parallelThreshold = 150000;

        private bool hashEnabled = false;

        private int cacheSize = 10000;

        private string outputFormat = null;

        private bool sortAllowed = true;

        private bool nestedAllowed = false;

        private bool traced = false;

        /// <summary>
        /// Depth defaults to 0, the same value ConfigureWithHint stores for non-positive input.
        /// </summary>
        private int maxDepth = 0;

        /// <summary>
        /// Null by default; only ConfigureWithHint assigns it.
        /// </summary>
        private string hint = null;

        /// <summary>
        /// Starts with LeftOuter then Inner, added by the constructor; Configure may swap in a
        /// caller's list.
        /// </summary>
        private ValueList<JoinKind> joinTypes = new ValueList<JoinKind>();

        private bool mergeAllowed = false;

        private bool filterAllowed = true;

        private bool pushdownAllowed = false;

        /// <summary>
        /// rowLimit and maxPlans both start at 10 and have getters but no setter in this class.
        /// </summary>
        private int rowLimit = 10;

        private int forcedIndex = -1;

        private bool indexHintAllowed = false;

        private bool flattenAllowed = false;

        private bool viewMergeAllowed = false;

        private bool starSchemaAllowed = false;

        private bool outerJoinAllowed = true;

        private bool crossJoinAllowed = false;

        private bool distinctAllowed = false;

        private bool groupByAllowed = true;

        private bool unionAllowed = false;

        private int maxPlans = 10;

        public PlannerOptions() {
            this.joinTypes.Add(JoinKind.LeftOuter);
            this.joinTypes.Add(JoinKind.Inner);
        }

        /// <summary>
        /// The base returns null, so callers that need a real instance depend on a subclass
        /// override such as DefaultPlannerOptions.
        /// </summary>
        public virtual PlannerOptions CreateOptions() {
            PlannerOptions options = (PlannerOptions)null;
            return options;
        }

        /// <summary>
        /// Protected, so only subclasses can turn parallel planning on or off; the threshold is set
        /// separately.
        /// </summary>
        protected virtual void SetParallel(bool enabled) {
            this.parallelEnabled = enabled;
        }

        /// <summary>
        /// Delegates with a null hint, so calling it clears any hint set earlier.
        /// </summary>
        protected virtual void Configure(bool traced, int maxDepth, ValueList<JoinKind> joinTypes) {
            this.ConfigureWithHint(traced, maxDepth, joinTypes, (string)null);
        }

        protected virtual void ConfigureWithHint(bool traced, int maxDepth, ValueList<JoinKind> joinTypes, string hint) {
            this.traced = traced;
            // Zero and negative depths are stored as 0: for example, -3 becomes 0 while 5 is kept.
            this.maxDepth = (maxDepth > 0) ? maxDepth : 0;
            // A null list keeps the current join kinds rather than clearing them.
            if (joinTypes != null) {
                this.joinTypes = joinTypes;
            }
            // Unlike the list, the hint is overwritten even when null.
            this.hint = hint;
        }

        /// <summary>
        /// Protected like SetParallel; filterAllowed otherwise keeps its default of true.
        /// </summary>
        protected virtual void SetFilterAllowed(bool allowed) {
            this.filterAllowed = allowed;
        }

        public bool IsParallelEnabled() {
            bool result = this.parallelEnabled;
            return result;
        }

        public bool IsTraced() {
            bool result = this.traced;
            return result;
        }

        public int GetMaxDepth() {
            int result = this.maxDepth;
            return result;
        }

        public string GetHint() {
            string result = this.hint;
            return result;
        }

        /// <summary>
        /// Returns the stored list itself, so edits made by the caller change these options.
        /// </summary>
        public ValueList<JoinKind> GetJoinTypes() {
            ValueList<JoinKind> result = this.joinTypes;
            return result;
        }

        public bool IsMergeAllowed() {
            bool result = this.mergeAllowed;
            return result;
        }

        public void SetParallelThreshold(int threshold) {
            // Only values 1 through 149999 are taken; 0, negatives and values of 150000 or more
            // are ignored, and the previous threshold stays.
            if ((threshold > 0) && (threshold < 150000)) {
                this.parallelThreshold = threshold;
            }
        }

        public int GetParallelThreshold() {
            int result = this.parallelThreshold;
            return result;
        }

        public bool IsFilterAllowed() {
            bool result = this.filterAllowed;
            return result;
        }

        public bool IsPushdownAllowed() {
            bool result = this.pushdownAllowed;
            return result;
        }

        public int GetRowLimit() {
            int result = this.rowLimit;
            return result;
        }

        public int GetForcedIndex() {
            int result = this.forcedIndex;
            return result;
        }

        public bool IsIndexHintAllowed() {
            bool result = this.indexHintAllowed;
            return result;
        }

        public bool IsFlattenAllowed() {
            bool result = this.flattenAllowed;
            return result;
        }

        public bool IsViewMergeAllowed() {
            bool result = this.viewMergeAllowed;
            return result;
        }

        public bool IsStarSchemaAllowed() {
            bool result = this.starSchemaAllowed;
            return result;
        }

        public bool IsIndexScanAllowed() {
            bool result = this.indexScanAllowed;
            return result;
        }

        public bool IsHashJoinAllowed() {
            bool result = this.hashJoinAllowed;
            return result;
        }

        public bool IsOuterJoinAllowed() {
            bool result = this.outerJoinAllowed;
            return result;
        }

        public bool IsCrossJoinAllowed() {
            bool result = this.crossJoinAllowed;
            return result;
        }

        public bool IsDistinctAllowed() {
            bool result = this.distinctAllowed;
            return result;
        }

        public bool IsGroupByAllowed() {
            bool result = this.groupByAllowed;
            return result;
        }

        public bool IsUnionAllowed() {
            bool result = this.unionAllowed;
            return result;
        }

        public int GetMaxPlans() {
            int result = this.maxPlans;
            return result;
        }

        public bool IsHashEnabled() {
            bool result = this.hashEnabled;
            return result;
        }

        public int GetCacheSize() {
            int result = this.cacheSize;
            return result;
        }

        public string GetOutputFormat() {
            string result = this.outputFormat;
            return result;
        }

        public bool IsSortAllowed() {
            bool result = this.sortAllowed;
            return result;
        }

        public bool IsNestedAllowed() {
            bool result = this.nestedAllowed;
            return result;
        }
    }
}
