/*
 * Gives the first, last and current group of a sequence.
 */
namespace BigQueryConnector
{
    internal interface IGroupSource
    {
        lBg GetFirst();
        lBg GetLast();
        lBg GetCurrent();
    }
}
