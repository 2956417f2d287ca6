namespace ljo230d
{
    /// <summary>
    /// Visitor that supplies how columns are projected from a query, depending on the projection
    /// context.
    /// </summary>
    internal sealed class CBH : Hr
    {
        private bool selectCastableAsRowSource = false;

        /// <summary>
        /// Initializes the visitor with a flag to indicate whether a select can be cast as a row source.
        /// </summary>
        /// <param name="selectCastableAsRowSource">True if a select can be cast as a row source.</param>
        public CBH(bool selectCastableAsRowSource)
        {
            this.selectCastableAsRowSource = selectCastableAsRowSource;
        }

        /// <summary>
        /// Returns a Col that is projected from a sql query.
        /// </summary>
        public Col CM(Col column, CHI projectionContext)
        {
            if ((CHI)2 == projectionContext)
            {
                return new Col(column.e(), column.g(), column.U(), column.J());
            }

            if ((CHI)0 == projectionContext)
            {
                return new Col(column.J(), column.N());
            }

            if ((CHI)1 == projectionContext)
            {
                return new Col(column.B(), column.J());
            }

            if ((CHI)3 == projectionContext)
            {
                return new Col(column.e(), column.g(), column.U(), column.J());
            }

            return new Col(column.U(), column.J());
        }

        /// <summary>
        /// Decides whether a column can be projected as is from a sql query.
        /// </summary>
        public bool Ch(Col column, CHI projectionContext)
        {
            // In context 0, when selects are castable as row sources, names that CBW.w does not
            // flag are not projected as is.
            if (projectionContext == (CHI)0 && selectCastableAsRowSource && IsNotSpecialName(column.J()))
            {
                return false;
            }

            if (projectionContext == (CHI)5)
            {
                return false;
            }

            // Otherwise a column is projected as is unless eU() is true and eR() is false.
            return !column.eU() || column.eR();
        }

        /// <summary>
        /// Decides whether a phantom column can be projected as is from a sql query.
        /// </summary>
        public bool CS(Col column, CHI projectionContext)
        {
            return projectionContext == (CHI)0 && selectCastableAsRowSource && IsNotSpecialName(column.J());
        }

        private static bool IsNotSpecialName(string name)
        {
            return !CBW.w(name);
        }
    }
}
