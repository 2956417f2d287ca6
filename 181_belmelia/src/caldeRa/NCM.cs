/*
 * Inserts rows, either as one call through W with an NGE operation or as an OData multipart batch
 * POST. The batch is built from the rows of a source query. at runs J, loads the query and calls
 * l. l looks at the loaded query pair (cow, cov) to choose the path. SendBatchInsert reads the
 * source rows and writes one POST part per row into a ROM body. It puts the body and its settings
 * into v, sends it through NGI, and hands the results to W.
 */
using System;

using System.Text;

namespace caldeRa
{
	internal class NCM : NCR, dE
	{
        /// <summary>
        /// Passed to W only on the non-batch insert path.
        /// </summary>
        internal RGT<string, kUY> P = new RGT<string, kUY>();

		protected internal string F;

		protected internal string cou = "";

		protected internal string c = "";

		/// <summary>
		/// When true, each POST URL in the batch gets a trailing "/".
		/// </summary>
		protected internal bool m = true;

		protected internal kEL cov;

		protected internal kaE cow;

		public string nB()
		{
			string name = "";
			return name;
		}

		public void at(RjO w)
		{
			this.J(w);
			this.LoadQuery(w);
			this.l(w);
		}

		public void l(RjO w)
		{
			// If neither query field is loaded yet, LoadQuery fills them first. The batch path is
			// taken unless cov exists and its S() is null.
			v.Pn("useidurl", "" + U);
			if (cow == null && cov == null)
			{
				this.LoadQuery(w);
			}
			if (cov != null && cov.S() == null)
			{
				W(w, P, new NGE(), c, cou, "", "insert");
			}
			else
			{
				this.SendBatchInsert(w);
			}
		}

		private void SendBatchInsert(RjO w)
		{
			// A non-empty HTTPTestFile option puts the method in test mode, which uses fixed
			// "guid" ids so the body comes out the same on every run.
			bool testMode = !MF.OO(cof.OC("HTTPTestFile"));
			string batchId = (testMode ? "guid" : MF.S());
			ROM body = new ROM();
			// When coo is true, one batch part and one changeset hold every row. When it is false,
			// each row opens its own part and changeset, named guid_1, guid_2 and so on in test
			// mode.
			if (coo)
			{
				body.En("--batch_").En(batchId).En("\r\n");
			}
			string changesetId = (testMode ? "guid" : MF.S());
			if (coo)
			{
				body.En("Content-Type: multipart/mixed; boundary=changeset_").En(changesetId).En("\r\n\r\n");
			}
			khj table = NCR.e(cof, w, v, cow.u().xD().T(), cow.u().Uh(), true);
			string sourceQuery = cov.S().xD().q();
			string entityName = table.b();
			string tableHref = MF.Oi(v.Cw("batch_tablehref"), table.QD("other:TableHref"));
			string host = ROR.X(tableHref, tableHref.IndexOf("://") + 3);
			if (host.Contains("/"))
			{
				host = ROR.K(host, 0, host.IndexOf("/"));
			}
			double version = X();
			string contentType = A(table);
			RGT<string, NTO> columnsByName = new RGT<string, NTO>();
			RGT<string, string> keyColumns = new RGT<string, string>();
			NGM writer = new NGM();
			H(entityName, w, columnsByName, keyColumns, writer);
			jW connection = cof.gi();
			jR reader = null;
			jk mapping = null;
			// True when either test-file option is set; passed to n for every row.
			bool flag = !MF.OO(cof.OC("GenerateHTTPTestFile")) || !MF.OO(cof.OC("HTTPTestFile"));
			try
			{
				reader = connection.Y(new kbk(sourceQuery));
				mapping = new jk(reader, cov.S().xB(), cov.xB(), cov.xD(), cof);
			}
			catch (System.Exception exception)
			{
				throw new MW(RZR.G(exception));
			}
			// With no rows, the body holds only the opening and closing boundaries.
			if (reader.nh() > 0)
			{
				int index = 0;
				while (reader.na())
				{
					string text = V(reader);
					if (!coo)
					{
						changesetId = (testMode ? "guid_" + (index + 1) : MF.S());
						body.En("--batch_").En(batchId).En("\r\n");
						body.En("Content-Type: multipart/mixed; boundary=changeset_").En(changesetId).En("\r\n\r\n");
					}
					body.En("--changeset_").En(changesetId).En("\r\n");
					body.En("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
					// F, when set, replaces the table href as the base URL. The per-row segment
					// from V follows the base.
					string text2 = (F != null ? F : tableHref) + text + (m ? "/" : "");
					// Content-ID counts rows from 1.
					body.En("POST ").En(text2).En(" HTTP/1.1\r\nHost: ")
						.En(host)
						.En(text)
						.En("\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: ")
						.En(contentType)
						.En("\r\nContent-ID: ")
						.En(index + 1)
						.En("\r\n");
					if (j)
					{
						body.En("Cookie: ").En(cof.OC("_sapcookie")).En("\r\n");
						body.En("X-CSRF-Token: ").En(cof.OC("")).En("\r\n");
					}
					if (contentType.Equals("application/atom+xml"))
					{
						body.En("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
					}
					else
					{
						body.En("accept: application/json\r\n");
					}
					string text3 = n(reader, contentType, version, writer, columnsByName, keyColumns, mapping, "", "", "insert", flag);
					// The XML declaration is added only to non-empty XML payloads.
					if (!MF.OO(text3) && contentType.Contains("xml"))
					{
						text3 = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + text3;
					}
					// The length is taken from MF.xF(text3), not from the string itself.
					body.En("Content-Length: ").En(MF.xF(text3).Length).En("\r\n");
					body.En("\r\n").En(text3).En("\r\n\r\n");
					if (!coo)
					{
						body.En("--changeset_").En(changesetId).En("--\r\n\r\n");
					}
					index++;
				}
                // Any mapped column value holding "#temp" after its first character is passed to
                // kNk.e on a new connection. A failure there is wrapped in MW.
                for (int i = 0; i < mapping.o.Length; i++)
				{
					string text4 = reader.ax(mapping.B[i]);
					if (text4 != null && text4.ToLower().IndexOf("#temp") > 0)
					{
						try
						{
							kNk.e(cof.gi(), text4);
						}
						catch (System.Exception exception2)
						{
							throw new MW(exception2);
						}
					}
				}
			}
			if (coo)
			{
				body.En("--changeset_").En(changesetId).En("--\r\n\r\n");
			}
			body.En("--batch_").En(batchId).En("--\r\n");
			v.Pn("batchid", batchId);
			v.Pn("postdata", body.ToString());
			// Without a shared changeset, continueonerror is always "true".
			v.Pn("continueonerror", (coo ? cof.OC("ContinueOnError") : "true"));
			N(v);
			v.Pn("parentType", "Singleton");
			if (contentType.Contains("xml"))
			{
				v.Pn("RepeatPath", "/entry/content/properties");
			}
			RUG[] result = w.hs(new NGI(), v);
			W(w, connection, keyColumns, result, U);
		}

		private void LoadQuery(RjO w)
		{
			cow = (kaE)w.Ch("query");
			cov = cow.CC();
		}
	}
}
