/*
 * Writes metadata rows for nine fixed tables, recording for each whether it supports insert,
 * update and delete, but only when dl.Qt allows it. IyI and IyN read other:supportsInsert and
 * other:supportsDelete back and refuse the statement when the value is false.
 */
namespace fn220P
{
	internal class Iyh : Iyx, Mj
	{
		public sealed class Ku
		{
			public string l;

			public string N;

			public bool D;

			public bool X;

			public bool P;

			public string E;

			/// <summary>
			/// Parameters are stored in differently named fields: D holds insert, X update, P
			/// delete, E the XPath and N the description.
			/// </summary>
			public Ku(string tableName, bool supportsInsert, bool supportsUpdate, bool supportsDelete, string xPath, string description)
			{
				l = tableName;
				N = description;
				D = supportsInsert;
				X = supportsUpdate;
				P = supportsDelete;
				E = xPath;
			}
		}

		private static string itemsXPath = "/json/Items/";

		/// <summary>
		/// Filled by Ao in the order the rows are emitted, and read by WriteTables.
		/// </summary>
		internal Nou<Ku> r = new Nou<Ku>();

		public string yS()
		{
			string result = null;
			return result;
		}

		public void Ao(kwM context)
		{
			bool flag = dl.Qt(context);
			// When dl.Qt is false, nothing is written and t(context) is not called.
			if (!flag)
			{
				return;
			}
			t(context);
			string tableName = "Entries";
			string description = "Lists all expense entries owned by the user";
			// Entries, EntryAttendeeAssociations and Itemizations allow all three writes; Lists
			// and AttendeeTypes allow only insert.
			r.Add(new Ku(tableName, supportsInsert: true, supportsUpdate: true, supportsDelete: true, xPath: itemsXPath, description: description));
			tableName = "ListItems";
			description = "Lists all list items based on the search criteria";
			r.Add(new Ku(tableName, supportsInsert: true, supportsUpdate: false, supportsDelete: true, xPath: itemsXPath, description: description));
			tableName = "Lists";
			description = "Lists all lists based on the search criteria";
			r.Add(new Ku(tableName, supportsInsert: true, supportsUpdate: false, supportsDelete: false, xPath: itemsXPath, description: description));
			tableName = "AttendeeTypes";
			description = "Lists all active attendee types for the company";
			r.Add(new Ku(tableName, supportsInsert: true, supportsUpdate: false, supportsDelete: false, xPath: itemsXPath, description: description));
			tableName = "Attendees";
			description = "Lists all attendees owned by the specified user";
			r.Add(new Ku(tableName, supportsInsert: true, supportsUpdate: true, supportsDelete: false, xPath: itemsXPath, description: description));
			tableName = "EntryAttendeeAssociations";
			description = "Lists all entry-attendee associations owned by the user. These are the associations between an expense entry and an attendee";
			r.Add(new Ku(tableName, supportsInsert: true, supportsUpdate: true, supportsDelete: true, xPath: itemsXPath, description: description));
			tableName = "Itemizations";
			description = "Lists all expense itemizations owned by the user";
			r.Add(new Ku(tableName, supportsInsert: true, supportsUpdate: true, supportsDelete: true, xPath: itemsXPath, description: description));
			tableName = "ReceiptImages";
			description = "Lists of all receipt IDs owned by the user";
			// ReceiptImages is the only table that allows delete without insert.
			r.Add(new Ku(tableName, supportsInsert: false, supportsUpdate: false, supportsDelete: true, xPath: itemsXPath, description: description));
			tableName = "Reports";
			description = "Lists all reports owned by the user based on the search criteria";
			r.Add(new Ku(tableName, supportsInsert: true, supportsUpdate: true, supportsDelete: false, xPath: itemsXPath, description: description));
			WriteTables();
		}

		private void WriteTables()
		{
			string catalog = css.hB();
			string schema = css.hj();
			foreach (Ku item in r)
			{
				T.Du("TableName", item.l);
				T.Du("Description", item.N);
				T.Du("BaseCatalogName", catalog);
				T.Du("BaseSchemaName", schema);
				// string.Concat of a bool gives "True" or "False"; IyI and IyN pass these values
				// to fc.wI.
				T.Du("other:supportsInsert", string.Concat(item.D));
				T.Du("other:supportsUpdate", string.Concat(item.X));
				T.Du("other:supportsDelete", string.Concat(item.P));
				T.Du("other:repeatElementXPath", item.E);
				// Every row is typed TABLE and uses "/json/Items/" as its repeat element XPath.
				T.Du("TableType", "TABLE");
				// T.Nc() closes the row before the next table is written.
				T.Nc();
			}
		}
	}
}
