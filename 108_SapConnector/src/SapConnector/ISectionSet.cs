/*
 * Declares three getters, each returning a result table.
 */
namespace SapConnector
{
    interface ISectionSet
    {
        ResultTable GetFirst();
        ResultTable GetSecond();
        ResultTable GetThird();
    }
}
