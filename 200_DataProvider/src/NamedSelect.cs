using DataProvider;

namespace DataProvider
{
    /// <summary>
    /// A node that carries a statement identifier and accepts no visitors.
    /// </summary>
    public class NamedSelect : ColumnSchemaRow
    {
        #region Constructors

        /// <summary>
        /// Create a node for the given statement.
        /// </summary>
        /// <param name="statementId">The statement identifier.</param>
        /// <param name="dialect">The dialect of the statement.</param>
        public NamedSelect(string statementId, SqlDialect dialect) : base(dialect) { 
            // The statement id is returned by GetTableName.
            this.statementId = statementId;
        }

        /// <summary>
        /// Create an empty instance of this node.
        /// </summary>
        /// <param name="dialect">The dialect of the statement.</param>
        private NamedSelect(SqlDialect dialect) : base(dialect) { }

        #endregion

        #region Fields

        /// <summary>
        /// Identifier of the statement associated with this node.
        /// </summary>
        private string statementId;

        #endregion

        #region Instance Methods


        /// <summary>
        /// Retrieves the statement identifier.
        /// </summary>
        /// <returns>the statement id</returns>
        public string GetTableName() {
            string result = statementId;
            return result;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public override void Accept(IVisitor visitor) { }

        /// <summary>
        /// Internal copy method. Make a deep copy of this instance.
        /// </summary>
        /// <returns>and deep copy of this instance</returns>
        public override object Clone()
        {
           // The null dialect is replaced when CopyFrom copies the base state.
           NamedSelect copy = new NamedSelect((SqlDialect) null);
           copy.CopyFrom(this);
           object result = copy;
           return result;
        }

        /// <summary>
        /// Makes this instance a copy of the specified instance.
        /// </summary>
        /// <param name="that">The instance to copy, must be a NamedSelect</param>
        protected override void CopyFrom(ColumnSchemaRow that) {
            // The base state is copied first, then the id. A source of any other type throws on
            // the cast.
            base.CopyFrom(that);
            NamedSelect other = (NamedSelect) that;
            statementId = other.statementId;
        }
        #endregion

    }
}
