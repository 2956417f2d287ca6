/*
 * Writes itself into an IndentBuilder, with or without a name.
 */
namespace BigQueryConnector
{
    internal interface IRecordSaver
    {
        void Write(IndentBuilder builder);
        void Write(IndentBuilder builder, string name);
    }
}
