/*
 * Abstract result set base. The constructor takes two value formatters and a list of ignorable
 * error codes from the source context. It also turns the result table's column nodes into a
 * ColumnDefinition array indexed by ordinal. All value reads lead to ConvertValue(ordinal, type,
 * scale), which returns null here. GetRawValue takes the type from the column definition,
 * ReadTypedValue takes it from the caller, and both add the column's scale for types 7, 8 and 15.
 * CopyTo lets a cursor copy share the source, statement, table and columns, while taking
 * formatters through L().
 */
using System;

namespace QueryEngine
{
	/// <summary>
	/// Base result set that describes its columns and converts their values.
    /// </summary>
    internal abstract class ITransport : IResultSet
    {
        protected internal IProviderContext Source;
        protected internal CommandBase Statement;
        protected internal ColumnSpec ResultTable;
        protected internal ColumnDefinition[] Columns;
        protected internal ValueFormatter Collation;
        protected internal ValueFormatter Format;
        /// <summary>
        /// Null means no code is ignored, an empty array means every code is ignored, and otherwise
        /// only the listed codes are ignored.
        /// </summary>
        protected internal Int32[] IgnoredErrorCodes;

        public abstract bool HasRows();

        public abstract bool IsClosed();

        public abstract bool HasRowAt(int row);

        public abstract int GetRowIndex();

        public abstract ITransport CopyCursor();

        public abstract void CloseInto(IValueSink sink);

        protected internal ITransport(ColumnSpec resultTable, IProviderContext source, CommandBase statement)
        {
            ResultTable = resultTable;
            this.Source = source;
            Statement = statement;
            IgnoredErrorCodes = null;

            if (this.Source != null)
            {
                Collation = this.Source.GetPrimaryCommand();
                Format = this.Source.GetSecondaryCommand();
                string ignored = this.Source.ResolveConnection("ignoretypeerrors");
                if (!StringHelper.Ev(ignored))
                {
                    // Entries are comma-separated, and each is converted by SchemaUtil.a. A "*"
                    // anywhere replaces the array with an empty one, so "12,*" ignores every code.
                    string[] codes = StringHelper.mZ(ignored, ',');
                    IgnoredErrorCodes = new int[codes.Length];
                    for (int j = 0; j < codes.Length; j++)
                    {
                        string code = codes[j];
                        if (code.Equals("*"))
                        {
                            IgnoredErrorCodes = new int[0];
                            break;
                        }
                        IgnoredErrorCodes[j] = SchemaUtil.a(code);
                    }
                }
            }
            else
            {
                // Without a source, both formatters fall back to ValueFormatter.cow and no codes
                // are ignored.
                Collation = ValueFormatter.cow;
                Format = ValueFormatter.cow;
            }

            // A null ResultTable yields an empty column array rather than null.
            IReferenceList<INode> nodes = ResultTable == null ? new IReferenceList<INode>() : ResultTable.vv();
            this.Columns = new ColumnDefinition[nodes.H()];
            for (int j = 0; j < nodes.H(); j++)
            {
                INode node = nodes.r(j);
                ColumnDefinition info = node.p().W();
                IQueryClause table = node.vl();
                string name = info.d();
                string tableName = table == null ? null : table.p();
                // Each column's ordinal is its position j. The table name comes from the node's
                // clause through p(), or is null when the node has no clause.
                this.Columns[j] = ColumnInfo2.l(j, name, tableName, info.H(), info.Pc(), info);
            }
        }

        protected internal ITransport()
        {
        }

        public ColumnDefinition[] GetColumns()
        {
            ColumnDefinition[] columns = this.Columns;
            return columns;
        }

        public virtual void Close()
        {
            // Only ResultTable is dropped, so Columns and GetColumns stay usable after Close.
            ResultTable = null;
        }

        public object GetValueRange(int ordinal, int type)
        {
            object value = this.ReadTypedValue(ordinal, type);
            return value;
        }

        public object GetValueAt(int ordinal)
        {
            object value = GetRawValue(ordinal);
            return value;
        }

        public virtual object ReadTypedValue(int ordinal, int type)
        {
            int scale = 0;
            // Scale stays 0 for a negative ordinal, when no columns exist, or for other types. An
            // ordinal past the array end throws IndexOutOfRangeException.
            if (ordinal > -1 && this.Columns != null)
            {
                switch (type)
                {
                    case 7:
                    case 8:
                    case 15:
                        ColumnDefinition info = this.Columns[ordinal];
                        scale = info.W();
                        break;
                }
            }
            return ConvertValue(ordinal, type, scale);
        }

        public virtual object GetRawValue(int ordinal)
        {
            // Type 16 is used whenever no column definition can be read, either because the
            // ordinal is negative or because Columns is null.
            int type = 16;
            int scale = 0;
            if (ordinal > -1 && this.Columns != null)
            {
                ColumnDefinition info = this.Columns[ordinal];
                type = info.G();
                switch (type)
                {
                    case 7:
                    case 8:
                    case 15:
                        scale = info.W();
                        break;
                }
            }
            return ConvertValue(ordinal, type, scale);
        }

        public virtual int GetFieldCount()
        {
            int count = -1;
            return count;
        }

        public virtual int GetRowCount()
        {
            int count = this.Columns.Length;
            return count;
        }

        protected internal bool IsIgnoredError(int code)
        {
            // Example: with "3,5" configured, code 5 is ignored and code 4 is not. With "*", every
            // code is ignored.
            if (IgnoredErrorCodes == null)
            {
                return false;
            }
            if (IgnoredErrorCodes.Length == 0)
            {
                return true;
            }
            foreach (int ignored in IgnoredErrorCodes)
            {
                if (ignored == code)
                {
                    return true;
                }
            }
            return false;
        }

        protected internal virtual object ConvertValue(int ordinal, int type, int scale)
        {
            object value = null;
            return value;
        }

        public virtual int GetPosition()
        {
            int position = 0;
            return position;
        }

        protected internal virtual void CopyTo(ITransport target)
        {
            target.Source = this.Source;
            target.Statement = Statement;
            target.ResultTable = ResultTable;
            // The array reference itself is shared, so a copy and its original see the same column
            // definitions. A null formatter here leaves the target's own formatter in place.
            target.Columns = this.Columns;
            if (Collation != null)
            {
                target.Collation = Collation.L();
            }
            if (Format != null)
            {
                target.Format = Format.L();
            }
        }
	}
}
