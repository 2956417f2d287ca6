/*
 * Declares a list of string names and a test for emptiness.
 */
namespace SapConnector
{
    interface IListable
    {
        string[] GetNames();
        bool IsEmpty();
    }
}
