/*
 * ShouldRetry answers for each Exception, and Report receives an Exception without returning
 * anything.
 */
namespace Ado.Email {
    internal interface IErrorHandler {
        bool ShouldRetry(System.Exception error);
        void Report(System.Exception error);
    }
}
