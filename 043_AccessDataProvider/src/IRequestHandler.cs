/*
 * Handles one statement under given engine options.
 */
namespace AccessDataProvider {
    internal interface IRequestHandler {
        void Handle(IStatement statement, IEngineOptions options);
    }
}
