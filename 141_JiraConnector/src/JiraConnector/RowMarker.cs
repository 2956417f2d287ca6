/*
 * Declares no members, so its instances hold no state.
 */
namespace JiraConnector
{
	class RowMarker
	{
	}
}
