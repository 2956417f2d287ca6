/*
 * Holds one name and address pair; the parameterless constructor leaves both null.
 */
using CalendarEvents;
namespace CalendarEvents
{
	internal sealed class Contact
	{
		public string Name;
		public string Address;
		public Contact()
		{
		}
		public Contact(string name, string address)
		{
			Name = name;
			Address = address;
		}
	}
}
