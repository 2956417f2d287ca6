/*
 * Extends error info with access to the captured stack trace.
 */
namespace AccessDataProvider {
    internal interface IErrorDetail : IErrorInfo {
        IStackTrace GetStackTrace();
    }
}
