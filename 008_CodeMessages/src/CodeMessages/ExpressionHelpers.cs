namespace CodeMessages
{
    /// <summary>
    /// Helper class that cannot be instantiated
    /// </summary>
    internal class ExpressionHelpers 
    {		
        /// <summary>
        /// Create a new instance
        /// </summary>
        private ExpressionHelpers()
        {
        }
    }
}
