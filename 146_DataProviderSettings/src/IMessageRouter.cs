/*
 * Routes, forwards or redirects a message id between named targets.
 */
namespace DataProviderSettings {
    internal interface IMessageRouter {
        void Route(int id, string target);
        void Forward(int id, string target);
        void Redirect(int id, string source, string target);
    }
}
