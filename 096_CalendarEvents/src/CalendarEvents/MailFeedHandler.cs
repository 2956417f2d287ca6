/*
 * Collects parsed mail data through callbacks and turns it into MailMessage objects.
 * RecordAddress, also reached through AddRecord, queues message parts in pendingParts and builds a
 * semicolon-separated attachment list. FinishMessage then snapshots those parts, formats the
 * recipients held by addresses, appends a MailMessage to messages and resets the per-message
 * state. AddPart and AddName fill contentParts and nameList, and LogMessage routes log lines
 * either to a log file or back into the request context. The parts of a message must be recorded
 * before its FinishMessage call.
 */
using System;
using CalendarEvents;
namespace CalendarEvents
{
	internal class MailFeedHandler:SecureResponseHandler, ILogSink
	{
		private static HeaderCollection sharedHeaders = new HeaderCollection();
		private static object syncRoot = new object();
		/// <summary>
		/// Name of the most recently queued part, compared with incoming names in RecordAddress.
		/// </summary>
		private string lastPartName;
		private string ignoredAddress;
		private string bodyPartName;
		private string logFile;
		private bool allowDuplicates;
		private bool stopped;
		private int attachmentCount;
		/// <summary>
		/// Addresses of non-body parts of the current message, joined with "; " and emptied after
		/// each FinishMessage.
		/// </summary>
		private string attachments;
		/// <summary>
		/// Upper bound on built messages; zero or less means no limit. It is checked against
		/// messageCount.
		/// </summary>
		private int maxMessages;
		private int messageCount;
		private bool logEnabled;
		private bool includeAll;
		private JsonArray nameList;
		private JsonArray contentParts;
		private JsonArray messages;
		private JsonArray pendingParts;
		private AddressFormatter addresses;
		/// <summary>
		/// Direction 0, 1 and 2 select the Client, Server and Status prefixes; any other value logs
		/// with no prefix. When ValueHelper.LC returns false for the logfile setting, the line goes
		/// through Logger.u; otherwise it is added to the context as a log# entry. Any exception is
		/// swallowed.
		/// </summary>
		private void WriteLog(RequestContext context, int direction, string message)
		{
			if (logEnabled)
			{
				string prefix = "";
				if(direction==0)
				{
					prefix = "Client: ";
				}
				else if(direction==1)
				{
					prefix = "Server: ";
				}
				else if(direction==2)
				{
					prefix = "Status: ";
				}
				try
				{
					if (context != null)
					{
						logFile = context.kJ("logfile");
						if (!ValueHelper.LC(logFile))
						{
							Logger logger = Logger.u(logFile);
							if (logger != null)
							{
								logger.g(-1, "{0}{1}", new string[]{prefix, message});
							}
						}
						else
						{
							context.tD("log#", prefix + message);
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
		public void AddPart(string id, string name, string value)
		{
			ContentPart part = new ContentPart(name, value);
			contentParts.Add((object)part);
		}
		public void AddName(string name, string address, string type)
		{
			nameList.Add((object)name);
		}
		public void FinishMessage(string uid, string subject, string kind, string label, string host, long size, string status, string notes, string flags)
		{
			// Once stopped is set, or messageCount reaches a positive maxMessages, later messages
			// are dropped and the pending state is left untouched.
			if(stopped || (maxMessages > 0 && messageCount >= maxMessages))
			{
				return;
			}
			// Copies the queued parts into a new array, because pendingParts is cleared at the end
			// and reused for the next message.
			JsonArray headers = new JsonArray();
			int index = 0;
			while (index < pendingParts.i())
			{
				headers.Add(pendingParts.x(index));
				index++;
			}
			string toNames = "";
			string toAddresses = "";
			string ccNames = "";
			string ccAddresses = "";
			string toList = "";
			string ccList = "";
			string bccList = "";
			index = 0;
			// The kind from O(index) routes each entry: 0 to the to fields, 1 to the cc fields and
			// 2 only to the bcc list. Names and addresses are comma-joined per kind, while the
			// lists use "; " and quote a non-empty name. For example, two kind-0 entries, one with
			// c "Ann" and g "a@x" and one with c "" and g "b@y", give the list "\"Ann\" <a@x>;
			// b@y".
			while (index < addresses.j())
			{
				if (!toNames.Equals("") && addresses.O(index) == 0)
				{
					toNames += ", ";
				}
				if (!toAddresses.Equals("") && addresses.O(index) == 0)
				{
					toAddresses += ", ";
				}
				if (!ccNames.Equals("") && addresses.O(index) == 1)
				{
					ccNames += ", ";
				}
				if (!ccAddresses.Equals("") && addresses.O(index) == 1)
				{
					ccAddresses += ", ";
				}
				if (addresses.O(index) == 0)
				{
					toNames += addresses.c(index);
					toAddresses += addresses.g(index);
				}
				else if (addresses.O(index) == 1)
				{
					ccNames += addresses.c(index);
					ccAddresses += addresses.g(index);
				}
				switch (addresses.O(index))
				{
				case 0:
					if (toList.Length > 0)
					{
						toList += "; ";
					}
					if (addresses.c(index).Length > 0)
					{
						toList += "\"" + addresses.c(index) + "\" <" + addresses.g(index) + ">";
					}
					else
					{
						toList += addresses.g(index);
					}
					break;
				case 1:
					if (ccList.Length > 0)
					{
						ccList += "; ";
					}
					if (addresses.c(index).Length > 0)
					{
						ccList += "\"" + addresses.c(index) + "\" <" + addresses.g(index) + ">";
					}
					else
					{
						ccList += addresses.g(index);
					}
					break;
				case 2:
					if (bccList.Length > 0)
					{
						bccList += "; ";
					}
					if (addresses.c(index).Length > 0)
					{
						bccList += "\"" + addresses.c(index) + "\" <" + addresses.g(index) + ">";
					}
					else
					{
						bccList += addresses.g(index);
					}
					break;
				}
				index++;
			}
			MailMessage message = new MailMessage(uid, subject, kind, label, host, size, attachments, headers, toNames, toAddresses, ccNames, ccAddresses, toList, ccList, bccList, flags, notes, status);
			// After the message is stored, the attachment list and queued parts are reset and the
			// count advances toward maxMessages.
			messages.Add((object)message);
			attachments = "";
			pendingParts.Clear();
			messageCount++;
		}
		public void AddRecord(string name, long position, string contentType, string address, string encoding, string charset, string disposition, string description, string language)
		{
			RecordAddress(name, position, contentType, address, encoding, charset, disposition);
		}
		public void RecordAddress(string name, long position, string contentType, string address, string encoding, string charset, string disposition)
		{
			// Unless includeAll is set, the part is skipped when allowDuplicates is set, or when
			// neither StringHelper2.g comparison, against lastPartName or against ignoredAddress,
			// holds.
			if(!includeAll && (allowDuplicates || (!StringHelper2.g(name, lastPartName) && !StringHelper2.g(address, ignoredAddress))))
			{
				return;
			}
			lastPartName = name;
			MessagePart2 part = new MessagePart2(name, position, contentType, address);
			pendingParts.Add((object)part);
			// A part with an empty address that is text/plain or text/html, in any case, becomes
			// bodyPartName, and the last such part wins. A part with an address adds it to the
			// attachment list and count instead.
			if (address.Equals(""))
			{
				if (contentType.ToLower().Equals("text/plain") || contentType.ToLower().Equals("text/html"))
				{
					bodyPartName = name;
				}
			}
			else
			{
				if(!attachments.Equals(""))
				{
					attachments += "; ";
				}
				attachments += address;
				attachmentCount++;
			}
		}
		public void ReportStatus(string name, int code, string text)
		{
		}
		public void ReportEnd(int id)
		{
		}
		public void ReportError(int code, string message)
		{
		}
		public void ReportWarning(string name, string text)
		{
		}
		public void LogMessage(int level, string message)
		{
			// Passes the level as the direction, so levels 0 to 2 select the log prefixes.
			WriteLog(Context, level, message);
		}
		public void ReportStart(int id)
		{
		}
		public void ReportSize(int id, long bytes, int percent, string text)
		{
		}
	}
}
