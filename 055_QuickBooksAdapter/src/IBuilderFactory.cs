/*
 * Creates a BuilderBase from connection info, an integer mode and a name.
 */
namespace QuickBooksAdapter {
    interface IBuilderFactory {
        BuilderBase Create(ConnectionInfo info, int mode, string name);
    }
}
