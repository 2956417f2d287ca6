/*
 * Holds the state shared by an email command. Initialize fills it in a fixed order: the request's
 * properties, the "connection" and "query" items, then ApplyDefaults, and only afterwards the
 * protocol check. Because of that order, protocol may come from what ApplyDefaults writes.
 */
using System;

namespace Ado.Email {

	/// <summary>
	/// A base command class that every provider command instance should extend.
	/// </summary>
	internal class EmailQueryBase {

		protected internal ScriptRunner dbCommand;

		protected internal RowItem properties;

		protected internal ConnectionInfo connection;

		protected internal SqlParser query;

		protected internal string queryText;

		protected internal IMailCommand commandResult;

		public static string FilterTypeKey = "other:filtertype";

		protected internal string action;

		protected internal string protocol;

		protected internal ColumnListBuilder pendingItems = new ColumnListBuilder();

		protected internal bool isImap = false;

		protected internal bool isSearching = false;

		public static string SplitFilterKey = "other:splitfilter";

		public static string PseudoColumnKey = "isPseudoColumn";

		protected internal virtual void Initialize(ScriptRunner request) {
			dbCommand = request;
			commandResult = new PopExecuteOperation();
			properties = dbCommand.Qc();
			StringUtil2.tl(request.Ql(), properties, false);
			connection = (ConnectionInfo)dbCommand.aR("connection");
			query = (SqlParser)dbCommand.aR("query");
			action = StringUtil2.Dn(properties.aZ("Action"), "");
			ApplyDefaults();
			protocol = properties.aZ("protocol");
			if (StringUtil2.DZ(protocol)) {
				throw MailExceptionBuilder.P("AdoCore", "You must specify the protocol to be used, either IMAP or POP.", new object[0]);
			}
			isImap = StringUtil2.Dy(protocol, "IMAP");
			if (StringUtil2.DZ(properties.aZ("user")) == false) {
				// A user name containing "gmail.com" or "google.com", in any letter case, sets
				// isgmailspecial to "true"; otherwise the key is left as it was.
				if (properties.aZ("user").ToLower().Contains("gmail.com") || properties.aZ("user").ToLower().Contains("google.com")) {
					properties.VZ("isgmailspecial", "true");
				}
			}
		}

		/// <summary>
		/// The part:size and part:filename values are read onto size and filename before Rl is
		/// called on their keys.
		/// </summary>
		protected internal void RemovePartColumns(RowItem oldRow) {
			oldRow.Rl("part:id");
			oldRow.Rl("pop:body");
			oldRow.Rl("part:contenttype");
			oldRow.VZ("size", oldRow.aZ("part:size"));
			oldRow.Rl("part:size");
			oldRow.VZ("filename", oldRow.aZ("part:filename"));
			oldRow.Rl("part:filename");
		}

		protected internal virtual void ApplyDefaults() {
			ProviderSetup.CreateContext().BuildConnectionProperties(dbCommand, properties);
		}

		protected internal virtual void OnBeforeExecute() {
		}

		/// <summary>
		/// Returns an instance of the Type stored under the command's runtime type in the
		/// connection's MockedClasses store, built by StringUtil2.gn. With no store, no entry, or
		/// any exception while building, the given command is returned.
		/// </summary>
		public IMailCommand ResolveMockedCommand(IMailCommand command) {
			Type T = command.GetType();
			UserInputStore mockClasses = (UserInputStore)((CommandHost)(object)connection).L("MockedClasses");
			IMailCommand b;
			if (mockClasses != null && mockClasses.ContainsKey(T)) {
				try {
					IMailCommand value = (IMailCommand)StringUtil2.gn((Type)mockClasses.y(T));
					b = value;
				} catch (Exception) {
					b = command;
				}
			} else b = command;
			return b;
		}

	}

}
