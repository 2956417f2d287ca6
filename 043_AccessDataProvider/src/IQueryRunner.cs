/*
 * Runs a query, passing results to a handler or returning them as an array.
 */
namespace AccessDataProvider {
    internal interface IQueryRunner {
        void Run(string query, ResultInfo info, IBatchHandler handler);
        ResultInfo[] Execute(string query, ResultInfo info);
    }
}
