/*
 * Plain record for one built mail message. Every field starts as an empty string, an empty Contact
 * or an empty JsonArray, so an instance from the parameterless constructor has no null fields.
 */
using System;
using CalendarEvents;
namespace CalendarEvents
{
	internal sealed class MailMessage
	{
		public string		Uid = "";
		public string		Subject = "";
		public string		Kind = "";
		public string		Label = "";
		public string		Host = "";
		public long		Size = 0L;
		public string		Date = "";
		/// <summary>
		/// Sender is not a constructor argument, so it keeps this empty Contact unless assigned
		/// afterwards.
		/// </summary>
		public Contact 	Sender = new Contact("", "");
		public JsonArray		Headers = new JsonArray();
		public string 	ToNames = "";
		public string 	ToAddresses = "";
		public string 	CcNames = "";
		public string 	CcAddresses = "";
		public string 	BccNames = "";
		public string 	BccAddresses = "";
		public string 	ReplyTo = "";
		public string 	Flags = "";
		public string 	Notes = "";
		public string 	Status = "";
		internal MailMessage()
		{
		}
		/// <summary>
		/// Copies the eighteen arguments onto the fields in parameter order, storing each one as
		/// given, so a null argument leaves a null field.
		/// </summary>
		internal MailMessage(string uid, string subject, string kind, string label, string host, long size, string date, JsonArray headers, string toNames, string toAddresses, string ccNames, string ccAddresses, string bccNames, string bccAddresses, string replyTo, string flags, string notes, string status)
		{
			Uid = uid;
			Subject = subject;
			Kind = kind;
			Label = label;
			Host = host;
			Size = size;
			Date = date;
			Headers = headers;
			ToNames = toNames;
			ToAddresses = toAddresses;
			CcNames = ccNames;
			CcAddresses = ccAddresses;
			BccNames = bccNames;
			BccAddresses = bccAddresses;
			ReplyTo = replyTo;
			Flags = flags;
			Notes = notes;
			Status = status;
		}
	}
}
