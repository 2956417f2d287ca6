namespace dgp220H
{
    /// <summary>
    /// Defines the visitor that checks whether the column types of the conditions support their operators.
    /// </summary>
    internal sealed class lqD : XbX
    {
        /// <summary>
        /// These codes are the subtype values that lrZ.C returns; comparisons below are limited to
        /// this set.
        /// </summary>
        private const int BsonDouble = 1;
        private const int BsonString = 2;
        private const int BsonObjectId = 7;
        private const int BsonDateTime = 9;
        private const int BsonInt32 = 16;
        private const int BsonInt64 = 18;
        private const int BsonDecimal128 = 19;

        /// <summary>
        /// The column definitions of the query.
        /// </summary>
        private readonly OO def;

        /// <summary>
        /// The column definitions of the projection.
        /// </summary>
        private readonly OO con;

        /// <summary>
        /// Initializes a new instance of the <see cref="lqD"/> class.
        /// </summary>
        /// <param name="def">The column definitions of the query.</param>
        public lqD(OO def)
            : this(def, new OO())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="lqD"/> class.
        /// </summary>
        /// <param name="def">The column definitions of the query.</param>
        /// <param name="con">The column definitions of the projection.</param>
        public lqD(OO def, OO con)
        {
            this.def = def;
            this.con = con;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void gq(XgD arg)
        {
            return;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void gq(XbD arg)
        {
            return;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void gq(Xqj arg)
        {
            return;
        }

        /// <summary>
        /// Gets the data type of the condition's column.
        /// An exception is thrown when the operator is not supported for the type.
        /// </summary>
        public void gq(Xqm arg)
        {
            // Only this kind of condition is checked, and only when its operand is a column
            // reference; every other condition passes.
            if (arg is Xqq)
            {
                Xqq sortInfo = (Xqq)arg;
                if (!(sortInfo.Q() is XhX))
                {
                    return;
                }

                // This case is passed only when the condition refers to a column.
                Xqj sortSql = (Xqj)sortInfo.Q();
                XFN colDef = null;
                // The projection is used when the column has this value set and the projection
                // list is not empty.
                if (sortSql.kM() != null && this.con.B() != 0)
                {
                    // Get the data type by searching the column with the same name from the projection.
                    colDef = this.con.o(sortInfo.S());
                }
                else if (((XhX)sortInfo.Q()).n() != null)
                {
                    // Get the data type of the column information managed by the core.
                    colDef = ((XhX)sortInfo.Q()).n().n();
                }
                else
                {
                    // As a last resort the name is looked up in the query's column definitions;
                    // colDef is then used without a null check.
                    colDef = this.def.o(sortInfo.S());
                }
                // Check the data type of the column.
                int subType = 0;
                // A data source type recorded on the column takes precedence over its declared
                // type.
                if (colDef.gH("other:datasourcedatatype") != null)
                {
                    subType = lrZ.C(colDef.gH("other:datasourcedatatype"));
                }
                else
                {
                    subType = lrZ.C(colDef.U());
                }
                // Pattern matching is only supported on string columns.
                if (sortInfo.T() == XNu.Like && subType != BsonString)
                {
                    // LIKE is accepted only on string columns.
                    throw lNg.X(null, "This feature has not yet been implemented.");
                }
                else if (sortInfo.T() == XNu.LessThan || sortInfo.T() == XNu.LessThanOrEqual || sortInfo.T() == XNu.GreaterThan || sortInfo.T() == XNu.GreaterThanOrEqual)
                {
                    // Comparisons are only supported on these types.
                    if (!(subType == BsonObjectId || subType == BsonInt32 || subType == BsonDouble
                        || subType == BsonInt64 || subType == BsonDecimal128 || subType == BsonDateTime
                        || subType == BsonString))
                    {
                        // Range operators are rejected for any type outside this set, such as
                        // booleans or binary data.
                        throw lNg.X(null, "This feature has not yet been implemented.");
                    }
                }
            }
            else
            {
                return;
            }
        }

    }
}
