namespace QueryEngine
{
    using System.Data.Common;

    internal class LockHolder
    {
        /// <summary>
        /// Shared lock object for the whole process.
        /// </summary>
        private static object lockObject = new object();
    }
}
