/*
 * Builds the column metadata and value conversion that row sets over a query share. The
 * constructor reads the converter and the "ignoretypeerrors" setting from the owning connection,
 * then makes one ColumnInfo per column selected by the query expression. GetValueInternal and
 * GetRawValue pick a type code and precision for a column and pass them to ConvertValue, which
 * returns null here and is overridden by subclasses. IsIgnored lets a subclass decide whether a
 * conversion failure should be swallowed. Clone implementations build an empty instance with the
 * parameterless constructor and fill it through CopyTo.
 */
using System;

namespace QueryEngine {
    internal abstract class CachedReaderBase : IRowSet {
        protected internal ConnectionBase connectionOwner;

        protected internal QueryStatement statement;

        /// <summary>The query expression describing the selected columns.</summary>
        protected internal ISqlExpression metadata;

        /// <summary>Raw Metadata on columns</summary>
        protected internal ColumnInfo[] columns;

        /// <summary>Parent Metadata of this query.</summary>
        protected internal ConnectionInfo schema;

        protected internal ValueConverter converter;

        /// <summary>Types whose conversion errors are ignored.</summary>
        protected internal int[] ignoredColumns;

        public abstract bool HasRows();
        public abstract bool IsAtEnd();

        public abstract bool MoveToIndex(int p0);
        public abstract int GetRow();
        public abstract CachedReaderBase Clone();

        public abstract void Accept(ICompletable p0);

        protected internal CachedReaderBase(ISqlExpression aSchemaManager, ConnectionBase conn, QueryStatement parent) {
            this.metadata = aSchemaManager;
            connectionOwner = conn;
            statement = parent;
            // Null means no conversion errors are ignored; an empty array, set below for "*",
            // means all of them are.
            this.ignoredColumns = null;
            if (connectionOwner != null) {
                converter = connectionOwner.GetFormatOptions();
                // The setting is a comma-separated list of type names, each turned into a type
                // code with SchemaHelper.GetTypeCode.
                string list = this.connectionOwner.GetStringSetting("ignoretypeerrors");
                if (!MetadataHelper.Hs(list)) {
                    string[] items = MetadataHelper.HG(list, ',');
                    this.ignoredColumns = new int[items.Length];
                    int i = 0;
                    foreach (string nstr in items) {
                        // A "*" anywhere replaces the whole array and stops the loop, so for
                        // "a,*,b" the codes already read for "a" are dropped and every type is
                        // ignored.
                        if (nstr.Equals("*")) {
                            this.ignoredColumns = new int[] {};
                            break;
                        }
                        this.ignoredColumns[i] = SchemaHelper.GetTypeCode(nstr);
                        i++;
                    }
                }
                this.schema = this.connectionOwner.CreateConnectionInfo();
            } else {
                // Without a connection, no ignore list or schema is set up, only the default
                // converter.
                this.converter = ValueConverter.Default;
            }

            // A null expression gives an empty column list, so columns becomes a zero-length array
            // rather than null.
            ExpressionList<NamedExpression> selectColumns = this.metadata == null ? new ExpressionList<NamedExpression>() : this.metadata.Qg();
            this.columns = new ColumnInfo[selectColumns.r()];
            for (int i = 0; i < selectColumns.r(); ++i) {
                NamedExpression n = selectColumns.E(i);
                ColumnInfo column = n.GetBinding().GetTable();
                TableReference2 section = n.TableName();
                string tableName = column.k();
                // The alias is null when the column has no table reference.
                String warehouseName = section == null ? null : section.GetAlias();
                // The loop index i is stored as the column's position in the array.
                this.columns[i] = new ColumnInfo(i, SchemaHelper.QualifyName(tableName, warehouseName, column.x(), column.r()), tableName, warehouseName, column);
            }
        }

        /// <summary> Protected copy constructor which should only be used by subclasses.</summary>
        protected internal CachedReaderBase() {
        }

        /// <summary>Returns the metadata of all columns.</summary>
        /// <returns>the column metadata.</returns>
        public ColumnInfo[] GetColumns() {
            ColumnInfo[] ret = this.columns;
            return ret;
        }

        /// <summary>Frees the resources associated with this result set.</summary>
        virtual public void Reset() {
            // Only the expression is dropped; the columns array stays in place.
            this.metadata = null;
        }

        public object GetValueAt(int aCol, int aType) {
            object ret = this.GetValueInternal(aCol, aType);
            return ret;
        }
        public object GetValue(int aCol) {
            object ret = this.GetRawValue(aCol);
            return ret;
        }
        public virtual object GetValueInternal(int aCol, int aType) {
            int precision = 0;
            // Ensure that the aColumn index is valid
            if (aCol > -1 && this.columns != null) {
                // Only for type codes 7, 8 and 15 is the column's E() value passed on as
                // precision; every other type passes 0.
                switch (aType) {
                    case 7:
                    case 8:
                    case 15:
                        ColumnInfo cr = this.columns[aCol];
                        precision = cr.E();
                        break;
                }
            }
            object ret = ConvertValue(aCol, aType, precision);
            return ret;
        }

        public virtual object GetRawValue(int aCol) {
            // Type 16 is the fallback when the index is negative or there are no columns;
            // otherwise the column's own o() type replaces it.
            int aType = 16;
            int precision = 0;
            object value;

            // Ensure that the aColumn index is valid
            if (aCol > -1 && this.columns != null) {
                ColumnInfo cr = this.columns[aCol];
                aType = cr.o();
                switch (aType) {
                    case 7:
                    case 8:
                    case 15:
                        precision = cr.E();
                        break;
                }
            }
            value = ConvertValue(aCol, aType, precision);

            return value;
        }

        virtual public int GetColumnCount() {
            // Returns -1 unless a subclass overrides it.
            return -1;
        }

        virtual public int GetRowCount() {
            int r = this.columns.Length;
            return r;
        }
        public ISqlExpression GetMetadata() {
            ISqlExpression r = this.metadata;
            return r;
        }
        /// <summary>
        /// Compares the argument with the configured codes: null ignores nothing, an empty array
        /// ignores everything, otherwise only a listed code matches.
        /// </summary>
        protected internal bool IsIgnored(int aCol) {
            if (this.ignoredColumns == null) return false;
            if (this.ignoredColumns.Length == 0) return true;
            foreach (int cust in this.ignoredColumns) {
                if (cust == aCol) return true;
            }
            return false;
        }
        virtual protected internal object ConvertValue(int aCol, int aType, int aSCale) {
            object ret = null;
            return ret;
        }
        virtual public int GetCursorType() {
            int r = 0;
            return r;
        }
        internal virtual QueryContext GetDescriptor() {
            QueryContext ret = null;
            return ret;
        }
        internal virtual void SetDescriptor(QueryContext aSql) {
        }

        /// <summary>
        /// The target receives the same references, including the columns array, so both instances
        /// see the same column metadata.
        /// </summary>
        virtual protected internal void CopyTo(CachedReaderBase aTarget) {
            aTarget.connectionOwner = connectionOwner;
            aTarget.statement = statement;
            aTarget.metadata = this.metadata;
            aTarget.columns = this.columns;
            aTarget.schema = schema;
            aTarget.ignoredColumns = this.ignoredColumns;
            // When this instance has no converter, the target keeps whatever converter it already
            // had.
            if (this.converter != null) aTarget.converter = this.converter.Clone();
        }
    }
}
