/*
 * Supplies path lists that include TABLE and exclude VIEW, and keeps the connection host passed to
 * SetHandle for later GetHandle calls.
 */
namespace QueryRewriting
{
    internal class TableAndViewTypes : IPathProvider, IHandleProvider
    {
        private IConnectionHost handle;

        public void SetHandle(IConnectionHost host)
        {
            handle = host;
        }

        public IConnectionHost GetHandle()
        {
            return handle;
        }

        /// <summary>
        /// A new array is returned on each call, so a caller changing it does not affect later
        /// calls.
        /// </summary>
        public virtual string[] GetIncludePaths()
        {
            return new string[]
            {
                "TABLE"
            };
        }

        public virtual string[] GetExcludePaths()
        {
            return new string[]
            {
                "VIEW"
            };
        }
    }
}
