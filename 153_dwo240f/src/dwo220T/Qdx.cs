/*
 * Supplies error text for this namespace. The shared instance j holds a message table that u
 * consults, and F turns a code, message and arguments into an RSBException through Sz.C with j.
 * The static s rejects queries on tables that need an extra key, throwing a 400 with that table's
 * requirement text.
 */
using System;

namespace dwo220T
{
	internal class Qdx : j
	{
		/// <summary>
		/// F passes this instance to Sz.C, so every exception built by F goes through its message
		/// table.
		/// </summary>
		public static Qdx j = new Qdx();

		private PoP<string, string> messages = null;

		protected internal Qdx()
		{
			messages = new PoP<string, string>();
			messages.Rf("Column {0} is required", "");
			messages.Rf("Operator {0} not supported", "");
			messages.Rf("The query field is not specified. When selecting files/folders without an Id, a query or a name to search by is required.", "");
			messages.Rf("When specifying the {0} you should also specify a search term.", "");
		}

		/// <summary>
		/// Table names are lowercased first, so "Tasks" matches; an unlisted table returns without
		/// error. QdC calls this for shareditems when no shared link is given.
		/// </summary>
		public static void s(string table)
		{
			PoP<string, string> requirements = new PoP<string, string>();
			requirements.Rf("tasks", "To query this table you have to specify a primary key or an itemId.");
			requirements.Rf("tasks2", "To update a task you have to provide a message.");
			requirements.Rf("comments", "To query this table you have to specify a primary key or a fileId.");
			requirements.Rf("files", "To query this table you have to specify a primary key or a folderId.");
			requirements.Rf("taskassignments", "To query this table you have to specify a primary key or a taskId.");
			requirements.Rf("memberships", "To query this table you have to specify a primary key, userId or groupId.");
			requirements.Rf("collaborations", "When querying this table you have to specify an ID, FolderId or a GroupId.");
			requirements.Rf("shareditems", "When querying this table you have to specify a sharedlink.");
			requirements.Rf("trasheditems", "When querying this table with an ID you also have to specify the item type.");
			requirements.Rf("fileversions", "To query this table you have to specify a file Id.");
			bool missing = requirements.H(table.ToLower()) == null;
			if (!missing)
			{
				throw new MelmeTro.RSBException("400", requirements.H(table.ToLower()));
			}
		}

		/// <summary>
		/// The replacement text is used only when kind equals Sz.F and the lookup returns non-empty
		/// text; otherwise message is returned as given.
		/// </summary>
		public string u(string kind, string message)
		{
			string result = message;
			bool other = !kind.Equals(Sz.F);
			if (!other)
			{
				string text = messages.H(message);
				other = Wv.gm(text);
				if (!other)
				{
					result = text;
				}
			}
			return result;
		}

		public static MelmeTro.RSBException F(string code, string message, params object[] args)
		{
			MelmeTro.RSBException result = Sz.C(j, code, message, args);
			return result;
		}
	}
}
