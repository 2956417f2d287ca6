/*
 * Represents a named column or literal item, optionally bound to a table and to a source
 * expression. Every public constructor passes its values to one private constructor. The renamed
 * flag is true exactly for the overloads that take a separate second name, which the base receives
 * as its second argument. The table reference is cloned on entry, and TableName returns a fresh
 * clone on each call. Evaluate here always gives the null value; the source expression is read
 * only by IsSelectable, IsAliased and GetTextValue.
 */
using System;
namespace QueryEngine
{
    // A column name or a string literal in a query
    internal class CommandType : NamedExpression, IDescriptorWriter
    {
        protected readonly TableReference2 table;
        private readonly SqlExpression source;
        private readonly bool renamed;
        public CommandType(string b) : this(null, b, b, null, false)
        {
        }

        public CommandType(string b, string c) : this(null, b, c, null, true)
        {
        }

        public CommandType(string b, SqlExpression c) : this(null, b, b, c, false)
        {
        }

        public CommandType(TableReference2 b, string c) : this(b, c, c, null, false)
        {
        }

        public CommandType(TableReference2 b, string c, string d) : this(b, c, d, null, true)
        {
        }

        public CommandType(TableReference2 b, string c, string d, SqlExpression e) : this(b, c, d, e, true)
        {
        }

        public CommandType(TableReference2 b, string c, SqlExpression d) : this(b, c, c, d, false)
        {
        }

        private CommandType(TableReference2 b, string c, string d, SqlExpression e, bool h) : base(c, d)
        {
            this.table = b == null ? null : (TableReference2)b.Clone();
            source = e;
            renamed = h;
        }

        public override SqlExpression Source()
        {
            SqlExpression b = source;
            return b;
        }

        public override bool IsAliased()
        {
            bool b = ParameterKind.s(source);
            return b;
        }

        /// <summary>
        /// True when evaluating the source gives a Boolean value. A missing source, or any
        /// exception during evaluation, gives false.
        /// </summary>
        public override bool IsSelectable()
        {
            SqlExpression b;
            bool flag = false;

            try
            {
                b = Source();
                if (b != null)
                {
                    flag = b.Evaluate().GetDataType() == ParameterDirection2.Boolean;
                }
            }
            catch (Exception)
            {
            }
            return flag;
        }

        public override object Clone()
        {
            // Goes through the private constructor so the renamed flag is kept as it is; that
            // constructor clones the table once more.
            var a = new CommandType(table, Name(), this.Alias(), source, this.renamed);
            a.CopyFrom(this);
            object c = a;
            return c;
        }

        public override bool Equals(string b)
        {
            bool c;
            // A name for which MetadataHelper.Hs is true never matches. Any other name is compared
            // with the stored one through StringUtil2.n.
            if (!MetadataHelper.Hs(b))
            {
                c = StringUtil2.n(b, Name());
            }
            else
            {
                c = false;
            }
            return c;
        }

        public override bool IsAggregate()
        {
            bool b = false;
            return b;
        }

        public override DataValue Evaluate()
        {
            DataValue b = DataValue.GetNullValue();
            return b;
        }

        public string GetTextValue()
        {
            if (IsAliased())
            {
                // Reached only when IsAliased holds; the source is then cast to ColumnDefinition2.
                // In every other case the method returns null.
                return ((ColumnDefinition2)source).y();
            }
            return null;
        }

        public override TableReference2 TableName()
        {
            return table == null ? null : (TableReference2)table.Clone();
        }

        public override bool IsRenamed()
        {
            return this.renamed;
        }
    }
}
