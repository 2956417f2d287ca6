/*
 * Deletes rows, either with one NGb call for a single id or with an OData multipart batch of
 * DELETE requests. G picks the path from the query's Cd() parts. The single path builds the id and
 * treats a set of known not-found messages as a kRG error. SendBatchDelete maps the table columns
 * and writes one DELETE part per source row. It also gathers the key values of each deleted row
 * and passes them to W along with the send results.
 */
using System;

using System.Text;

namespace caldeRa
{
	internal class NCq : NCR, dE
	{
		public string nB()
		{
			string name = "";
			return name;
		}

		public void at(RjO w)
		{
			this.J(w);
			this.G(w);
		}

		/// <summary>
		/// When non-empty, used as the delete id in place of the computed one.
		/// </summary>
		protected internal string h = "";

		public void G(RjO w)
		{
			v.Pn("useidurl", "" + U);
			kaE query = (kaE)w.Ch("query");
			khj table = NCR.e(cof, w, v, query.u().xD().T(), query.u().Uh(), true);
			// The batch path is taken when Cd() is null or Cd().f() is set.
			if (query.Cd() == null || query.Cd().f() != null)
			{
				SendBatchDelete(w, query, table);
				return;
			}
			query.Cd().xB();
			string id = q(query.Cd().xi(), table, X());
			v.Pn("id", (!MF.OO(h) ? h : id));
			N(v);
			H(v, table);
			// Errors whose message contains one of the four not-found texts are raised again as
			// kRG with that message. All other Wh errors are rethrown unchanged.
			try
			{
				e(new NGb(), null);
			}
			catch (Wh ex)
			{
				if (!MF.xC(ex).Contains("Resource not found for the segment") && !MF.xC(ex).Contains("The specified entity does not exist.") && !MF.xC(ex).Contains("Resource could not be discovered.") && !MF.xC(ex).Contains("Id is malformed."))
				{
					throw ex;
				}
				throw new kRG(MF.xC(ex));
			}
			// A single delete always reports one affected row.
			w.hQ("@affectedrows", "1");
			w.Ez();
		}

		private void SendBatchDelete(RjO w, kaE query, khj table)
		{
			// Test mode uses fixed "guid" ids; coo decides between one shared changeset and one
			// per row.
			bool testMode = !MF.OO(cof.OC("HTTPTestFile"));
			string batchId = (testMode ? "guid" : MF.S());
			ROM body = new ROM();
			if (coo)
			{
				body.En("--batch_").En(batchId).En("\r\n");
			}
			string changesetId = (testMode ? "guid" : MF.S());
			if (coo)
			{
				body.En("Content-Type: multipart/mixed; boundary=changeset_").En(changesetId).En("\r\n\r\n");
			}
			string entityName = table.b();
			string tableHref = table.QD("other:TableHref");
			string sourceQuery = query.Cd().f().xD().q();
			string host = ROR.X(tableHref, tableHref.IndexOf("://") + 3);
			if (host.Contains("/"))
			{
				host = ROR.K(host, 0, host.IndexOf("/"));
			}
			RGT<string, NTO> columnsByName = new RGT<string, NTO>();
			RGT<string, string> keyColumns = new RGT<string, string>();
			kUY[] columns = VE.p(w, table.H(), table.o(), entityName);
			// Columns whose internal name starts with "EvdeFen." are left out. columnsByName is
			// keyed by lowercased name, and keyColumns maps the internal name of each key column
			// to its name.
			for (int i = 0; i < columns.Length; i++)
			{
				NTO column = new NTO();
				column.l = columns[i].A();
				column.W = columns[i].QD("other:internalcolumnname");
				if (column.W.StartsWith("EvdeFen."))
				{
					continue;
				}
				column.I = columns[i].R();
				column.M = columns[i].QD("other:internaldatatype");
				column.X = columns[i].QD("other:schemanamespace");
				column.crt = columns[i].vR();
				if (column.crt)
				{
					keyColumns.N(column.W, column.l);
				}
				columnsByName.N(column.l.ToLower(), column);
			}
			jW connection = cof.gi();
			jR reader = null;
			jk mapping = null;
			try
			{
				reader = connection.Y(new kbk(sourceQuery));
				mapping = new jk(reader, query.Cd().f().xB(), query.Cd().f().xB(), query.Cd().xD(), cof);
			}
			catch (System.Exception exception)
			{
				throw new MW(RZR.G(exception));
			}
			RFP deletedKeys = new RFP();
			// The etag column is looked up on the first row only and reused after that; -1 means
			// there is no such column.
			int etagIndex = -1;
			if (reader.nh() > 0)
			{
				int index = 0;
				while (reader.na())
				{
					RUG row = NCR.Y(coa, reader, mapping);
					string resourcePath = t(columnsByName, table, X(), false, row, "");
					if (index == 0 && reader.aP("etag") > -1)
					{
						etagIndex = reader.aP("etag");
					}
					string etag = "";
					if (etagIndex > -1)
					{
						etag = reader.ax(etagIndex);
					}
					etag = JJ(etag);
					if (!coo)
					{
						changesetId = (testMode ? "guid_" + (index + 1) : MF.S());
						body.En("--batch_").En(batchId).En("\r\n");
						body.En("Content-Type: multipart/mixed; boundary=changeset_").En(changesetId).En("\r\n\r\n");
					}
					body.En("--changeset_").En(changesetId).En("\r\n");
					body.En("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
					// The DELETE target is the per-row resource path followed by S(). Content-ID
					// counts from 1.
					body.En("DELETE ").En(resourcePath).En(S()).En(" HTTP/1.1\r\nHost: ").En(host).En("\r\nAccept-Encoding: gzip, deflate\r\nContent-ID: ").En(index + 1).En("\r\n");
					if (j)
					{
						body.En("Cookie: ").En(cof.OC("_sapcookie")).En("\r\n");
						body.En("X-CSRF-Token: ").En(cof.OC("")).En("\r\n");
					}
					if (coc)
					{
						// An empty etag falls back to "If-Match: *".
						body.En((!MF.OO(etag) ? "If-Match: " + etag + "\r\n" : "If-Match: *\r\n"));
					}
					// When U is true, the key is recorded as Id holding the resource path.
					// Otherwise each key column found in the reader by lowercased name and holding
					// a non-null value is added. A key record is still added when nothing matched.
					if (U)
					{
						RFI key = new RFI();
						key.e("Id", resourcePath);
						deletedKeys.Add(key);
					}
					else
					{
						RFI key = new RFI();
						RFa keyNames = keyColumns.e();
						while (keyNames.yM())
						{
							string keyName = (string)keyNames.yj();
							string columnName = keyColumns.b(keyName);
							if (reader.aP(columnName.ToLower()) > -1)
							{
								string value = reader.ax(reader.aP(columnName.ToLower()));
								if (value != null)
								{
									key.e(columnName, value);
								}
							}
						}
						deletedKeys.Add(key);
					}
					body.En("\r\n\r\n");
					if (!coo)
					{
						body.En("--changeset_").En(changesetId).En("--\r\n\r\n");
					}
					index++;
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
			RUG[] result = w.hs(new NGI(), v);
			// deletedKeys follows the row order of the batch parts.
			W(w, connection, keyColumns, result, U, deletedKeys);
		}
	}
}
