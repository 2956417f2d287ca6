/*
 * Empty class with no members, carrying no state or behaviour.
 */
namespace JiraConnector
{
    internal class ErrorMarker
    { }
}
