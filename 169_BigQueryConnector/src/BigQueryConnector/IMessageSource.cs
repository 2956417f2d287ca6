/*
 * Runs itself against a session and reports a tag.
 */
namespace BigQueryConnector
{
    internal interface IMessageSource
    {
        string GetTag();
        void Execute(BXn session);
    }
}
