namespace sno200J {
    
    
    /// <summary>
    /// The storage of result of execution.
    /// </summary>
    internal class VeQ : global::sno200J.QJ, global::sno200J.upI {
        
        /// <summary>
        /// The row counts.
        /// </summary>
        private readonly int[] rowCounts;
        
        /// <summary>
        /// The collection of the warning.
        /// </summary>
        private global::sno200J.uFR<global::sno200J.upJ> warnings;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VeQ"/> class.
        /// </summary>
        /// <param name="rowCounts">The row counts.</param>
        public VeQ(int[] rowCounts) {
            // The array is stored as given. rp reads element 0, so an empty array throws there.
            this.rowCounts = rowCounts;
        }
        
        /// <summary>
        /// Gets whether has result result set.
        /// </summary>
        /// <returns>
        /// <c>true</c> if a result set is; otherwise, <c>false</c>.
        /// </returns>
        public bool rr() {
            // A batch result never has a result set, output parameters or columns, so these
            // members return fixed empty answers.
            return false;
        }
        
        /// <summary>
        /// Gets whether output parameter.
        /// </summary>
        /// <returns>
        /// <c>true</c> if a output parameter is; otherwise, <c>false</c>.
        /// </returns>
        public bool rw() {
            return false;
        }
        
        /// <summary>
        /// Gets whether result column is NULL.
        /// </summary>
        /// <param name="column">The number of the column.</param>
        /// <returns>
        /// <c>true</c> if the result column is NULL; otherwise, <c>false</c>.
        /// </returns>
        public bool Oq(int column) {
            return false;
        }
        
        /// <summary>
        /// Clears the contents of the result set.
        /// </summary>
        public void rU() {
        }
        
        /// <summary>
        /// Gets result column infomation.
        /// </summary>
        /// <returns>The result column infomation.</returns>
        public global::sno200J.uJX[] rB() {
            return new global::sno200J.uJX[0];
        }
        
        /// <summary>
        /// Gets a value from result column.
        /// </summary>
        /// <param name="column">The number of the column.</param>
        /// <returns>The value.</returns>
        public object OJ(int column) {
            return null;
        }
        
        /// <summary>
        /// Gets a value from result column as specified type.
        /// </summary>
        /// <param name="column">The number of the column.</param>
        /// <param name="type">The type.</param>
        /// <returns>The value.</returns>
        public object CC(int column, int type) {
            return null;
        }
        
        /// <summary>
        /// Gets the number of result columns in the result set.
        /// </summary>
        /// <returns>The number of result columns.</returns>
        public int rg() {
            return 0;
        }
        
        /// <summary>
        /// Gets the number of rows inserted, updated, or deleted when executing INSERT, UPDATE, and
        /// DELETE statements.
        /// </summary>
        /// <returns>
        /// The number of rows inserted, updated, or deleted when executing INSERT, UPDATE, and
        /// DELETE statements.
        /// </returns>
        public int rp() {
            return this.rowCounts[0];
        }
        
        /// <summary>
        /// Gets the row counts.
        /// </summary>
        /// <returns>The row counts.</returns>
        public int[] D() {
            return this.rowCounts;
        }
        
        /// <summary>
        /// Handles SAP DB communication information.
        /// </summary>
        /// <param name="information">The communication information.</param>
        public void OM(global::sno200J.Wt information) {
        }
        
        /// <summary>
        /// Gets the warnings generated when the execute SQL.
        /// </summary>
        /// <returns>The warnings.</returns>
        public global::System.Collections.Generic.List<global::sno200J.upJ> eV() {
            // Returns null when no warnings were set.
            return ((global::System.Collections.Generic.List<global::sno200J.upJ>)(this.warnings));
        }
        
        /// <summary>
        /// Sets the warnings.
        /// </summary>
        /// <param name="warnings">The warnings.</param>
        public void h(global::sno200J.uFR<global::sno200J.upJ> warnings) {
            this.warnings = warnings;
        }
        
        /// <summary>
        /// Clears the warning.
        /// </summary>
        public void ex() {
            // Clearing empties the list passed to h, so any other holder of that list sees it
            // emptied too.
            if ((this.warnings != null)) {
                this.warnings.Clear();
            }
        }
    }
}
