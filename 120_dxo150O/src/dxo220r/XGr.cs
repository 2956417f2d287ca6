/*
 * Renders query results as Atom XML: either a feed with one entry per row, or, when W is set, one
 * standalone entry that throws if a second row arrives. ml must run first: it reads the request
 * item e into the feed title V, base O, select map S, expanded-column lists cba, column metadata u
 * and key columns. PZ writes the feed header once through WriteFeedHeader and SD, then appends
 * each row built by BuildEntry to cax. mD finishes the output through mG, which may add a
 * next-page link from me. The response status code is set at most once, guarded by cbe, either at
 * the first flush in mS or on error in Su.
 */
using System;

namespace dxo220r
{
	internal class XGr : XGO
	{

		/*
		Format : atom+xml, application/atom+xml
		*/
		public override void mD(XJv context)
		{
			// The header is written on whichever of mD or PZ runs first, because WriteFeedHeader
			// sets base.S; with zero rows mD still yields a header and an empty feed.
			if (!base.S && !W)
			{
				WriteFeedHeader(context, null);
			}

			mG(context);
		}

		public override void ml(XJv context)
		{
			base.ml(context);

			// Once set, W is never cleared in this code, so single-entry mode holds for the rest
			// of the request.
			if (XPz.c("FormatAsEntry", context.cin))
			{
				W = true;
			}
			if (e == null)
			{
				e = context.h();
			}

			httpMethod = e.U("");

			// The operation comes from the first item of context.cin.O when that list is
			// non-empty, otherwise from the "_opname" value looked up in context.cin.cab.
			if (context.cin.O.a() > 0)
			{
				Xqi operation = (Xqi) context.cin.O.p();
				if (operation != null)
				{
					base.e = operation.J();
				}
			}
			else
			{
				string operationName = e.SB("_opname", false);
				if (operationName != null)
				{
					base.e = (XJJ) context.cin.cab.W(operationName);
				}
			}
			// Without odata:title, V and O keep their empty defaults, and every id and href built
			// later starts with empty text.
			if (e != null && e.U("odata:title") != null)
			{
				V = e.U("odata:title");
				O = e.U("odata:link");
				if (O == null)
				{
					O = "";
				}
				// Example: link "base/svc.rsc/Table" has ".rsc" at index 8, so text up to index 12
				// is kept and "/" is added, giving "base/svc.rsc/".
				int extensionIndex = O.IndexOf(".rsc");
				if (extensionIndex > -1)
				{
					O = XvA.U(O, 0, extensionIndex + 4) + "/";
				}
				// A value derived from XqE.F() is appended as "@value/" unless nG.FR rejects it.
				string suffix = Xqn.L(XqE.F());
				if (!nG.FR(suffix))
				{
					O = O + "@" + suffix + "/";
				}
			}

			// A standalone entry has no enclosing feed, so the namespace declarations that SD puts
			// on the feed element are collected here and inserted into the entry tag by
			// BuildEntry.
			if (W && namespaceAttributes != null)
			{
				namespaceAttributes.nZ(" xmlns:d=\"").nZ(this.kY()).nZ("\"");
				namespaceAttributes.nZ(" xmlns=\"").nZ("http://www.w3.org/2005/Atom").nZ("\"");
				namespaceAttributes.nZ(" xmlns:m=\"").nZ(kw()).nZ("\"");
				namespaceAttributes.nZ(" xmlns:info=\"").nZ("http://www.melmetro.com/ns?RsbOps/v2/").nZ("\"");
				namespaceAttributes.nZ(" xml:base=\"").nZ(O).nZ("\"");
			}

			string selectValue = e.SB("odata:select", true);
			if (!XPz.K(selectValue))
			{
				// Each selected column is keyed by its lowercased alias when mm finds one,
				// otherwise by the raw name, so BuildEntry can match lowercased aliases against S.
				string[] columns = nG.Sd(selectValue, true);
				for (int i = 0; i < columns.Length; i++)
				{
					string columnName = mm(columns[i].ToLower());
					if (XPz.K(columnName))
					{
						columnName = columns[i];
					}
					S.F(columnName.ToLower(), columns[i]);
				}
			}

			selectValue = e.SB("odata:expand_select", true);
			if (!XPz.K(selectValue))
			{
				// Entries have the form "Relation:column" and must contain ':', since Substring(0,
				// -1) throws ArgumentOutOfRangeException; "Orders:Total" is filed under key
				// "Orders" with the full text "Orders:Total" kept in the list.
				string[] columns = nG.Sd(selectValue, true);
				for (int i = 0; i < columns.Length; i++)
				{
					string relation = columns[i].Substring(0, columns[i].IndexOf(':'));
					if (!cba.ContainsKey(relation))
					{
						cba.F(relation, new XvB<string>());
					}
					XvB<string> relationColumns = (XvB<string>)cba.W(relation);
					relationColumns.Add(columns[i]);
				}
			}

			// When cbf is true, BuildEntry writes every field present in the row instead of the
			// metadata columns in u, and no metadata or key columns are read here.
			cbf = (S.d() <= 0) && XGO.g(base.e);

			if (base.e != null && !cbf)
			{
				for (int i = 0; i < base.e.chw.d(); i++)
				{
					XPW column = (XPW) base.e.chw.kP(i);

					string columnName = column.N;
					string alias = column.r;
					if (nG.FR(alias))
					{
						alias = columnName;
					}
					string dataType = column.L;

					// u is keyed by lowercased column name; the alias falls back to the column
					// name when it is empty, and the type is kept for v and mH.
					u.F(columnName.ToLower(), new XGr.IW(alias, dataType));
					if (column.t)
					{
						keyColumns.Add(columnName);
					}
				}
			}
			else
			{
				if (e.K("odata:key") > 0)
				{
					// Without column metadata, key names come from the repeated odata:key values,
					// read with 1-based indexes.
					int keyCount = e.K("odata:key");
					for (int i = 1; i <= keyCount; i++)
					{
						keyColumns.Add(e.y("odata:key", i));
					}
				}
			}

			//strip off table prefix
			for (int i = 0; i < keyColumns.d(); i++)
			{

				string keyName = keyColumns.kf(i);
				if (keyName != null && keyName.IndexOf(':') > -1)
				{
					// Example: "Orders:Id" becomes "Id", replacing the item at the same position
					// so key order is kept.
					keyColumns.i(XvA.a(keyName, keyName.IndexOf(':') + 1), i);
				}
			}

			// A missing or unparsable odata:top becomes -1 through the default passed to nG.FB.
			cbd = nG.FB(e.U("odata:top"), -1);
		}

		public override void PZ(XJv context, XfM row)
		{
			if (!base.S && !W)
			{
				WriteFeedHeader(context, row);
			}

			bool writeEntry = true;
			// Only a top of exactly 0 suppresses entries; the header is still written, and
			// positive values do not limit the row count here.
			if (cbd == 0)
			{
				writeEntry = false;
			}

			if (writeEntry)
			{
				Sl(context, row);
			}
		}

		/// <summary>
		/// Builds both forms of the row key: cbb holds the predicate, such as "('abc')" for one
		/// string key or "(Id=1,Name='x')" for an int and a string key, and cbc holds the plain
		/// "1,x" used as the entry title.
		/// </summary>
		protected internal void mH(XfM row)
		{
			// cbb is reused for every row, so it is reset first; otherwise one row's predicate
			// would carry into the next row's id and links.
			cbb.W(0);

			cbb.nZ("(");

			cbc = "";
			int keyCount = 0;
			for (int i = 0; i < keyColumns.d(); i++)
			{
				if (keyColumns.kf(i) != null)
				{
					keyCount++;
				}
			}
			// Counting the non-null key names first decides whether column names are written:
			// "Name=" appears only when more than one key exists.
			if (keyCount > 0)
			{
				for (int i = 0; i < keyColumns.d(); i++)
				{
					string keyName = keyColumns.kf(i);
					if (keyName != null)
					{
						string keyValue = row.U(keyName);
						if (keyValue == null)
						{
							// A missing key value falls back to the row counter f, so the entry
							// still gets a predicate.
							keyValue = f.ToString();
						}
						if (!XPz.K(cbc))
						{
							cbc += ",";
							cbb.nZ(",");
						}

						cbc += keyValue;

						string keyType = mn(keyName.ToLower());

						if (keyCount > 1)
						{
							cbb.nZ(keyName).nZ("=");
						}

						// Unknown columns get "" from mn and are quoted like strings; only typed
						// non-string keys are written bare.
						if (XPz.K(keyType) || keyType.ToLower().Equals("string"))
						{
							cbb.nZ("'" + XPz.c(keyValue) + "'");
						}
						else
						{
							cbb.nZ(keyValue);
						}
					}
				}
			}
			else
			{
				cbc = f.ToString();
				cbb.nZ(cbc);
			}
			cbb.nZ(")");
		}

		protected internal string mC(string columnName)
		{
			string typeName = v(columnName, null);
			return typeName;
		}

		/// <summary>
		/// Maps a data type, or the type stored in u when none is given, to a type constant chosen
		/// by whether base.U is below XGO.y. An unknown column gives "" from mn, which falls
		/// through to the final else and gets the same string constant as null or "string". "date"
		/// gets XGO.cat only at or above XGO.y; below it, it shares the datetime constant.
		/// </summary>
		protected internal string v(string columnName, string dataType)
		{
			string typeName;
			if (dataType == null)
			{
				dataType = mn(columnName);
			}
			if (dataType == null || dataType.ToLower().Equals("string"))
			{
				typeName = (base.U < XGO.y) ? XGO.X : XGO.M;
			}
			else
			{
				dataType = dataType.ToLower();
				if ((base.U >= XGO.y) && dataType.Equals("date"))
				{
					typeName = XGO.cat;
				}
				else if (dataType.Equals("datetime") || dataType.Equals("date"))
				{
					typeName = (base.U < XGO.y) ? XGO.A : XGO.L;
				}
				else if (dataType.Equals("int") || dataType.Equals("integer"))
				{
					typeName = (base.U < XGO.y) ? XGO.V : XGO.b;
				}
				else if (dataType.Equals("bool") || dataType.Equals("boolean"))
				{
					typeName = (base.U < XGO.y) ? XGO.H : XGO.u;
				}
				else if (dataType.Equals("double"))
				{
					typeName = (base.U < XGO.y) ? XGO.car : XGO.I;
				}
				else if (dataType.Equals("decimal"))
				{
					typeName = (base.U < XGO.y) ? XGO.R : XGO.k;
				}
				else if (dataType.Equals("binary") || dataType.Equals("base64binary") || dataType.Equals("hexbinary"))
				{
					typeName = (base.U < XGO.y) ? XGO.cas : XGO.J;
				}
				else if (dataType.Equals("guid"))
				{
					typeName = (base.U < XGO.y) ? XGO.F : XGO.s;
				}
				else
				{
					typeName = (base.U < XGO.y) ? XGO.X : XGO.M;
				}
			}
			return typeName;
		}

		protected internal override void mS(XJv context)
		{
			// The status code is decided before the first flush, and only once, because mS runs
			// again every time a batch of entries is flushed.
			if (!cbe)
			{
				mt(context);
				cbe = true;
			}
			base.mS(context);
		}

		protected internal void mt(XJv context)
		{
			SP(context, false);
		}

		/// <summary>
		/// Sets the response status code unless XLB.a(0) returns true. On failure it sets 400
		/// unless the last error already carries a code of 400 or more. Put, patch and merge set
		/// 200 when cax has content or 204 when empty, only when base.U equals XGO.y. Delete sets
		/// 204. Other methods leave the status unchanged.
		/// </summary>
		protected internal virtual void SP(XJv context, bool failed)
		{
			if (!XLB.a(0))
			{
				if (failed)
				{
					XJT lastError = XqE.F();
					if (lastError == null || lastError.H().X() < 400)
					{
						context.U("_response").SZ("statuscode", "400");
					}
				}
				else if (nG.FC(httpMethod, "put") || nG.FC(httpMethod, "patch") || nG.FC(httpMethod, "merge"))
				{
					if (context.U("") != null)
					{
						if (base.U == XGO.y)
						{
							if (cax != null && cax.U() > 0)
							{
								context.U("_response").SZ("statuscode", "200");
							}
							else
							{
								context.U("_response").SZ("statuscode", "204");
							}
						}
					}
				}
				else if (nG.FC(httpMethod, "delete"))
				{
					if (context.U("") != null)
					{
						context.U("_response").SZ("statuscode", "204");
					}
				}
			}
		}

		protected internal override void Su(XJv context, BL error)
		{
			try
			{
				// Any exception thrown while setting the status is discarded so that base.Su still
				// runs.
				if (!cbe)
				{
					SP(context, true);
					cbe = true;
				}
			}
			catch (Exception)
			{
			}
			base.Su(context, error);

			// Setting W afterwards stops later mD and PZ calls from writing a feed header; mG then
			// emits only an entry already written.
			W = true;
		}

		/// <summary>
		/// Writes the opening of the feed into cax, but not its closing tag, which mG appends after
		/// all entries.
		/// </summary>
		protected internal virtual void SD(XJv context, XfM row)
		{
			cax.nZ("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
			cax.nZ("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			cax.nZ("xml:base=\"" + O + "\" ");
			cax.nZ("xmlns:m=\"" + kw() + "\" ");
			cax.nZ("xmlns:info=\"http://www.melmetro.com/ns?RsbOps/v2/\" ");
			cax.nZ("").nZ(this.kY()).nZ("\"");


			cax.nZ(">\n");

			cax.nZ(XGO.N + "<title type=\"text\">");
			cax.nZ(V);
			cax.nZ("</title>\n");

			// The feed id joins the base O and title V, plus a trailing slash.
			cax.nZ(XGO.N + "<id>" + O + V + "/</id>\n");

			cax.nZ(XGO.N + "<updated>");
			if (e.SB("atom:updated", true) == null)
			{
				cax.nZ(XPz.h());
			}
			else
			{
				cax.nZ(e.SB("atom:updated", true));
			}
			cax.nZ("</updated>\n");

			// An extra line from base.e.T() is written unless odata:atomdisablersbinfo turns it
			// off.
			bool disableInfo = nG.FG(e.SB("odata:atomdisablersbinfo", true), false);
			if (!disableInfo && base.e != null)
			{
				cax.nZ(XGO.N).nZ(base.e.T()).nZ("\n");
			}
			cax.nZ(XGO.N + "<link rel=\"self\" title=\"" + V + "\" href=\"" + V + "\" />\n");


			string countElement = "";

			string returnCount = e.SB("odata:return_count", true);

			// Below XGO.y a count element appears only for inlinecount "allpages"; otherwise it
			// appears when odata:count passes nG.Fd or return_count is non-empty. Both use
			// return_count, or "0" when it is missing.
			if (base.U < XGO.y)
			{
				string inlineCount = e.SB("odata:inlinecount", true);
				if (nG.FC(inlineCount, "allpages"))
				{
					countElement = "<m:count>" + ((returnCount == null) ? "0" : returnCount) + "</m:count>";
				}
			}
			else
			{
				if (nG.Fd(e.SB("odata:count", true), false) || !nG.FR(e.SB("odata:return_count", false)))
				{
					countElement = "<m:count>" + ((returnCount == null) ? "0" : returnCount) + "</m:count>";
				}
			}
			if (!nG.FR(countElement))
			{
				cax.nZ(XGO.N + countElement);
			}
		}

		protected internal virtual void Sl(XJv context, XfM row)
		{
			// f increases before the entry is built, so a keyless row's fallback key in mH starts
			// at 1 for the first row.
			f++;

			if (W)
			{
				// The first row is held in singleEntry with its own XML declaration until mG
				// writes it; a second row sets cay and throws.
				if (!entryWritten)
				{
					singleEntry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
					singleEntry += BuildEntry(context, row);
					entryWritten = true;
				}
				else
				{
					cay = true;
					throw new BL("rsb:dataservices", "Multiple entries found for key-based query.");
				}
			}
			else
			{
				cax.nZ(BuildEntry(context, row));

				// batch every 150 entries into one response packet
				x++;
				// x reaches 151 before mS flushes and is reset, so each batch after a flush holds
				// 151 entries.
				if (x > 150)
				{
					mS(context);
					x = 0;
				}
			}
		}

		protected internal virtual void mG(XJv context)
		{
			string nextLink;

			// In feed mode, ampersands in the next link are escaped as "&amp;" because it sits in
			// an XML attribute.
			if (!W)
			{
				nextLink = me(context);
				if (nextLink != null)
				{
					cax.nZ("<link rel=\"next\" href=\"").nZ(nextLink.Replace("&", "&amp;")).nZ("\" />\n");
				}
				cax.nZ("</feed>\n");

				mS(context);
			}
			else
			{
				// In single-entry mode with no rows, nothing is written or flushed here.
				if (entryWritten)
				{
					cax.nZ(singleEntry);
					mS(context);
				}
			}
		}

		/// <summary>
		/// Returns null when no further page exists. With paging tokens it uses $skiptoken.
		/// Otherwise it uses $skip, only when this page filled odata:serverpagingsize: skip 40,
		/// count 20, size 20 gives $skip=60, while count 15 gives null.
		/// </summary>
		protected internal string me(XJv context)
		{
			string nextLink = null;

			if (nG.Fd(context.h().SB("prov:usepagingtoken", true), false))
			{
				string skipToken = context.h().SB("prov:skiptoken", true);
				if (!nG.FR(skipToken))
				{
					nextLink = BuildPageLink("$skiptoken", skipToken);
				}
			}
			else
			{
				int pageSize = nG.FB(context.h().SB("odata:serverpagingsize", true), 0);
				if (pageSize > 0)
				{
					int skip = nG.FB(context.h().SB("odata:skip", true), 0);
					int count = nG.FB(context.h().SB("prov:count", true), 0);
					if (count >= pageSize)
					{
						nextLink = BuildPageLink("$skip", (skip + count).ToString());
					}
				}
			}
			return nextLink;
		}

		/// <summary>
		/// mO, mm and mn all treat an empty name or a name missing from u as an empty result rather
		/// than null; keys in u are lowercase, so callers lowercase first.
		/// </summary>
		protected internal XGr.IW mO(string columnName)
		{
			XGr.IW info;
			if (XPz.K(columnName) || !u.ContainsKey(columnName))
			{
				info = new XGr.IW("", "");
			}
			else
			{
				info = (XGr.IW) u.W(columnName);
			}
			return info;
		}

		protected internal string mm(string columnName)
		{
			XGr.IW info;
			string alias;
			if (XPz.K(columnName) || !u.ContainsKey(columnName))
			{
				alias = "";
			}
			else
			{
				info = (XGr.IW) u.W(columnName);
				alias = info.x;
			}
			return alias;
		}

		protected internal string mn(string columnName)
		{
			XGr.IW info;
			string dataType;
			if (XPz.K(columnName) || !u.ContainsKey(columnName))
			{
				dataType = "";
			}
			else
			{
				info = (XGr.IW) u.W(columnName);
				dataType = info.f;
			}
			return dataType;
		}

		private void WriteFeedHeader(XJv context, XfM row)
		{
			// base.S is set before SD runs, so a failed header is not retried on the next row; a
			// BL from SD goes to Sf.
			base.S = true;

			try
			{
				SD(context, row);
			}
			catch (BL error)
			{
				Sf(context, error);
			}
		}

		/// <summary>
		/// If the parameter already appears after the start of O+V, the text before it (minus one
		/// separator character) is kept along with any tail, so the value is replaced and not
		/// duplicated. Example: "T?$skip=20" with "$skip" and "60" keeps "T" and gives
		/// "T?$skip=60".
		/// </summary>
		private string BuildPageLink(string parameter, string value)
		{
			Xvz link = new Xvz();

			string baseUrl = XPz.c(O) + XPz.c(V);

			int parameterIndex = baseUrl.IndexOf(parameter);
			if (parameterIndex > 0)
			{
				link.nZ(XvA.U(baseUrl, 0, parameterIndex - 1));

				int nextIndex = baseUrl.IndexOf("&;", parameterIndex + 1);
				if (nextIndex > parameterIndex)
				{
					link.nZ(XvA.a(baseUrl, nextIndex));
				}
			}
			else
			{
				link.nZ(baseUrl);
			}

			string result;
			if (link.ToString().IndexOf('?') > -1)
			{
				link.nZ("&;");
			}
			else
			{
				link.nZ("?");
			}
			link.nZ(parameter).nZ("=").nZ(value);

			result = link.ToString();
			return result;
		}

		/// <summary>
		/// mH runs first so that cbb and cbc describe this row before the id and links use them.
		/// </summary>
		private string BuildEntry(XJv context, XfM row)
		{
			entryBuilder.W(0);

			mH(row);

			if (W)
			{
				entryBuilder.nZ(XGO.N + "<entry");
				entryBuilder.nZ(namespaceAttributes.ToString());
				entryBuilder.nZ(">\n");
			}
			else
			{
				entryBuilder.nZ(XGO.N + "<entry>\n");
			}

			entryBuilder.nZ(XGO.w + "<title>").nZ(nG.So(cbc)).nZ("</title>\n");
			entryBuilder.nZ(XGO.w + "<id>").nZ(XPz.c(O) + XPz.c(V) + cbb.ToString()).nZ("</id>\n");

			if (q != null && q.Length > 0)
			{
				entryBuilder.nZ(XGO.w + "<category term=\"" + q + "." + V + "\" scheme=\"" + this.kr() + "\"/>\n");
			}

			bool hasKey = false;
			int index;
			// The edit link is written only when at least one key column has a value in the row.
			for (index = 0; (index < keyColumns.d()) && !hasKey; index++)
			{
				hasKey = !XPz.K(keyColumns.kf(index)) && !XPz.K(row.U(keyColumns.kf(index)));
			}
			if (hasKey)
			{
				entryBuilder.nZ(XGO.w + "<link rel=\"edit\" title=\"" + V + "\" href=\"" + V + cbb.ToString() + "\"/>\n");
			}



			XfM request = context.h();

			// Each relationship of the row becomes a link holding an inline feed of its related
			// entries.
			for (index = 1; index <= row.K("relationship:name"); index++)
			{
				string relationName = row.y("relationship:name", index);
				// The relation key from nG.Fx, not the raw name, is used to find the relation's
				// selected columns in cba and its columns in the request.
				string relationKey = nG.Fx(relationName);

				string relationTable = row.y("relationship:table", index);
				string relationType = row.y("relationship:type", index);

				entryBuilder.nZ(XGO.w + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/" + relationName + "\" type=\"application/atom+xml;type=feed\" ");
				entryBuilder.nZ("title=\"" + relationName + "\" href=\"" + V + cbb.ToString() + "/" + relationName + "\">\n");

				// A null list means no expand_select columns were given for this relation, so
				// every related column is written.
				XvB<string> selectedColumns = (XvB<string>)cba.W(relationKey);

				Xvz feedHeader = new Xvz();
				Xvz feedEntries = new Xvz();

				// isEmpty stays true until a related property with a value is written, so related
				// entries whose properties are all null are dropped.
				bool isEmpty = true;

				feedHeader.nZ(XGO.C).nZ("<inline>\n");
				feedHeader.nZ(XGO.cau).nZ("<feed>\n");

				feedHeader.nZ(XGO.t).nZ("<id>" + XPz.c(O) + XPz.c(V) + cbb.ToString() + "/" + relationName + "</id>\n");
				feedHeader.nZ(XGO.t).nZ("<title>" + relationName + "</title>\n");
				feedHeader.nZ(XGO.t).nZ("<updated>");

				if (e.SB("atom:updated", true) == null)
				{
					feedHeader.nZ(XPz.h());
				}
				else
				{
					feedHeader.nZ(e.SB("atom:updated", true));
				}
				feedHeader.nZ("</updated>\n");

				feedHeader.nZ(XGO.t).nZ("<link rel=\"self\" ");
				feedHeader.nZ("title=\"").nZ(relationName).nZ("\" href=\"").nZ(V).nZ(cbb.ToString()).nZ("/").nZ(relationTable).nZ("\"/>\n");

				XvO relationColumns = request.T(relationKey + ":*");
				if (relationColumns.d() > 0)
				{
					int entryCount = nG.FB(row.U(relationKey + "_count"), 0);
					// Type 1 forces exactly one related entry, whatever "_count" holds.
					if (nG.FI(relationType) == 1)
					{
						entryCount = 1;
					}

					for (int entryIndex = 0; entryIndex < entryCount; entryIndex++)
					{
						// Key values use 1-based indexes, while the property values further down
						// use the 0-based entryIndex as a name suffix, such as "Orders:Total_0".
						string keyValue = row.y(relationKey + "_key", entryIndex + 1);
						string keyPart = "";
						if (!nG.FR(keyValue))
						{
							keyPart = keyValue;
							if (nG.FI(row.y(relationKey + "_key_type", entryIndex + 1), "string"))
							{
								keyPart = "'" + keyPart + "'";
							}
							keyPart = "(" + keyPart + ")";
						}

						feedEntries.nZ(XGO.t).nZ("<entry>\n");

						feedEntries.nZ(XGO.t + XGO.N).nZ("<id>" + XPz.c(O) + XPz.c(relationName) + keyPart + "</id>\n");
						feedEntries.nZ(XGO.t + XGO.N).nZ("<title type=\"text\">").nZ(keyValue).nZ("</title>\n");
						feedEntries.nZ(XGO.t + XGO.N).nZ("<updated>");
						if (e.SB("atom:updated", true) == null)
						{
							feedEntries.nZ(XPz.h());
						}
						else
						{
							feedEntries.nZ(e.SB("atom:updated", true));
						}
						feedEntries.nZ("</updated>\n");

						feedEntries.nZ(XGO.t + XGO.N).nZ("<link rel=\"edit\" title=\"").nZ(relationName).nZ("\" href=\"").nZ(relationTable + keyPart).nZ("\"/>\n");
						feedEntries.nZ(XGO.t + XGO.N + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/" + V + "\" type=\"application/atom+xml;type=entry\" ");
						feedEntries.nZ("title=\"" + V + "\" href=\"" + relationTable + keyPart + "/" + V + "\"/>\n");

						for (int otherIndex = 1; otherIndex <= row.K("relationship:name"); otherIndex++)
						{
							string otherName = row.y("relationship:name", otherIndex);
							string otherTable = row.y("relationship:table", otherIndex);
							// Links to every other relationship are added, skipping the current
							// one.
							if (!nG.FI(otherName, relationKey))
							{
								feedEntries.nZ(XGO.t + XGO.N + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/" + otherTable + "\" type=\"application/atom+xml;type=entry\" ");
								feedEntries.nZ("title=\"" + V + "\" href=\"" + relationTable + keyPart + "/" + otherTable + "\"/>\n");
							}
						}
						if (q != null && q.Length > 0)
						{
							feedEntries.nZ(XGO.t + XGO.N + "<category term=\"" + q + "." + relationName + "\" scheme=\"" + this.kr() + "\"/>\n");
						}
						feedEntries.nZ(XGO.t + XGO.N).nZ("<content type=\"application/xml\">\n");
						feedEntries.nZ(XGO.t + XGO.w).nZ("<m:properties>\n");

						for (int columnIndex = 0; columnIndex < relationColumns.d(); columnIndex++)
						{
							string columnKey = relationColumns.kP(columnIndex).ToString();
							if (selectedColumns != null && !selectedColumns.Contains(columnKey))
							{
								continue;
							}
							if (!columnKey.StartsWith(relationKey + ":"))
							{
								continue;
							}

							string propertyName = request.U(columnKey);
							string propertyValue = row.U(columnKey + "_" + entryIndex);
							string columnName = XvA.a(columnKey, relationKey.Length + 1);
							string propertyType = request.U(relationKey + "_" + columnName + "_type");
							propertyType = v(columnName, propertyType);

							feedEntries.nZ(XGO.t + XGO.C).nZ("<d:").nZ(propertyName);
							if (!XPz.K(propertyType))
							{
								// An empty value becomes m:null="true" for every type but string,
								// where an empty string is a valid value.
								if ("".Equals(propertyValue) && !propertyType.Equals((base.U < XGO.y) ? XGO.X : XGO.M))
								{
									propertyValue = null;
								}
								feedEntries.nZ(" m:type=\"").nZ(propertyType).nZ("\"");
								if (propertyValue == null)
								{
									feedEntries.nZ(" m:null=\"true\"");
								}
								else
								{
									propertyValue = o(propertyValue, propertyType, base.U, this.kB());
								}
							}
							if (propertyValue == null)
							{
								feedEntries.nZ("/>\n");
							}
							else
							{
								if (isEmpty)
								{
									isEmpty = false;
								}
								feedEntries.nZ(">").nZ(XPz.c(propertyValue)).nZ("</d:").nZ(propertyName).nZ(">\n");
							}
						}

						feedEntries.nZ(XGO.t + XGO.w).nZ("</m:properties>\n");
						feedEntries.nZ(XGO.t + XGO.N).nZ("</content>\n");

						feedEntries.nZ(XGO.t).nZ("</entry>\n");
					}
				}

				feedEntries.nZ(XGO.cau).nZ("</feed>\n");
				feedEntries.nZ(XGO.C).nZ("</inline>\n");

				// With no values, a type 1 relation gets an empty inline element, and other types
				// get the feed header closed with no entries.
				if (isEmpty)
				{
					if (nG.FI(relationType) == 1)
					{
						entryBuilder.nZ(XGO.C).nZ("<inline/>\n");
					}
					else
					{
						entryBuilder.nZ(feedHeader).nZ("</feed>\n");
						entryBuilder.nZ(XGO.C).nZ("</inline>\n");
					}
				}
				else
				{
					entryBuilder.nZ(feedHeader).nZ(feedEntries);
				}

				entryBuilder.nZ(XGO.w).nZ("</link>\n");
			}

			entryBuilder.nZ(XGO.w).nZ("<content type=\"application/xml\">\n");
			entryBuilder.nZ(XGO.C).nZ("<m:properties>\n");

			Xvi fields;
			// With cbf set, the field list comes from the row itself; otherwise it comes from the
			// keys of u.
			if (cbf)
			{
				fields = row.T(null).y();
			}
			else
			{
				fields = u.o();
			}
			while (fields.wY())
			{
				string fieldName = (string) fields.ww();

				// With a select list, "*" keeps every field; otherwise the field's lowercased
				// alias must be a key in S. Skipped fields also get no newline.
				if (S.d() > 0)
				{
					string selectKey = mm(fieldName).ToLower();
					if (S.ContainsKey("*"))
					{
						WriteProperty(row, fieldName);
					}
					else if (S.ContainsKey(selectKey))
					{
						WriteProperty(row, fieldName);
					}
					else
					{
						continue;
					}
				}
				else
				{
					WriteProperty(row, fieldName);
				}

				entryBuilder.nZ("\n");
			}

			entryBuilder.nZ(XGO.C).nZ("</m:properties>\n");
			entryBuilder.nZ(XGO.w).nZ("</content>\n");
			entryBuilder.nZ(XGO.N).nZ("</entry>\n");

			string result = entryBuilder.ToString();
			return result;
		}

		private void WriteProperty(XfM row, string fieldName)
		{
			// When the field name gives no value, the alias from u is tried as a fallback name.
			string value = row.U(fieldName);
			if (value == null)
			{
				value = row.U(mm(fieldName));
			}
			string propertyType = mC(fieldName);
			// In metadata mode the element is named by the alias, not by the stored lowercase
			// column name.
			if (!cbf)
			{
				fieldName = mm(fieldName);
			}
			entryBuilder.nZ(XGO.cau).nZ("<d:").nZ(fieldName);
			if (!XPz.K(propertyType))
			{
				if ("".Equals(value) && !propertyType.Equals((base.U < XGO.y) ? XGO.X : XGO.M))
				{
					value = null;
				}
				entryBuilder.nZ(" m:type=\"").nZ(propertyType).nZ("\"");
				if (value == null)
				{
					entryBuilder.nZ(" m:null=\"true\"");
				}
				else
				{
					value = o(value, propertyType, base.U, this.kB());
				}
			}

			if (value == null)
			{
				entryBuilder.nZ("/>");
			}
			else
			{
				entryBuilder.nZ(">").nZ(XPz.c(value)).nZ("</d:").nZ(fieldName).nZ(">");
			}
		}

		/// <summary>
		/// Datetime and date values are parsed with the invariant culture, then written as
		/// "yyyy-MM-dd" for XGO.cat or in dateFormat otherwise. Booleans become "true" or "false"
		/// through nG.Fd with default false, and other types pass through unchanged.
		/// </summary>
		public static string o(string value, string typeName, double version, string dateFormat)
		{
			if (typeName.Equals((version < XGO.y) ? XGO.A : XGO.L) || typeName.Equals(XGO.cat))
			{
				BW date = BW.M(value, false, System.Globalization.CultureInfo.InvariantCulture);
				value = date.fY(typeName.Equals(XGO.cat) ? "yyyy-MM-dd" : dateFormat);
			}
			else if (typeName.Equals((version < XGO.y) ? XGO.H : XGO.u))
			{
				value = nG.Fd(value, false) ? "true" : "false";
			}
			string result = value;
			return result;
		}

		/// <summary>
		/// Set by the first row in single-entry mode; mG writes singleEntry only when it is true,
		/// and Sl throws on a second row.
		/// </summary>
		private bool entryWritten = false;

		protected internal XfM e = null;

		private string singleEntry = "";

		protected internal string O = "";
		protected internal string V = "";
		/// <summary>
		/// Single-entry mode: the output is one entry instead of a feed.
		/// </summary>
		protected internal bool W = false;

		private string httpMethod = null;

		/// <summary>
		/// Maps the lowercased alias or name of each selected column to the column as given; empty
		/// means no select list.
		/// </summary>
		protected internal Xvu S = new Xvu();

		/// <summary>
		/// Maps a relation key to the list of "Relation:column" entries chosen for it.
		/// </summary>
		protected internal Xvu cba = new Xvu();

		private Xvz entryBuilder = new Xvz();

		private Xvz namespaceAttributes = new Xvz();

		protected internal Xvz cbb = new Xvz();

		internal string cbc = "";

		protected internal Xvu u = new Xvu();

		/// <summary>
		/// Key column names, stripped of any table prefix in ml; mH reads them in order.
		/// </summary>
		private XvB<string> keyColumns = new XvB<string>();

		/// <summary>
		/// Entries written since the last flush in feed mode.
		/// </summary>
		protected internal int x = 0;

		/// <summary>
		/// Rows seen so far; it also serves as the fallback key for rows without key values.
		/// </summary>
		protected internal int f = 0;

		/// <summary>
		/// Value from odata:top, with -1 when missing; only 0 changes behaviour, in PZ.
		/// </summary>
		protected internal int cbd = -1;

		/// <summary>
		/// True once the status code has been set, so mS and Su do not set it again.
		/// </summary>
		protected internal bool cbe = false;

		protected internal bool cbf = false;

		/// <summary>
		/// Alias and data type of one column, stored in u under the lowercased column name.
		/// </summary>
		protected internal sealed class IW
		{
			public string x;
			public string f;

			public IW(string alias, string dataType)
			{
				x = alias;
				f = dataType;
			}
		}
	}

}
