/*
 * Exposes a set of string values and whether any are present.
 */
namespace BigQueryConnector
{
    internal interface IArrayReader
    {
        string[] GetValues();
        bool HasValues();
    }
}
