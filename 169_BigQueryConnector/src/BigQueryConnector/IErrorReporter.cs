/*
 * Reports the lifecycle of a session and of each item run within it, including the exception when
 * an item fails.
 */
namespace BigQueryConnector
{
    internal interface IErrorReporter
    {
        void OnSessionStarted(BXn session);
        void OnSessionEnded(BXn session);
        void OnSessionIdle(BXn session);
        void OnItemStarted(BXn session, IMessageSource item);
        void OnItemCompleted(BXn session, IMessageSource item);
        void OnItemFailed(BXn session, IMessageSource item, System.Exception error);
    }
}
