/*
 * Deletes a record, or marks one line of a document for deletion. For a line table, the document
 * from a(linesKey, gpObject) is scanned for the line whose LineSequenceNumber equals
 * delete_lineid. That line's DeleteOnUpdate is set to true, and the rebuilt document is sent
 * through MAE. Otherwise the table's columns are fetched through hh, with FA collecting them into
 * columns. The key value and optional sub id are then checked and copied, and MDA carries out the
 * delete.
 */
using System;
using System.Data.Odbc;
using System.Security.Cryptography.X509Certificates;

namespace dpp150u {
	internal class MAY : MAr, hT, DP
	{
		private MPr columns = new MPr();

		public void FM(MvS command) {
			P(command);
			string createObject = command.EF("createobject");
			string gpObject = command.EF("gpobject");

			bool isSalesLines = Mbi.Q(cbv.GetAttr("issaleslines"), false);

			if (isSalesLines) {
				string lineElement = Mwn.t(I, 0, I.Length - 1);
				string linesKey = cbw.GetAttr("delete_lineskey");
				string lineId = cbw.GetAttr("delete_lineid");

				string document = a(linesKey, gpObject);
				Mwv builder = new Mwv();
				bool searching = true;
				bool found = false;
				string lineXml = "";
				int position = 0;

				do {
					int start = document.IndexOf("<a:" + lineElement + ">", position);
					if (start != -1) {
						int end = document.IndexOf("</a:" + lineElement + ">", start);
						// The next search starts at this line's closing tag, so each line block is
						// visited once. The loop ends when no further opening tag is found.
						position = end;
						int contentStart = start + ("<a:" + lineElement + ">").Length;
						lineXml = Mwn.t(document, contentStart, end);

						if (lineXml.IndexOf("<a:LineSequenceNumber>" + lineId + "</a:LineSequenceNumber>") != -1) {
							// The document is rebuilt as the text up to the line content, then the
							// edited content, then everything from its closing tag on.
							builder.Dn(Mwn.t(document, 0, contentStart));
							builder.Dn(lineXml.Replace("<a:DeleteOnUpdate i:nil=\"true\"/>", "<a:DeleteOnUpdate>true</a:DeleteOnUpdate>"));
							builder.Dn(Mwn.H(document, end));
							found = true;
							break;
						}
					} else {
						searching = false;
					}
				} while (searching);

				// Also thrown when lines exist but none has the given sequence number.
				if (Mbi.IR(lineXml) || !found)
					throw new MbS("Id " + lineId + " does not exist for the table " + I + ".");

				if (Mbi.IR(createObject))
					createObject = gpObject;

				columns.Clear();
				cbv.SetAttr("record", string.Format(MAr.b, createObject, builder.ToString()));

				((MvE)command).TD(new MAE(), cbv, this);
				return;
			}

			Mii columnQuery = command.ry();
			columnQuery.SetAttr("connectionobject", MAv.V(command));
			columnQuery.SetAttr("query:table", I);

			((MvE)command).TD(new hh(), columnQuery, this);

			for (int index = 0; index < columns.k(); index++) {
				Mvf column = (Mvf)columns.f(index);

				bool isKey = Mbi.Q(column.N("IsKey"), false);
				bool isSubKey = Mbi.Q(column.N("other:issubkey"), false);

				// With several key columns that are not sub keys, each one must have a value, and
				// the last one checked sets id.
				if (isKey && !isSubKey) {
					if (Mbi.IR(cbv.GetAttr(column.N("columnname"))))
						throw new MbS("The Id must be specified to delete a record in Dynamics GP.");

					cbv.SetAttr("id", cbv.GetAttr(column.N("columnname")));
				}
			}

			if (!Mbi.IR(command.EF("subkey"))) {
				string subId = cbw.GetAttr("delete_subid");

				if (Mbi.IR(subId))
					throw new MbS("The column " + command.EF("subkey") + " must be specified.");

				cbv.SetAttr("subid", subId);
			}

			columns.Clear();

			((MvE)command).TD(new MDA(), cbv, this);
		}

		public void FA(Mii item) {
			Mvf row = ((Mij)item).m();
			columns.Add(row);
		}

		public string Wi() {
			string result = "";
			return result;
		}
	}
}
