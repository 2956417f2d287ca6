/*
 * Lists tables by fetching users/me/labels. Each label row passes through wT, which renames it and
 * describes it with AddTable. After the labels, a fixed "Messages" row with no labelId is added.
 * nextPageToken is mapped to rows@next for paging. AddTable stores the label id in other:labelId,
 * the key fNz.Zw reads to add a labelIds filter.
 */
using System;
using dlo220N;

namespace dlo220N
{
	internal class fYU : fMh, oTk
	{
		static string[] reservedNames = new string[] { "Attachments", "Filters", "History", "Labels", "Messages", "Threads", "Users" };
		private oYh connection;

		public void Bi(oYh conn, xNc statement, fMY context)
		{
			connection = conn;
			oTp request = oRR.Gh(conn);
			fYx.c(conn, request);
			request.st(fYx.y());

			opp msg = new opp(context.G());
			msg.D(opf.N);
			msg.O(this);

			fxo hashtable = new fxo();
			hashtable.c("/json/nextPageToken", "rows@next");
			msg.wY(hashtable);
			msg.L("/json/labels");

			string query = "https://www.googleapis.com/gmail/v1/users/me/labels" ;
			request.lI(query);
			fMM interpreter = new fMM(request, msg);
			interpreter.x(new fNY());
			interpreter.r();

			AddTable(context.G().Ml(), "Messages", null);
			context.G().MC();
		}

		public void Yi(QzN row, fMY context)
		{}

		public bool Aj(fMY context)
		{
			bool processed = false;
			return processed;
		}

		public void wT(Qjg output)
		{
			Qzk row = output.Ml();
			string current = row.gn("name");
			// A label named like a built-in table, such as "Threads", becomes "Threads_Label";
			// later iterations compare the renamed value, which no longer matches.
			for(int i = 0; i < reservedNames.Length; i++) {
				String s = reservedNames[i];
				if(oLz.Tv(current, s)) {
					current = current + "_Label";
				}
			}
			// begin label processing
			AddTable(row, current, row.gn("id"));
			output.MC();
		}

		private void AddTable(Qzk row, string tableName, string labelId)
		{
			string tableType = "VIEW";
			// Only Messages and SENT are reported as TABLE; every other label is a VIEW.
			if (oLz.Tv(tableName, "Messages") || oLz.Tv(tableName, "SENT")) {
				tableType = "TABLE";
			}

			row.iA("TableType", tableType);
			row.iA("BaseSchemaName", connection.iE());
			row.iA("BaseCatalogName", connection.iC());
			row.iA("TableName", tableName);
			row.iA("other:hasEmails", "true");
			row.iA("other:labelId", labelId);
		}
	}
}
