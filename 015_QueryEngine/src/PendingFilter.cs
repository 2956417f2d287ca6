namespace QueryEngine
{
    /// <summary>
    /// An object that holds a filter node and a flag indicating the filter type.
    /// </summary>
    internal class PendingFilter
    {
        /// <summary>
        /// Contains the original query fragment.
        /// </summary>
        public object Value;

        /// <summary>
        /// Contains whether the fragment can be applied at the server or
        /// must be applied locally.
        /// </summary>
        public Level Kind;

        /// <summary>
        /// Constructor for setting instance variables.
        /// </summary>
        /// <param name="a">The query fragment.</param>
        /// <param name="c">The filter kind.</param>
        public PendingFilter(object a, Level c)
        {
            Value = a;
            this.Kind = c;
        }
    }
}
