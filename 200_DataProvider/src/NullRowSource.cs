/*
 * A region analyzer that holds no row. It always reports reachable and closed, returns a null
 * current row, and answers false to every Analyze call whatever the arguments.
 */
namespace DataProvider {
    internal class NullRowSource
     : IRegionAnalyzer
     {
        public bool IsReachable()
        {
            bool result = true;
            return result;
        }

        public IChildCollection GetCurrentRow()
        {
            IChildCollection result = null;
            return result;
        }

        public bool Analyze(IChildCollection row, bool first, bool last)
        {
            bool result = false;
            return result;
        }

        public bool IsClosed()
        {
            bool result = true;
            return result;
        }
    }
}
