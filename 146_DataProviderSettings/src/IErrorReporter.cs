/*
 * Reports an error as an exception, a message, or a code with a message.
 */
namespace DataProviderSettings {
    internal interface IErrorReporter {
        void Report(System.Exception error);
        void Report(string message);
        void Report(string code, string message);
    }
}
