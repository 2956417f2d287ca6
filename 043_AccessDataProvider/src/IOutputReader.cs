/*
 * Returns gathered results and can be reset.
 */
namespace AccessDataProvider {
    internal interface IOutputReader {
        void Reset();
        ResultList<ResultInfo> GetResults();
    }
}
