/*
 * Inserts a record by building an XML payload and passing it to MDD, or, for a line table, by
 * adding one line to an existing document and passing that to MAE. For a line table, the current
 * document is fetched by key through MDk, with FA collecting the responses, and the new line is
 * spliced into its Lines element. Otherwise an optional <LinesRecord/> placeholder is filled by
 * parsing lines_inputxml. During that parse, B, FE and U gather each Row element's child texts,
 * convert the row and append the result to linesXml. Parse errors pile up in errors and are thrown
 * once parsing ends.
 */
using System;
using System.Data.Odbc;
using System.Security.Cryptography.X509Certificates;

namespace dpp150u {
	internal class MAG : MAr, hT, DP, hP
	{
		const string RecordFormat = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";
		const string ElementFormat = "<a:{0}>{1}</a:{0}>";

		MPr responses = new MPr();

		private hw linesReader;

		private Mwv linesXml = new Mwv();

		private Mii currentRow;

		private bool inRow = false;

		private string currentElement = "";

		private string errors = "";

		public void FM(MvS command) {
			P(command);
			bool isSalesLines = Mbi.Q(cbv.GetAttr("issaleslines"), false);

			string createObject = command.EF("createobject");
			string gpObject = command.EF("gpobject");

			if (isSalesLines) {
				string lineElement = Mwn.t(I, 0, I.Length - 1);
				string linesKey = cbw.GetAttr("insert_lineskey");
				string lineRecord = cbw.GetAttr("insert_linerecord");
				cbv.SetAttr("id", linesKey);

				((MvE)command).TD(new MDk(), cbv, this);
				Mvf response = (Mvf)responses.f(0);
				string document = response.N("gp:response");

				int resultStart = document.IndexOf("Get" + gpObject + "ByKeyResult");
				// contentStart is one past the '>' that ends the opening result tag, and
				// contentEnd is where the closing result tag begins. The range between them holds
				// only the record's inner XML.
				int contentStart = document.IndexOf(">", resultStart) + 1;
				int contentEnd = document.IndexOf("</Get" + gpObject + "ByKeyResult>");

				document = Mwn.t(document, contentStart, contentEnd);
				lineRecord = string.Format(ElementFormat, lineElement, lineRecord);

				// String.Replace changes every match. An empty <a:Lines/> is expanded instead,
				// e.g. into <a:Lines><a:X>…</a:X></a:Lines>.
				if (document.IndexOf("</a:Lines>") != -1) {
					document = document.Replace("</a:Lines>", lineRecord + "</a:Lines>");
				} else {
					document = document.Replace("<a:Lines/>", "<a:Lines>" + lineRecord + "</a:Lines>");
				}

				if (Mbi.IR(createObject))
					createObject = gpObject;
				cbv.SetAttr("record", string.Format(RecordFormat, createObject, document));

				((MvE)command).TD(new MAE(), cbv, this);
				return;
			}

			if (Mbi.IR(createObject))
				createObject = gpObject;

			string record = cbw.GetAttr("insert_record");
			if (record.IndexOf("<LinesRecord/>") != -1) {
				string linesInput = cbw.GetAttr("lines_inputxml");

				linesReader = new hw(this);
				linesReader.c(false);
				linesReader.oW(linesInput);

				// Errors from any row are thrown only after the whole input has been parsed, and
				// before the record is sent.
				if (!Mbi.IR(errors))
					throw new MbS(errors);

				record = record.Replace("<LinesRecord/>", linesXml.ToString());
			}

			responses.Clear();
			cbv.SetAttr("record", string.Format(RecordFormat, createObject, record));
			((MvE)command).TD(new MDD(), cbv, this);
		}

		public string Wi() {
			string result = "";
			return result;
		}

		public void FA(Mii item) {
			Mvf row = ((Mij)item).m();
			responses.Add(row);
		}

		public void FE(byte[] data) {
			if (inRow) {
				try {
					string text = Mbi.IL(Mbi.Pe(data, "utf-8"));
					currentRow.SetAttr(currentElement, text);
				} catch (Exception exception) {
					errors += Mbi.sR(exception);
				}
			}
		}

		public void B(string uri, string name, string qualifiedName, bool flag) {
			// Only text inside a Row is recorded. Each other element inside a row becomes the
			// attribute name for the text that follows it.
			if (name.Equals("Row")) {
				inRow = true;
				currentRow = base.n.ry();
			} else if (inRow) {
				currentElement = name;
			}
		}

		public void U(string uri, string name, string qualifiedName, bool flag) {
			if (name.Equals("Row")) {
				inRow = false;

				try {
					// The row is converted through MAi against table I + "Lines", and only the
					// first result's line attribute is appended.
					currentRow.SetAttr("table", I + "Lines");
					Mii[] lines = ((MvE)base.n).ly(new MAi(), currentRow);
					linesXml.Dn(lines[0].GetAttr("line").ToString());
				} catch (Exception exception) {
					errors += Mbi.sR(exception);
				}
			}
		}

		public void FD(string value) {
		}

		public void Tz(string name, string value) {
		}

		public void Fi(string value) {
		}

		public void Tp(int index, string value) {
		}

		public void Tq(string name, string[] values) {
		}

		public void Fv(string value) {
		}

		public void FC(string value) {
		}

		public void Fs(string value) {
		}

		public void To(string name, string value) {
		}
	}
}
