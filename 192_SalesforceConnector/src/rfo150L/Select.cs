/*
 * Four operation classes turn caller inputs into an attribute message on m and pass it to the
 * context through luH.tU or luH.me. lIw builds a SOQL SELECT from the query and connection objects
 * that "language.service" holds. lII dispatches an lzv operation with no added attributes. lIC
 * copies column inputs into "new:" and "null:" attributes for an update. lIz sends a file as an
 * Attachment record. The update and upload classes get replies through Ih, which appends them to
 * cps; the class then reads cps after me returns and writes output values back to the context.
 */
using System;
using System.Xml.Serialization;
using rsscommon150L;
using rssglobal150L;
using rssproto150L;
using rsstypes150L;
using xml150L;
using rssdata150L;


namespace rfo150L
{
	// -----------------------------------------------------------------------
	// lIw: lIu
	// -----------------------------------------------------------------------

	internal class lIw:lIu, kv
	{
            private bool allPseudoColumns = false;
            private bool isJoin = false;
            private bool parentToChildInnerJoin = false;
            private bool childToParentInnerJoin = false;
            private lxk query = null;
            private ltq<String, String> columnMap = new ltq<String, String>();
            private lua currentContext;

		/// <summary>
		/// Reads "_query" and "_connection" from the language service, resolves the column list,
		/// then builds one SOQL string and dispatches it. SELECT * is expanded through a column
		/// listing; join flags and alias mapping are copied onto m for the query operation.
		/// </summary>
		public void sf(lua context)
		{
			currentContext = context;
			lvg service = (lvg) context.vK("language.service");
			query = service.vb("_query");
			lxk connection = service.vb("_connection");
			T(context);
			String columns = query.GetAttr("SelectColumns");
			String table = query.GetAttr("table");
			String pseudoColumns = connection.GetAttr("pseudocolumns");
			if (pseudoColumns != null && pseudoColumns.Equals("*=*"))
			{
				allPseudoColumns = true;
			}
			isJoin = qBI.u(query.GetAttr("isJoin"));
			if (isJoin)
			{
				// These flags are only read for joins; otherwise both stay false, and they are
				// only sent on m when isJoin is true.
				parentToChildInnerJoin = low.cr(query.GetAttr("P2CInnerJoin"), false);
				childToParentInnerJoin = low.cr(query.GetAttr("C2PInnerJoin"), false);
			}
                        m.SetAttr("aliasmapping", query.GetAttr("SFAliasMap"));
			// A "*" column list is rejected for joins. Otherwise it is expanded by listing the
			// table's columns with kf and joining their names with ", ". For example, columns Id,
			// Name and a pseudo column SOQL give "Id, Name" when the connection's pseudocolumns is
			// "*=*", and "Id, Name, SOQL" otherwise.
			if (columns.Equals("*"))
			{
				if (isJoin)
				{
					throw new luk("salesforceadops.select:invalid_join", "Invalid join query: You must explicitly specify the columns for a join query.");
				}
				columns = "";
				lxk columnQuery = context.vt();
				low.Z(connection, columnQuery, false);
				columnQuery.SetAttr("query:table", table);
				columnQuery.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
				lxk[] columnList = ((luH) context).tK(new kf(), columnQuery);
				bool skipPseudoColumns = "*=*".Equals(connection.GetAttr("pseudocolumns"));
				foreach (lxk column in columnList)
				{
					String columnName = column.GetAttr("columnName");
					if (skipPseudoColumns && (qBI.u(column.GetAttr("IsPseudoColumn"))))
					{
						continue;
					}
					if (columns.Length > 0)
					{
						columns += ", ";
					}
					columns += columnName;
				}
			}
			else
			{
				// Explicit column lists come from SFFields, not from SelectColumns, which is only
				// tested for "*".
				columns = query.GetAttr("SFFields");
			}
			if (isJoin)
			{
				m.SetAttr("IsJoin", "true");
				m.SetAttr("IsP2cInnerJoin", "" + parentToChildInnerJoin);
				m.SetAttr("IsC2pInnerJoin", "" + childToParentInnerJoin);
				m.SetAttr("JoinTables", query.GetAttr("SFJoinTables"));
			}
			else
			{
				m.SetAttr("IsJoin", "false");
			}

			// With columns "Id, Name", table Account, SFCriteria "Name = 'x'" and Limit 10, the
			// result is "SELECT Id, Name FROM Account WHERE Name = 'x' LIMIT 10". Clauses always
			// go in the order WHERE, GROUP BY, ORDER BY, LIMIT, OFFSET.
			String soql = "SELECT " + columns + " FROM " + table;
			String userSoql = context.vY("SOQL");
			// A non-empty SOQL input replaces every generated clause and is appended right after
			// the table name.
			if (userSoql != null && !userSoql.Equals(""))
			{
				soql += " " + userSoql;
			}
			else
			{
				String criteria = query.GetAttr("SFCriteria");
				String orderBy = query.GetAttr("SFOrderBy");
				String groupBy = query.GetAttr("GroupBy");
				String limit = query.GetAttr("Limit");
				String offset = query.GetAttr("Offset");
				if (criteria != null && !criteria.Equals(""))
				{
					soql += " WHERE " + criteria;
				}
				if (groupBy != null && !groupBy.Equals(""))
				{
					soql += " GROUP BY " + groupBy;
				}
				if (orderBy != null && !orderBy.Equals(""))
				{
					soql += " ORDER BY " + orderBy;
				}
				if (limit != null && !limit.Equals(""))
				{
					soql += " LIMIT " + limit;
				}
				if (offset != null && !offset.Equals(""))
				{
					soql += " OFFSET " + offset;
				}
			}
			// The batch size is fixed at 2000 on every call.
			m.SetAttr("batchsize", "2000");
			m.SetAttr("query", soql);
			String opName = "salesforceQuery";
			// When "rows@next" is set, the call continues an earlier result set. The locator is
			// sent and the operation switches to salesforceQueryMore, though the query text is
			// still set on m.
			if (context.vY("rows@next") != null)
			{
				m.SetAttr("querylocator", context.vY("rows@next"));
				opName = "salesforceQueryMore";
			}
			((luH) context).tU(r(opName), m);
		}

		public String xf()
		{
			String result = "";
			return result;
		}
	}

	// -----------------------------------------------------------------------
	// lII: lIu, wC
	// -----------------------------------------------------------------------

	internal class lII:lIu, kv, wC
	{
		/// <summary>
		/// Clears cps and then dispatches lzv with m. Because Ih here is empty, no reply is
		/// collected.
		/// </summary>
		public void sf(lua context)
		{
			T(context);
			lvg service = (lvg) f.vK("language.service");
			lxk connection = service.vb("_connection");
			cps.Clear();
			((luH) context).me(new lzv(), m, this);
		}

		public String xf()
		{
			String result = "";
			return result;
		}

		public void Ih(lxk receivedMessage)
		{
		}
	}

	// -----------------------------------------------------------------------
	// lIC: lIu, wC
	// -----------------------------------------------------------------------

	internal class lIC:lIu, kv, wC
	{
            /// <summary>
            /// Reformats only non-empty values whose lowercased type is exactly xsd:date or
            /// xsd:datetime. The value is parsed with loE.j and written with format K for datetime
            /// or R for date. Any other type is returned unchanged.
            /// </summary>
            private string FormatValue(string dataType, string value) {
                string formatted = value;
                if (!low.KP(value) && ((dataType.Equals("xsd:date") || dataType.Equals("xsd:datetime"))))
                {
                    loE date = loE.j(value, false, true);
                    if (dataType.EndsWith("xsd:datetime"))
                    {
                        formatted = date.VV(K);
                    }
                    else if (dataType.EndsWith("xsd:date"))
                    {
                        formatted = date.VV(R);
                    }
                }
                return formatted;
            }

		/// <summary>
		/// The target object comes from the query's table. An update runs through at most one of
		/// two routes, chosen by the connection's usebulkapi setting. Only when that route returns
		/// false are the columns listed and a row built for lza.
		/// </summary>
		public void sf(lua context)
		{
			T(context);
			lvg service = (lvg) f.vK("language.service");
			lxk connection = (lxk)service.vb("_connection");
			lxk queryInfo = (lxk)service.vb("_query");
			m.SetAttr("objectname", queryInfo.GetAttr("table"));
			bool bulkHandled = false;
			bool usingOldUpdate = false;
			bool useBulk = low.cr(connection.GetAttr("usebulkapi"), false);
			if (useBulk)
			{
				bulkHandled = k("salesforceUpdateRow", this);
			}
			else
			{
				usingOldUpdate = this.u("salesforceUpdateRow", this);
			}
			// If either the bulk route or the older route handled the update, no column listing or
			// lza call is made.
			if (!(bulkHandled || usingOldUpdate))
			{
				lxk columnQuery = context.vt();
				low.Z(connection, columnQuery, false);
				columnQuery.SetAttr("query:table", queryInfo.GetAttr("table"));
				columnQuery.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
                                // NullUpdates is lowercased so it matches the lowercased column
                                // names. For example, "Phone, Fax" becomes "phone, fax", so the
                                // columns phone and fax can be nulled.
                                String nullUpdates = queryInfo.GetAttr("NullUpdates");
                                nullUpdates = nullUpdates.ToLower();
                                lxk[] variables = ((luH)context).tK(new kf(), columnQuery);
				for (int i = 0; i < variables.Length; i++)
				{
					lxk v = variables[i];
					// Pseudo and read-only columns are never sent, even if an input with the same
					// name exists.
					if (low.cr(v.GetAttr("IsPseudoColumn"), false) || low.cr(v.GetAttr("IsReadOnly"), false))
					{
						continue;
					}
					// Inputs are looked up in f under the lowercased column name, and the same
					// lowercased name is used in the "new:" and "null:" attribute keys.
					string varName = v.GetAttr("columnName").ToLower();
					string dataType = v.GetAttr("int_dstype").ToLower();
					if (f.vY(varName) != null)
					{
						string varVal = FormatValue(dataType, f.vY(varName));
						m.SetAttr("new:" + varName, varVal);
					}
					else
					{
                                            // A column with no input is sent as null only when its
                                            // name appears in NullUpdates. Each comma-separated
                                            // name is matched whole.
                                            if (System.Array.Exists(nullUpdates.Split(','), n => n.Trim().Equals(varName)))
                                            {
                                                m.SetAttr("new:" + varName, "");
                                                m.SetAttr("null:" + varName, "true");
                                            }
					}
				}
				// The record id comes from the "id" input, not from the column loop.
				m.SetAttr("id", f.vY("id"));
				m.SetAttr("connectionobject", lIx.T(context));
				((luH) context).me(new lza(), m, this);

			}
			// The older update route returns its results through C(cps). Every other path reports
			// only the first reply, through ReturnUpdateResult.
			if (usingOldUpdate)
			{
				C(cps);
			}
			else
			{
				ReturnUpdateResult(cps);
			}
		}

		public String xf()
		{
			ltD sb = new ltD();
			sb.La("<rsb:info                     desc='Updates an entity or set of entities on a given table.'>");
			sb.La("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.La("<output name='id'             desc='Id of the updated entity.' />");
			sb.La("<output name='*'              desc='Entities may be returned with additional values.' />");
			sb.La("</rsb:info>");
			string s = sb.ToString();
			return s;
		}

		/// <summary>
		/// Each reply is converted with B and appended to cps, so replies are kept in arrival
		/// order.
		/// </summary>
		public void Ih(lxk receivedMessage)
		{
                        lfq msg = ((lxw)receivedMessage).B();
			cps.Add(msg);
		}

		/// <summary>
		/// Uses only the reply at index 0 and writes its id and sf:success values to f before
		/// calling vx. With no replies, nothing is written.
		/// </summary>
		private void ReturnUpdateResult(lgp responses)
		{
			if (responses.r() > 0)
			{
                                lfq response = (lfq) responses.p(0);
				f.tY("id", response.H("id"));
                                f.tY("successs", response.H("sf:success"));
				f.vx();
			}
		}
	}

	// -----------------------------------------------------------------------
	// lIz: lIu, wC
	// -----------------------------------------------------------------------

	internal class lIz : lIu, kv, wC
	{
            /// <summary>
            /// Takes the file either from base64data together with filename, or from fullpath. The
            /// file is sent as a new Attachment under objectid, and the new record's sf:id is
            /// returned as the "id" output.
            /// </summary>
            public void sf(lua context) {
		T(context);
                string data;
                string fileName;
                // Base64data and filename are used only when both are present. If either is
                // missing, the code falls back to fullpath.
                if (!low.KP(context.vY("base64data")) && !low.KP(context.vY("filename")))
                {
                    data = context.vY("base64data");
                    fileName = context.vY("filename");
                }
                else
                {
                    if (low.KP(context.vY("fullpath")))
                    {
                        throw new loH("You must specify either the Base64Data and the FileName or the FullPath to the file.");
                    }
                    String fullPath = context.vY("fullpath");
                    lgD fi = new lgD(fullPath);
                    if (!fi.C())
                    {
                        throw new loH("Could not locate the file specified in the FullPath.");
		    }
		    // Without a filename input, the name starts one past the last backslash in fullpath. A
		    // path with no backslash starts at index 0.
		    if (low.KP(context.vY("filename")))
		    {
			fileName = lto.bt(fullPath, fullPath.LastIndexOf('\\') + 1, fullPath.Length);
                    }
                    else
                    {
                        fileName = context.vY("filename");
		    }
                    // In this branch, data is built from the file's bytes read through low.y and
                    // passed through low.ix.
                    byte[] bytes = low.y(context, fullPath);
                    data = low.ix(bytes);
		}
                // The extension starts one past the last '.' in the file name and is lowercased,
                // so the checks below ignore case.
                String extension = lto.bt(fileName, fileName.LastIndexOf('.') + 1,
                              fileName.Length).ToLower();
                // Unlisted extensions and an empty extension keep the content type "text/plain".
                String type = "text/plain";
                if (!low.KP(extension))
		{
                    if (extension.ToLower().Equals("xls"))
                    {
                        type = "application/vnd.ms-excel";
                    }
                    else if (extension.ToLower().Equals("xlsx"))
                    {
                        type = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    }
                    else if (extension.ToLower().Equals("txt")) 
                    {
                        type = "text/plain";
                    }
                    else if (extension.ToLower().Equals("doc")) 
                    {
                        type = "application/msword";
                    }
                    else if (extension.ToLower().Equals("docx")) 
                    {
                        type = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                    }
                    else if (extension.ToLower().Equals("htm") || extension.ToLower().Equals("html"))
                    {
                        type = "text/html";
                    }
                    else if (extension.ToLower().Equals("pdf"))
                    {
                        type = "application/pdf";
                    }
                    else if (extension.ToLower().Equals("ppt") || extension.ToLower().Equals("pps"))
                    {
                        type = "application/vnd.ms-powerpoint";
                    }
                    else if (extension.ToLower().Equals("odt"))
                    {
                        type = "application/vnd.oasis.opendocument.text";
                    }
                    else if (extension.ToLower().Equals("ods"))
                    {
                        type = "application/vnd.oasis.opendocument.spreadsheet";
                    }
                    else if (extension.ToLower().Equals("rtf"))
                    {
                        type = "application/rtf";
                    }
                    else if (extension.ToLower().Equals("csv"))
                    {
                        type = "text/csv";
                    }
                    else if (extension.ToLower().Equals("tsv") || extension.ToLower().Equals("tab"))
                    {
                        type = "text/tab-separated-values";
                    }
                    else if (extension.ToLower().Equals("sxw"))
                    {
                        type = "application/vnd.sun.xml.writer";
                    }
		}
		else
		{
                    type = "text/plain";
		}
                // Every Attachment field is sent as a "new:" value with a matching "datatype:"
                // entry of "String".
                m.SetAttr("objectname", "Attachment");
                m.SetAttr("new:parentid", context.vY("objectid"));
                m.SetAttr("datatype:parentid", "String");
                m.SetAttr("new:name", fileName);
                m.SetAttr("datatype:name", "String");
                m.SetAttr("new:body", data);
                m.SetAttr("datatype:body", "String");
                m.SetAttr("new:contenttype", type);
                m.SetAttr("datatype:contenttype", "String");
                ((luH) context).me(new lCE(), m, this);
                // Reads the reply at index 0 of cps, which Ih filled during the me call above. cps
                // is then cleared so the next upload starts empty.
                lfq createResponse = (lfq)cps.V(0);
                context.tY("id", createResponse.H("sf:id"));
                context.vx();
                cps.Clear();
            }

            public void Ih(lxk receivedMessage)
            {
                lfq msg = ((lxw)receivedMessage).B();
                cps.Add(msg);
            }

            public String xf()
            {
                ltD sb = new ltD();
                sb.La("<rsb:info                     desc='Perform a TwitterOps operation.'>");
                sb.La("<input name='*'               desc='Inputs may vary for various operations.' />");
                sb.La("<output name='id'             desc='Id of the returned entity.' />");
                sb.La("<output name='*'              desc='Entities may be returned with many values.' />");
                sb.La("</rsb:info>");
                string s = sb.ToString();
                return s;
            }
	}
}
