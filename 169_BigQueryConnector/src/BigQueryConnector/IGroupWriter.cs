/*
 * Returns a target group, on top of the group provider.
 */
namespace BigQueryConnector
{
    internal interface IGroupWriter : IGroupProvider, lBD, lBn
    {
        lBg GetTarget();
    }
}
