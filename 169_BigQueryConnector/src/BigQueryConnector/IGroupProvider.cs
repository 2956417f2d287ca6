/*
 * Hands out the IGroupSource; IGroupCollector and IGroupWriter both extend it.
 */
namespace BigQueryConnector
{
    internal interface IGroupProvider
    {
        IGroupSource GetSource();
    }
}
