/*
 * Copies the settings of the request's "connection" object onto a RowItem of command parameters.
 * ValidateCredentials runs first, so nothing is written unless DZ is false for both User and
 * Password. Most settings are copied under a lowercase key, a few are renamed or derived, and
 * TypeMapper.P receives the parameters just before the Logfile check.
 */
using System;

namespace Ado.Email {

	internal class ConnectionPropertyMapper {

		/// <summary>
		/// Writes into parameters in place. A setting is written only when DZ is false for its
		/// value; otherwise nothing is written for it, so any entry already in parameters stays.
		/// </summary>
		public virtual void BuildConnectionProperties(ScriptRunner request, RowItem parameters) {
			ConnectionInfo connection = (ConnectionInfo)request.aR("connection");
			ValidateCredentials(connection);
			if (!StringUtil2.DZ(connection.cc("User"))) {
				parameters.VZ("email", connection.cc("User"));
				parameters.VZ("user", connection.cc("User"));
			}
			if (!StringUtil2.DZ(connection.cc("Password"))) {
				parameters.VZ("password", connection.cc("Password"));
			}
			if (!StringUtil2.DZ(connection.cc("Protocol"))) {
				parameters.VZ("protocol", connection.cc("Protocol"));
			}
			if (!StringUtil2.DZ(connection.cc("Server"))) {
				parameters.VZ("server", connection.cc("Server"));
			}
			if (!StringUtil2.DZ(connection.cc("Port"))) {
				parameters.VZ("port", connection.cc("Port"));
			}
			if (!StringUtil2.DZ(connection.cc("SMTPServer"))) {
				parameters.VZ("smtpserver", connection.cc("SMTPServer"));
			}
			if (!StringUtil2.DZ(connection.cc("SMTPPort"))) {
				parameters.VZ("smtpport", connection.cc("SMTPPort"));
			}
			if (!StringUtil2.DZ(connection.cc("EmailService"))) {
				parameters.VZ("emailservice", connection.cc("EmailService"));
			}
			// IsHTML is copied only when DZ is also true for the parameters' own "IsHTML" entry.
			if (StringUtil2.DZ(parameters.aZ("IsHTML")) && !StringUtil2.DZ(connection.cc("IsHTML"))) {
				parameters.VZ("ishtml", connection.cc("IsHTML"));
			}
			// subscribedonly is written on every call: "false" when TextUtil.C accepts the Dn
			// result against "All", "true" otherwise. "All" is also Dn's second argument.
			string mbSelect = StringUtil2.Dn(connection.cc("ListMailboxes"), "All");
			if (TextUtil.C(mbSelect, "All")) {
				parameters.VZ("subscribedonly", "false");
			} else {
				parameters.VZ("subscribedonly", "true");
			}
			// MaxItems is written on every call, from DU with 100 as its second argument, turned
			// into a string by the + "".
			parameters.VZ("MaxItems", StringUtil2.DU(connection.cc("MaxItems"), 100) + "");
			// This value and KeepAlive are uppercased, so "true" is stored as "TRUE".
			if (!StringUtil2.DZ(connection.cc("IncludeMessage"))) {
				parameters.VZ("IncludeMessage", connection.cc("IncludeMessage").ToUpper());
			}
			if (!StringUtil2.DZ(connection.cc("KeepAlive"))) {
				parameters.VZ("keepalive", connection.cc("KeepAlive").ToUpper());
			}
			if (!StringUtil2.DZ(connection.cc("RecordToFile"))) {
				parameters.VZ("recordtofile", connection.cc("RecordToFile"));
			}
			if (!StringUtil2.DZ(connection.cc("uidmode"))) {
				parameters.VZ("uidmode", connection.cc("uidmode"));
			}
			if (!StringUtil2.DZ(connection.cc("sslmode"))) {
				parameters.VZ("sslmode", connection.cc("sslmode"));
			}
			if (!StringUtil2.DZ(connection.cc("PseudoColumns"))) {
				parameters.VZ("pseudocolumns", connection.cc("PseudoColumns"));
			}
			if (!StringUtil2.DZ(connection.cc("UseManagedSecurityAPI"))) {
				parameters.VZ("usemanagedsecurityapi", connection.cc("UseManagedSecurityAPI"));
			}
			if (!StringUtil2.DZ(connection.cc("InternalConfig"))) {
				parameters.VZ("internalconfig", connection.cc("InternalConfig"));
			}
			if (!StringUtil2.DZ(connection.cc("connectionobject"))) {
				parameters.VZ("connectionobject", connection.cc("connectionobject"));
			}
			if (!StringUtil2.DZ(connection.cc("_userconnection"))) {
				// Stored under the different key "connectionid".
				parameters.VZ("connectionid", connection.cc("_userconnection"));
			}
			if (!StringUtil2.DZ(connection.cc("DownloadAttachments"))) {
				parameters.VZ("DownloadAttachments", connection.cc("DownloadAttachments"));
			}
			if (!StringUtil2.DZ(connection.cc("MessageCharset"))) {
				parameters.VZ("MessageCharset", connection.cc("MessageCharset"));
			}
			TypeMapper.P(parameters, connection);
			// The Logfile value itself is not copied; it only sets showlog to "TRUE".
			if (!StringUtil2.DZ(connection.cc("Logfile"))) {
				parameters.VZ("showlog", "TRUE");
			}
		}

		/// <summary>
		/// Throws a CompilerException with code "401". The combined check comes first, so when both
		/// fail the message names both instead of only User.
		/// </summary>
		private static void ValidateCredentials(ConnectionInfo connection) {
			string user = connection.cc("User");
			string password = connection.cc("Password");
			if (StringUtil2.DZ(user) && StringUtil2.DZ(password)) {
				throw new CompilerException("401", "User and Password connection properties are required to make a connection to the email Server.");
			}
			if (StringUtil2.DZ(user)) {
				throw new CompilerException("401", StringUtil2.tI("The '{0}' connection property is required to make a connection to the email Server.", new string[] { "User" }));
			}
			if (StringUtil2.DZ(password)) {
				throw new CompilerException("401", StringUtil2.tI("The '{0}' connection property is required to make a connection to the email Server.", new string[] { "Password" }));
			}
		}

	}

}
