/*
 * Accepts a list of results tagged with an integer id.
 */
namespace AccessDataProvider {
    internal interface IOutputSink {
        void Write(int id, ResultList<ResultInfo> results);
    }
}
