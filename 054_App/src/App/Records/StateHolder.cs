/*
 * Wraps a single DataStore, created fresh for each new holder instance.
 */
namespace App.Records
{
    internal sealed class StateHolder
    {
        public DataStore Store = new DataStore();

        public StateHolder()
        {
        }
    }
}
