/*
 * Provides a value, its default and its current value.
 */
namespace BigQueryConnector
{
    internal interface IValueSource
    {
        object GetValue();
        object GetDefault();
        object GetCurrent();
    }
}
