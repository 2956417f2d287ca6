/*
 * Feeds mail connection settings into an operation's input item. S casts
 * context.pM("language.service") to Wjs and reads a connection item through uX("_connection"). For
 * each known setting, it passes the connection value to item.DK under a lowercase input name
 * whenever WRo.lY on that value is false. A few entries change shape on the way: ListMailboxes
 * becomes a true/false subscribedonly entry, IncludeMessage and KeepAlive are upper-cased, and
 * Logfile only switches showlog on. WRo.Lb then receives both items after the explicit entries are
 * written.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Core.Context;
using EvdeFen.Core.Encryption;
using EvdeFen.Core.Formatting;
using EvdeFen.Core.Internal;
using EvdeFen.Core.Internal.Protocols.IMAP;
using EvdeFen.Core.Internal.Protocols.POP;
using EvdeFen.Core.Internal.Sql;
using EvdeFen.Core.Internal.Utilities;
using EvdeFen.Core.Remoting;

namespace reo150R
{
	internal class WMD
	{
		public static void S(WYz context, Wht item)
		{
			Wjs languageService = (Wjs)context.pM("language.service");
			Wht connection = languageService.uX("_connection");
			// The User value feeds two inputs, email and user, so both get the same text.
			if (!WRo.lY(connection.Mu("User")))
			{
				item.DK("email", connection.Mu("User"));
			}
			if (!WRo.lY(connection.Mu("User")))
			{
				item.DK("user", connection.Mu("User"));
			}
			if (!WRo.lY(connection.Mu("Password")))
			{
				item.DK("password", connection.Mu("Password"));
			}
			if (!WRo.lY(connection.Mu("Protocol")))
			{
				item.DK("protocol", connection.Mu("Protocol"));
			}
			if (!WRo.lY(connection.Mu("Server")))
			{
				item.DK("server", connection.Mu("Server"));
			}
			if (!WRo.lY(connection.Mu("Port")))
			{
				item.DK("port", connection.Mu("Port"));
			}
			if (!WRo.lY(connection.Mu("SMTPServer")))
			{
				item.DK("smtpserver", connection.Mu("SMTPServer"));
			}
			if (!WRo.lY(connection.Mu("SMTPPort")))
			{
				item.DK("smtpport", connection.Mu("SMTPPort"));
			}
			if (!WRo.lY(connection.Mu("EmailService")))
			{
				item.DK("emailservice", connection.Mu("EmailService"));
			}
			// The WRo.e result, called with "All" as its second argument, is compared against
			// "All" with Wcz.q. A match writes subscribedonly "false", and any other value, such
			// as "Subscribed", writes "true".
			string text = WRo.e(connection.Mu("ListMailboxes"), "All");
			if (Wcz.q(text, "All"))
			{
				item.DK("subscribedonly", "false");
			}
			else
			{
				item.DK("subscribedonly", "true");
			}
			if (!WRo.lY(connection.Mu("IncludeMessage")))
			{
				// ToUpper turns a value such as "true" into "TRUE" before it is stored.
				item.DK("IncludeMessage", connection.Mu("IncludeMessage").ToUpper());
			}
			if (!WRo.lY(connection.Mu("KeepAlive")))
			{
				item.DK("keepalive", connection.Mu("KeepAlive").ToUpper());
			}
			if (!WRo.lY(connection.Mu("RecordToFile")))
			{
				item.DK("recordtofile", connection.Mu("RecordToFile"));
			}
			if (!WRo.lY(connection.Mu("uidmode")))
			{
				item.DK("uidmode", connection.Mu("uidmode"));
			}
			if (!WRo.lY(connection.Mu("UseManagedSecurityAPI")))
			{
				item.DK("usemanagedsecurityapi", connection.Mu("UseManagedSecurityAPI"));
			}
			if (!WRo.lY(connection.Mu("InternalConfig")))
			{
				item.DK("internalconfig", connection.Mu("InternalConfig"));
			}
			if (!WRo.lY(connection.Mu("connectionobject")))
			{
				item.DK("connectionobject", connection.Mu("connectionobject"));
			}
			WRo.Lb(item, connection);
			// The Logfile value itself is not passed on here; its presence only sets showlog to
			// "TRUE".
			if (!WRo.lY(connection.Mu("Logfile")))
			{
				item.DK("showlog", "TRUE");
			}
		}
	}
}
