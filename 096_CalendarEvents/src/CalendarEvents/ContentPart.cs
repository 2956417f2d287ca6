/*
 * Stores one named value; both fields start empty, not null, until assigned.
 */
using CalendarEvents;
namespace CalendarEvents
{
	internal sealed class ContentPart
	{
		public string Name = "";
		public string Value = "";
		internal ContentPart()
		{
		}
		internal ContentPart(string name, string value)
		{
			Name = name;
			Value = value;
		}
	}
}
