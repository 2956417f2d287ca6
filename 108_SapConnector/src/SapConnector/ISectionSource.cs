/*
 * Declares one getter returning a set of three result tables.
 */
namespace SapConnector
{
    interface ISectionSource
    {
        SapConnector.ISectionSet GetSection();
    }
}
