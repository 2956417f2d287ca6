/*
 * Runs a script given as a string, and can stop it.
 */
namespace QuickBooksAdapter {
    interface IScriptRunner {
        void Run(string script);
        void Stop();
    }
}
