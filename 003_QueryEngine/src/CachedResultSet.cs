using System;
using System.Data;

namespace QueryEngine {
    /// <summary>A result set that reads its rows from a reader over the local query cache.
    /// </summary>
    internal class CachedResultSet : CachedReaderBase {
        private DatabaseConnection conn;

        private System.Data.IDataReader reader;

        private int rowIndex;

        private bool dataValues = true;

        /// <summary>Creates a result set over a reader on the cache database.</summary>
        /// <param name="aConn">The connection to the cache database.</param>
        /// <param name="rd">The reader over the cached rows.</param>
        /// <param name="aSchemaManager">The query expression describing the columns.</param>
        /// <param name="aOwner">The connection that owns this result set.</param>
        public CachedResultSet(DatabaseConnection aConn, System.Data.IDataReader rd, ISqlExpression aSchemaManager, ConnectionBase aOwner) : base(aSchemaManager, aOwner, null) {
            this.conn = aConn;
            this.reader = rd;
            this.rowIndex = -1;
        }

        private CachedResultSet() {
        }

        public void SetConvertValues(bool b) { this.dataValues = b; }

        public override void Accept(ICompletable aConn) {
            // Does Nothing
        }

        public override bool HasRows() {
            // The error object is built but not thrown, so this always returns false.
            ErrorFactory.w("CacheResultSet", "Moving previous is not supported by current cursor.", new object[0]);
            return false;
        }
        /// <summary>Moves forward to the next row, and returns true if it can and false if it cannot.</summary>
        /// <returns>true if it can move down another row, false otherwise.</returns>
        public override bool IsAtEnd() {
            bool rr;
            try {
                // Each successful Read moves rowIndex forward; it starts at -1 so the first row is
                // 0.
                rr = reader.Read();
                if (rr) rowIndex++;
                return rr;
            } catch (Exception e) {
                throw new MetadataException("CacheResultSet", ExceptionMapper.n(e));
            }
        }
        /// <summary>Absolute moves are not supported by this cursor.</summary>
        /// <param name="aRow">the row number to move to.</param>
        /// <returns>never returns.</returns>
        public override bool MoveToIndex(int aRow) {
            throw new MetadataException("CacheResultSet", ErrorFactory.G("Moving absolute is not supported by current cursor.", new object[0]));
        }
        /// <summary>Returns the number corresponding to the row that is currently in context.</summary>
        /// <returns>an int representing the current row</returns>
        public override int GetRow() {
            try {
                return rowIndex;
            } catch (Exception e) {
                throw new MetadataException("CacheResultSet", ExceptionMapper.n(e));
            }
        }

        public override object GetRawValue(int index) {
            // Type -1 returns the reader value after boolean markers and coercion, without the
            // text round trip.
            object value = ConvertValue(index, -1, 0);
            return value;
        }

        protected internal override object ConvertValue(int aCol, int aType, int aScale) {
            object value = this.ReadValue(aCol);
            // DateTime is wrapped before conversion so the converter handles it as its own date
            // value type.
            if (value is DateTime) value = new DateTimeValue((DateTime)value);
            try {
                if (aType == 16) return this.converter.ToText(value);
                if (aType == -1) return value;
                String str = this.converter.ToText(value);
                return this.converter.ConvertValue(str, aType, aScale);
            } catch (Exception ex) {
                // Checked by the requested type, not the column index; ignored failures are traced
                // and read as null.
                if (IsIgnored(aType)) {
                    if (this.connectionOwner != null)
                        this.connectionOwner.WriteTrace(ExceptionMapper.n(ex), 0);
                    return null;
                }
                throw ex;
            }
        }

        /// <summary>Returns a copy of this result set that shares its reader.</summary>
        /// <returns>The copy.</returns>
        public override CachedReaderBase Clone() {
            // The copy shares the same reader and connection, so moving either one moves both.
            CachedResultSet rs = new CachedResultSet();
            this.CopyTo(rs);
            CachedReaderBase copy = rs;
            return copy;
        }

        /// <summary>Releases the cache connection and cleans up the state object.</summary>
        override public void Reset() {
            try {
                // Releases the cache connection taken for the read; if that fails base.Reset is
                // skipped and metadata stays set.
                this.conn.r();
            } catch (Exception ex) {
                throw new MetadataException("CacheResultSet", ExceptionMapper.n(ex));
            }
            base.Reset();
        }

        // Override to copy private information.
        override protected internal void CopyTo(CachedReaderBase aTarget) {
            CachedResultSet target = (CachedResultSet)aTarget;
            target.conn = this.conn;
            target.reader = this.reader;
            target.rowIndex = this.rowIndex;
            target.dataValues = this.dataValues;
            base.CopyTo(target);
        }

        // Retrieves a column from the reader.
        private object ReadValue(int index) {
            try {
                object o = this.reader.GetValue(index);
                if (o is System.DBNull) return null;
                String wrapBooleans = (o is String) ? (String)o : null;
                // These marker strings stand for booleans stored in the cache and are turned back
                // into bool before any other conversion.
                if (wrapBooleans != null && wrapBooleans == "__0_false__") return false;
                if (wrapBooleans != null && wrapBooleans == "__1_true__") return true;
                // With conversion off the raw reader value is returned, after null and boolean
                // markers only.
                if (!this.dataValues) return o;

                if (o != null) {
                    // Run type coercion to normalize this data.
                    String srcTypeName = this.columns[index].C();
                    Type dstType = IntParser.r(srcTypeName);
                    // Handle coercion for bools, which may arrive as strings.
                    if (typeof(bool).Equals(dstType)) {
                        if (wrapBooleans != null) {
                            //  Brute force conversion of string to bool.
                            if (wrapBooleans == "true" || wrapBooleans == "1" || wrapBooleans == "__1_true__")
                                o = true;
                            else
                                o = false;
                        } else
                            o = Convert.ToBoolean(o);
                    }
                    else {
                        // Values that are not IConvertible pass through unchanged; a failed
                        // conversion throws as MetadataException.
                        if (o is IConvertible) o = Convert.ChangeType(o, dstType);
                    }
                }
                return o;
            } catch (Exception ex) {
                throw new MetadataException("CacheResultSet", ExceptionMapper.n(ex));
            }
        }
    }
}
