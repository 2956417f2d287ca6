namespace sno200J {
    
    
    /// <summary>
    /// The storage of result of execution.
    /// </summary>
    internal sealed class Vek : global::sno200J.QJ, global::sno200J.upI {
        
        /// <summary>
        /// The result set info packet.
        /// </summary>
        private global::sno200J.VRZ resultSet;
        
        /// <summary>
        /// The collection of the result column info.
        /// </summary>
        private global::sno200J.uJX[] columns;
        
        /// <summary>
        /// The data acquisition object.
        /// </summary>
        private global::sno200J.ulJ converter;
        
        /// <summary>
        /// The row count.
        /// </summary>
        private int rowCount;
        
        /// <summary>
        /// The collection of the warning.
        /// </summary>
        private global::sno200J.uFR<global::sno200J.upJ> warnings;
        
        /// <summary>
        /// The packet info.
        /// </summary>
        private global::sno200J.VFY replyPacket;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Vek"/> class.
        /// </summary>
        /// <param name="resultSet">The result set info packet.</param>
        /// <param name="columns">The collection of the result column info.</param>
        /// <param name="lobChannel">The object for hdb LOB communication.</param>
        public Vek(global::sno200J.VRZ resultSet, global::sno200J.uJX[] columns, global::sno200J.Wl lobChannel) {
            // A row count of -1 marks this as a result-set result.
            this.resultSet = resultSet;
            this.columns = columns;
            this.converter = new ulJ(lobChannel);
            this.rowCount = -1;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Vek"/> class.
        /// </summary>
        /// <param name="rowCount">The row count.</param>
        public Vek(int rowCount) {
            // A count-only result has no result set. OJ and CC must not be called on it, and rU
            // does nothing.
            this.columns = new uJX[0];
            this.converter = new ulJ();
            this.rowCount = rowCount;
        }
        
        /// <summary>
        /// Gets whether has result result set.
        /// </summary>
        /// <returns>
        /// <c>true</c> if a result set is; otherwise, <c>false</c>.
        /// </returns>
        public bool rr() {
            return false;
        }
        
        /// <summary>
        /// Gets whether output parameter.
        /// </summary>
        /// <returns>
        /// <c>true</c> if a output parameter is; otherwise, <c>false</c>.
        /// </returns>
        public bool rw() {
            // The reply packet must have been set through u first. Count-only results never set
            // it, so rw fails on them.
            global::sno200J.VVB part = this.replyPacket.W();
            if ((part is global::sno200J.VFX)) {
                return ((global::sno200J.VFX)(part)).lN();
            }
            return false;
        }
        
        /// <summary>
        /// Gets whether to database NULL in the column.
        /// </summary>
        /// <param name="column">The column number.</param>
        /// <returns>Whether NULL.</returns>
        public bool Oq(int column) {
            return false;
        }
        
        /// <summary>
        /// Clears the contents of the result set.
        /// </summary>
        public void rU() {
            if ((this.resultSet != null)) {
                this.resultSet.lF();
            }
        }
        
        /// <summary>
        /// Gets result column infomation.
        /// </summary>
        /// <returns>The result column infomation.</returns>
        public global::sno200J.uJX[] rB() {
            return this.columns;
        }
        
        /// <summary>
        /// Gets a value from result column.
        /// </summary>
        /// <param name="column">The number of the column.</param>
        /// <returns>The value.</returns>
        public object OJ(int column) {
            return this.resultSet.Il(column);
        }
        
        /// <summary>
        /// Gets a value from result column as specified type.
        /// </summary>
        /// <param name="column">The number of the column.</param>
        /// <param name="type">The type.</param>
        /// <returns>The value.</returns>
        public object CC(int column, int type) {
            object value = this.resultSet.Il(column);
            // When the requested type equals the column type, the raw value is returned. Type 2 is
            // the exception and is always converted.
            if (((type == this.columns[column].t()) 
                        && (type != 2))) {
                return value;
            }
            else {
                switch (type) {
                    case 2:
                        // Each converter call takes a fallback value: 0, false, null, zero
                        // decimal, 0.0 or 0L.
                        return this.converter.c(value, 0);
                    case 3:
                        return this.converter.rB(value, false);
                    case 5:
                    case 6:
                    case 17:
                        return this.converter.rq(value, ((string)(null)));
                    case 7:
                        return this.converter.re(value, new decimal(0));
                    case 8:
                        return this.converter.rg(value, 0d);
                    case 10:
                        // Type 10 is the 11 conversion narrowed to short. A value outside the
                        // short range wraps instead of failing.
                        return ((short)(this.converter.rr(value, 0)));
                    case 11:
                        return this.converter.rr(value, 0);
                    case 12:
                        return this.converter.rO(value, 0L);
                    case 15:
                        return this.converter.rp(value, 0f);
                    case 16:
                        return this.converter.rC(value, null);
                }
                // Unlisted types return the raw value unchanged.
                return value;
            }
        }
        
        /// <summary>
        /// Gets the number of result columns in the result set.
        /// </summary>
        /// <returns>The number of result columns.</returns>
        public int rg() {
            return this.columns.Length;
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
            return this.rowCount;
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
            return ((global::System.Collections.Generic.List<global::sno200J.upJ>)(this.warnings));
        }
        
        /// <summary>
        /// Sets the warnings.
        /// </summary>
        /// <param name="warnings">The warnings.</param>
        public void Q(global::sno200J.uFR<global::sno200J.upJ> warnings) {
            this.warnings = warnings;
        }
        
        /// <summary>
        /// Clears the warning.
        /// </summary>
        public void ex() {
            if ((this.warnings != null)) {
                this.warnings.Clear();
            }
        }
        
        /// <summary>
        /// Sets the packet.
        /// </summary>
        /// <param name="replyPacket">The packet.</param>
        public void u(global::sno200J.VFY replyPacket) {
            this.replyPacket = replyPacket;
        }
    }
}
