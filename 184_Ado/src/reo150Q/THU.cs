/*
 * Copies connection settings from the "_connection" element of the language service onto the
 * operation's attribute element connProps, renaming each to the key the operation expects (for
 * example "Server" to "server", "SMTPPort" to "smtpport"). Each copy is guarded by a Tqg.Tb check
 * on the source value, so a setting that fails the check leaves whatever connProps already holds.
 * THw.eV calls this after Tqg.Sg has copied the command's own attributes, so a connection value
 * overwrites a command attribute of the same key.
 */
using System;
using EvdeFen.ODBCm;

namespace reo150Q {
	class THU {
		/// <summary>
		/// sets the email connection properties from the connection settings
		/// </summary>
		/// <param name="rsCtx">an object with all MelmeTro context.</param>
		/// <param name="connProps">the XML element that describes the connection properties</param>
		public static void m(TgS rsCtx, Twg connProps) {
			Tjb langSvc = (Tjb)rsCtx.SO("language.service");
			Twg origConnProps = langSvc.dj("_connection");

			// User is copied twice, once as "email" and once as "user", so both keys carry the
			// same value.
			if (!Tqg.Tb(origConnProps.GetAttr("User"))) {
				connProps.SetAttr("email", origConnProps.GetAttr("User"));
			}
			if (!Tqg.Tb(origConnProps.GetAttr("User"))) {
				connProps.SetAttr("user", origConnProps.GetAttr("User"));
			}

			if (!Tqg.Tb(origConnProps.GetAttr("Password"))) {
				connProps.SetAttr("password", origConnProps.GetAttr("Password"));
			}

			if (!Tqg.Tb(origConnProps.GetAttr("Protocol"))) {
				connProps.SetAttr("protocol", origConnProps.GetAttr("Protocol"));
			}

			if (!Tqg.Tb(origConnProps.GetAttr("Server"))) {
				connProps.SetAttr("server", origConnProps.GetAttr("Server"));
			}

			if (!Tqg.Tb(origConnProps.GetAttr("Port"))) {
				connProps.SetAttr("port", origConnProps.GetAttr("Port"));
			}

			if (!Tqg.Tb(origConnProps.GetAttr("SMTPServer"))) {
				connProps.SetAttr("smtpserver", origConnProps.GetAttr("SMTPServer"));
			}

			if (!Tqg.Tb(origConnProps.GetAttr("SMTPPort"))) {
				connProps.SetAttr("smtpport", origConnProps.GetAttr("SMTPPort"));
			}

			if (!Tqg.Tb(origConnProps.GetAttr("EmailService"))) {
				connProps.SetAttr("emailservice", origConnProps.GetAttr("EmailService"));
			}

			// ListMailboxes defaults to "All" through Tqg.Qw; a value matching "All" gives
			// subscribedonly "false", any other value, such as "Subscribed", gives "true".
			string listMails = Tqg.Qw(origConnProps.GetAttr("ListMailboxes"), "All");
			if (TRn.m(listMails, "All")) {
				connProps.SetAttr("subscribedonly", "false");
			} else {
				connProps.SetAttr("subscribedonly", "true");
			}

			if (!Tqg.Tb(origConnProps.GetAttr("IncludeMessage"))) {
				// IncludeMessage keeps its mixed-case key but its value is upper-cased, so "true"
				// becomes "TRUE"; KeepAlive below is treated the same way.
				connProps.SetAttr("IncludeMessage", origConnProps.GetAttr("IncludeMessage").ToUpper());
			}

			if (!Tqg.Tb(origConnProps.GetAttr("KeepAlive"))) {
				connProps.SetAttr("keepalive", origConnProps.GetAttr("KeepAlive").ToUpper());
			}

			if (!Tqg.Tb(origConnProps.GetAttr("RecordToFile"))) {
				connProps.SetAttr("recordtofile", origConnProps.GetAttr("RecordToFile"));
			}

			if (!Tqg.Tb(origConnProps.GetAttr("uidmode"))) {
				connProps.SetAttr("uidmode", origConnProps.GetAttr("uidmode"));
			}

			if (!Tqg.Tb(origConnProps.GetAttr("UseManagedSecurityAPI"))) {
				connProps.SetAttr("usemanagedsecurityapi", origConnProps.GetAttr("UseManagedSecurityAPI"));
			}

			if (!Tqg.Tb(origConnProps.GetAttr("InternalConfig"))) {
				connProps.SetAttr("internalconfig", origConnProps.GetAttr("InternalConfig"));
			}
			
			if (!Tqg.Tb(origConnProps.GetAttr("connectionobject"))) {
				connProps.SetAttr("connectionobject", origConnProps.GetAttr("connectionobject"));
			}
			
			//additional properties
			Tqg.QH(connProps, origConnProps);

			// Only the presence of Logfile is used here: it sets showlog to "TRUE" after Tqg.QH
			// has run, and the Logfile value itself is not copied.
			if (!Tqg.Tb(origConnProps.GetAttr("Logfile"))) {
				connProps.SetAttr("showlog", "TRUE");
			}
		}
	}
}
