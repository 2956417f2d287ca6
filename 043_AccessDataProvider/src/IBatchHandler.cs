/*
 * Declares a callback that receives a whole array of ResultInfo values in each call.
 */
namespace AccessDataProvider {
    internal interface IBatchHandler {
        void Handle(ResultInfo[] results);
    }
}
