/*
 * Holds one pending event for the worker: the script to run, its input data, an optional callback,
 * and the name used for the "log" check.
 */
namespace DataAccess
{
    internal sealed class QueuedEvent
    {
        /// <summary>
        /// Set from the first constructor argument, which the dispatcher and worker pass as the
        /// resolved script path.
        /// </summary>
        public string EventName;
        public AttributeItem Data;
        public IResultHandler Callback;
        public string EventType = "";

        public QueuedEvent(string eventName, string eventType, AttributeItem data, IResultHandler callback)
        {
            this.EventName = eventName;
            this.Data = data;
            this.EventType = eventType;
            Callback = callback;
        }
    }
}
