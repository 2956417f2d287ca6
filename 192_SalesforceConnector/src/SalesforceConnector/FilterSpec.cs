/*
 * Carries the settings a filter is checked against: the table name, a count of IN conditions and
 * six flags, all set once in the constructor. CriteriaValidator reads them through accessor
 * methods whose names differ from the fields they return. Changing a value means building a new
 * instance, which CloneWithNegation and CloneWithIndex do while copying every other setting
 * unchanged.
 */
namespace SalesforceConnector
{
    /// <summary>
    /// Defines a query criterion.
    /// </summary>
    internal sealed class FilterSpec
    {
        private readonly string tableName;
        /// <summary>
        /// Set from numberOfINconditions. The shorter constructor always passes 0.
        /// </summary>
        private readonly int inConditionCount;
        private readonly bool notFiltered;
        private readonly bool isDeleteEvents;
        private readonly bool addDeletionThresholds;
        private readonly bool add2ndDeletionThreshold;
        private readonly bool whereContainsFixed;
        private readonly bool whereContainsFieldRef;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterSpec" /> class.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="notFiltered">if set to <c>true</c> [not filtered].</param>
        /// <param name="isDeleteEvents">if set to <c>true</c> [is delete events].</param>
        /// <param name="addDeletionThresholds">if set to <c>true</c> [add deletion thresholds].</param>
        /// <param name="add2ndDeletionThreshold">if set to <c>true</c> [add2 nd deletion threshold].</param>
        /// <param name="whereContainsFixed">if set to <c>true</c> [where contains fixed].</param>
        /// <param name="whereContainsFieldRef">if set to <c>true</c> [where contains field reference]].</param>
        public FilterSpec(string tableName, bool notFiltered, bool isDeleteEvents, bool addDeletionThresholds,
                    bool add2ndDeletionThreshold, bool whereContainsFixed, bool whereContainsFieldRef) : this(tableName, 0,
                        notFiltered, isDeleteEvents, addDeletionThresholds, add2ndDeletionThreshold, whereContainsFixed,
                        whereContainsFieldRef)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterSpec" /> class.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="numberOfINconditions">Number of IN conditions in the Where clause.</param>
        /// <param name="notFiltered">if set to <c>true</c> [not filtered].</param>
        /// <param name="isDeleteEvents">if set to <c>true</c> [is delete events].</param>
        /// <param name="addDeletionThresholds">if set to <c>true</c> [add deletion thresholds].</param>
        /// <param name="add2ndDeletionThreshold">if set to <c>true</c> [add2 nd deletion threshold].</param>
        /// <param name="whereContainsFixed">if set to <c>true</c> [where contains fixed].</param>
        /// <param name="whereContainsFieldRef">if set to <c>true</c> [where contains field reference].</param>
        public FilterSpec(string tableName, int numberOfINconditions, bool notFiltered, bool isDeleteEvents,
                    bool addDeletionThresholds, bool add2ndDeletionThreshold, bool whereContainsFixed,
                    bool whereContainsFieldRef)
        {
            this.tableName = tableName;
            this.notFiltered = notFiltered;
            this.isDeleteEvents = isDeleteEvents;
            this.addDeletionThresholds = addDeletionThresholds;
            this.add2ndDeletionThreshold = add2ndDeletionThreshold;
            this.whereContainsFixed = whereContainsFixed;
            this.whereContainsFieldRef = whereContainsFieldRef;
            // The IN-condition count is the only field whose parameter name differs from the field
            // name.
            inConditionCount = numberOfINconditions;
        }

        /// <summary>
        /// Gets the name of the table.
        /// </summary>
        /// <value>The name of the table.</value>
        public string GetValue()
        {
            // GetValue returns the table name. CriteriaValidator uses it as a field qualifier when
            // calling AL.
            return this.tableName;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="FilterSpec" /> is not filtered.
        /// </summary>
        /// <value><c>true</c> if not filtered; otherwise, <c>false</c>.</value>
        public bool IsNegated()
        {
            // IsNegated returns notFiltered. ValidateSubqueryCriteria refuses subquery criteria
            // when it is true.
            return this.notFiltered;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is delete events.
        /// </summary>
        /// <value><c>true</c> if this instance is delete events; otherwise, <c>false</c>.</value>
        public bool IsWrapped()
        {
            // IsWrapped returns isDeleteEvents. Here it is read only by the clone methods.
            return this.isDeleteEvents;
        }

        /// <summary>
        /// Gets a value indicating whether [add2 nd deletion threshold].
        /// </summary>
        /// <value><c>true</c> if [add2 nd deletion threshold]; otherwise, <c>false</c>.</value>
        public bool IsAndLogic()
        {
            // IsAndLogic returns add2ndDeletionThreshold, not a value about AND logic.
            // ValidateSubqueryCriteria refuses when it is true.
            return this.add2ndDeletionThreshold;
        }

        /// <summary>
        /// Gets a value indicating whether [add deletion thresholds].
        /// </summary>
        /// <value><c>true</c> if [add deletion thresholds]; otherwise, <c>false</c>.</value>
        public bool AllowsEmpty()
        {
            // AllowsEmpty returns addDeletionThresholds. ValidateComparison pairs it with
            // ComparesWithEmptyId to refuse a comparison.
            return this.addDeletionThresholds;
        }

        /// <summary>
        /// Gets a value indicating whether [where contains fixed].
        /// </summary>
        /// <value><c>true</c> if [where contains fixed]; otherwise, <c>false</c>.</value>
        public bool IsNullable()
        {
            // IsNullable returns whereContainsFixed. Among the shown code, only the clone methods
            // read it.
            return this.whereContainsFixed;
        }

        /// <summary>
        /// Gets a value indicating whether [where contains field reference].
        /// </summary>
        /// <value><c>true</c> if [where contains field reference]; otherwise, <c>false</c>.</value>
        public bool RequiresIdField()
        {
            // RequiresIdField returns whereContainsFieldRef. When it is true, ValidateComparison
            // insists that a left-side column is an id or reference field.
            return this.whereContainsFieldRef;
        }

        /// <summary>
        /// Gets the number of inconditions.
        /// </summary>
        /// <value>The number of inconditions.</value>
        public int GetIndex()
        {
            // ValidateSubqueryCriteria refuses a subquery criterion when this equals 2.
            return inConditionCount;
        }

        /// <summary>
        /// Clones the condition and sets whether it is not filtered.
        /// </summary>
        /// <param name="obj"> clone the specified object.</param>
        /// <param name="notFiltered">set whether it is not filtered</param>
        /// <returns>cloned condition with the not filtered flag updated</returns>
        public static FilterSpec CloneWithNegation(FilterSpec obj, bool notFiltered)
        {
            // Every setting except notFiltered is copied. The two deletion-threshold flags are
            // read straight from the fields, which gives the same values as their accessors.
            return new FilterSpec(obj.GetValue(), obj.GetIndex(), notFiltered, obj.IsWrapped(), obj.addDeletionThresholds, obj.add2ndDeletionThreshold, obj.IsNullable(), obj.RequiresIdField());
        }

        /// <summary>
        ///  Clones the condition and sets the number of IN conditions.
        /// </summary>
        /// <param name="obj">clone the specified object.</param>
        /// <param name="numberOfINconditions">The number of inconditions.</param>
        /// <returns>cloned condition with numberOfInconditions updated</returns>
        public static FilterSpec CloneWithIndex(FilterSpec obj, int numberOfINconditions)
        {
            // Only the IN-condition count changes. The table name and all six flags carry over.
            return new FilterSpec(obj.GetValue(), numberOfINconditions, obj.IsNegated(), obj.IsWrapped(), obj.addDeletionThresholds, obj.add2ndDeletionThreshold, obj.IsNullable(), obj.RequiresIdField());
        }
    }
}
