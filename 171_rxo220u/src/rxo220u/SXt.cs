/*
 * Holds the message lookups for this module's errors. R builds Af exceptions by passing the shared
 * instance dgd to pJ.f. L swaps a message of category pJ.E for its registered text when pO.YF does
 * not hold for that text. f throws Af with code 400 and the listed hint for any table name in its
 * map.
 */
using System;
using rxo220u;

namespace rxo220u
{
	internal class SXt : Y
	{
		protected internal SXt()
		{
			// Keys are the template texts exactly as written here, so L only matches a message
			// identical to one of them.
			this.messages = new clp<string, string>();
			this.messages.HJ("Column {0} is required", "");
			this.messages.HJ("Operator {0} not supported", "");
			this.messages.HJ("The query field is not specified. When selecting files/folders without an Id, a query or a name to search by is required.", "");
			this.messages.HJ("When specifying the {0} you should also specify a search term.", "");
		}

		public static void f(string tableName)
		{
			clp<string, string> clp = new clp<string, string>();
			clp.HJ("tasks", "To query this table you have to specify a primary key or an itemId.");
			clp.HJ("tasks2", "To update a task you have to provide a message.");
			clp.HJ("comments", "To query this table you have to specify a primary key or a fileId.");
			clp.HJ("files", "To query this table you have to specify a primary key or a folderId.");
			clp.HJ("taskassignments", "To query this table you have to specify a primary key or a taskId.");
			clp.HJ("memberships", "To query this table you have to specify a primary key, userId or groupId.");
			clp.HJ("collaborations", "When querying this table you have to specify an ID, FolderId or a GroupId.");
			clp.HJ("shareditems", "When querying this table you have to specify a sharedlink.");
			clp.HJ("trasheditems", "When querying this table with an ID you also have to specify the item type.");
			clp.HJ("fileversions", "To query this table you have to specify a file Id.");
			// The name is lowered before lookup, so Tasks and TASKS both throw. A null name throws
			// NullReferenceException from ToLower, and names not in the map return normally.
			bool flag = clp.m(tableName.ToLower()) != null;
			if (flag)
			{
				throw new Af("400", clp.m(tableName.ToLower()));
			}
		}

		public string L(string category, string message)
		{
			string text = message;
			bool flag = category.Equals(pJ.E);
			if (flag)
			{
				string text2 = this.messages.m(message);
				bool flag2 = !pO.YF(text2);
				if (flag2)
				{
					text = text2;
				}
			}
			return text;
		}

		public static Af R(string code, string message, params object[] args)
		{
			Af result = pJ.f(SXt.dgd, code, message, args);
			return result;
		}

		private clp<string, string> messages = null;

		public static SXt dgd = new SXt();
	}
}
