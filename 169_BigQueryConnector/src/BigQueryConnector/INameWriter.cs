/*
 * Receives notices when a name is added, removed, renamed or resolved, with errors reported
 * separately.
 */
namespace BigQueryConnector
{
    internal interface INameWriter
    {
        void OnError(int errorCode, string description);
        void OnNameAdded(string name, string value, int index);
        void OnNameRemoved(string name, string value, int index);
        void OnNameChanged(string oldName, string newName);
        void OnNameResolved(string name, string value);
    }
}
