/*
 * Member-less table; until Reset, every vtable field reads as absent.
 */
namespace DataProviders
{
    internal class EmptyTable : FlatTable
    {
    }
}
