/*
 * Records one message part's name, position, content type and address, as queued by
 * MailFeedHandler.
 */
using CalendarEvents;
namespace CalendarEvents
{
	internal sealed class MessagePart2
	{
		public string Name;
		public long Position;
		public string ContentType;
		public string Address;
		/// <summary>
		/// Leaves the strings null and the position zero.
		/// </summary>
		public MessagePart2()
		{
		}
		internal MessagePart2(string name, long position, string contentType, string address)
		{
			Name = name;
			Position = position;
			ContentType = contentType;
			Address = address;
		}
	}
}
