/*
 * Runs one entity operation against a remote resource. mK reads the Action attribute and fetches
 * column metadata for the query table. It then classifies list, sub-item and required columns, and
 * picks the id column. For Post, Merge and Delete it turns existing row values plus inputs into
 * xmlRequestPath#/xmlRequestPathValue# pairs that are sent through an LAC call. Every action that
 * does not throw registers response XPaths and passes an LAO, the attributes and this object to
 * j.pX. mI processes result rows for paging, offset, limit and sub-item numbering, and uses k to
 * join list columns. The fields that mK fills are shared by mI, BuildRequest and k, so mK must run
 * first. LAJ forwards its two overrides to a private LAE.
 */
using System;
namespace dxo150O
{
	internal class LAY : UZ,BU
	{
		/// <summary>
		/// Context stored by mK; every later service call, query and hand-off in this class goes
		/// through it.
		/// </summary>
		protected internal  LVW j;

		protected internal  string E;
		/// <summary>
		/// Action name. A Post that carries an id value is switched to Merge after its request is
		/// built.
		/// </summary>
		protected internal  string K;
		/// <summary>
		/// Name of the id column chosen by FindIdColumn, or "" when no column qualifies.
		/// </summary>
		protected internal  string q="";
		/// <summary>
		/// Resource id, taken from the Id attribute or else from the id column's attribute. When
		/// SubRepeatElement is set, a value such as "3|INV" is split so that m holds the part
		/// before the pipe and U the part after it.
		/// </summary>
		protected internal  string U="";
		protected internal  string cdx="";
		/// <summary>
		/// Sub-item number used to pick or suffix repeated child elements.
		/// </summary>
		protected internal  string m="";
		/// <summary>
		/// O counts consecutive result rows that share the id held in o, restarting at 1 on each
		/// new id.
		/// </summary>
		protected internal  int O=1;
		protected internal  string o="";
		protected internal  UZ cdw;
		/// <summary>
		/// RepeatElement path; relative column XPaths are prefixed with it plus "/".
		/// </summary>
		protected internal  string b;
		/// <summary>
		/// SubRepeatElement path; list columns whose XPath starts with it are treated as numbered
		/// sub-item fields.
		/// </summary>
		protected internal  string A;
		protected internal  LOJ[] g;
		/// <summary>
		/// G holds lower-cased list columns outside the sub-item path, cdy holds those inside it,
		/// and n holds required column names in their original case.
		/// </summary>
		protected internal  LGZ<string> G=new LGZ<string>();
		protected internal  LGZ<string> cdy=new LGZ<string>();
		protected internal  LGZ<string> n=new LGZ<string>();
		/// <summary>
		/// MaxOutputItems, where -1 disables the limit. d is OutputOffset and r is the running row
		/// count, seeded from rows@next.
		/// </summary>
		protected internal  int y=-1;
		protected internal  int d=0;
		protected internal  int r=0;
		/// <summary>
		/// Returns the fixed description markup assembled line by line through LNm.
		/// </summary>
		public string Ip()
		{
			LNm info=new LNm();
			info.nD("<rsb:info                     desc='Performs the desired procedure, after first setting up the connection.'>");
			info.nD("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.nD("<output name='AccountId'      desc='Id of the returned entity.' />");
			info.nD("<output name='*'              desc='Entities may be returned with many values.' />");
			info.nD("</rsb:info>");
			string result=info.ToString();
			return result;
		}
		
		public void mK(LVW context)
		{
			j=context;
			LOJ attrs=j.HH();
			attrs.CopyFrom(j.Hv());
			// Reused flag: throughout this class, each branch stores the negated condition in pt
			// and runs its body under !pt.
			bool pt;
			// mI writes rows@next as "count|nextPage". Here it is read back: part 0 seeds r, and
			// part 1 goes to page, or to offset when the page check passes instead. For "50|3", r
			// comes from "50" and page gets "3".
			pt=LmJ.jW(attrs.GetAttr("rows@next"));
			if (!pt)
			{
				string[] nextParts=LmJ.ME(attrs.GetAttr("rows@next"),"|");
				pt=LmJ.jW(attrs.GetAttr("page"));
				if (!pt)
				{
					this.r=LmJ.h(nextParts[0],0);
					attrs.SetAttr("page",nextParts[1]);
				}
				else
				{
					pt=LmJ.jW(attrs.GetAttr("offset"));
					if (!pt)
					{
						this.r=LmJ.h(nextParts[0],0);
						attrs.SetAttr("offset",nextParts[1]);
					}
				}
			}
			LAG.N(j,attrs);
			K=attrs.GetAttr("Action");
			b=LmJ.Mg(attrs.GetAttr("RepeatElement"),"");
			A=LmJ.Mg(attrs.GetAttr("SubRepeatElement"),"");
			// Column metadata for the language service's _query table is loaded into g.
			// ClassifyColumns and FindIdColumn read g, and they also read b and A, so those must
			// already be set above.
			LOJ columnQuery=j.HH();
			LxV languageService=(LxV)(j.Hr("language.service"));
			LOJ queryInfo=languageService.HH("_query");
			LOJ updateInfo=languageService.HH("_update");
			columnQuery.SetAttr("query:table",LmJ.Mg(queryInfo.GetAttr("Table"),""));
			columnQuery.SetAttr("connectionobject",LmJ.Mg(attrs.GetAttr("connectionobject"),""));
			g=(j.vf(new qL(),columnQuery));
			ClassifyColumns();
			q=FindIdColumn();
			U=LmJ.Mg(attrs.GetAttr("Id"),"");
			pt=!LmJ.jW(U);
			if (!pt)
			{
				U=LmJ.Mg(attrs.GetAttr(q),"");
			}
			cdx=LmJ.Mg(attrs.GetAttr("resource"),"");
			// The pipe split runs only when SubRepeatElement and U both fail the jW check. For
			// "3|INV", pipeIndex is 1, so LNG.M gets (U,0,1) and LNG.F gets (U,2).
			pt=(System.Convert.ToBoolean((LmJ.jW(A)))||System.Convert.ToBoolean((LmJ.jW(U))));
			if (!pt)
			{
				pt=!U.Contains("|");
				if (!pt)
				{
					int pipeIndex;
					pipeIndex=U.IndexOf("|");
					m=LNG.M(U,0,pipeIndex);
					U=LNG.F(U,pipeIndex+1);
				}
			}
			pt=!K.Equals("Get");
			if (!pt)
			{
				pt=!LmJ.jW(U);
				if (!pt)
				{
					// Order, ModifiedAfter, Where and Limit are taken from the query info only
					// when jW holds for U. Otherwise U is passed on as ResourceId below.
					LAm.M(queryInfo,attrs,new string[]
{
						"Order",
						"ModifiedAfter",
						"Where",
						"Limit"
					});
				}
				pt=LmJ.jW(attrs.GetAttr("OutputOffset"));
				if (!pt)
				{
					d=LmJ.h(attrs.GetAttr("OutputOffset"),-1);
				}
				pt=LmJ.jW(attrs.GetAttr("MaxOutputItems"));
				if (!pt)
				{
					y=LmJ.h(attrs.GetAttr("MaxOutputItems"),-1);
				}
				this.SetResponsePaths(attrs);
				pt=LmJ.jW(U);
				if (!pt)
				{
					attrs.SetAttr("ResourceId",U);
				}
				E="xeroReceiveData";
				cdw=new LAO();
			}
			else
			{
				// BuildRequest runs while K is still "Post", so the Post base path and the
				// required-column check apply. Only afterwards does an id value turn the call into
				// an UPDATE and set K to Merge.
				pt=!K.Equals("Post");
				if (!pt)
				{
					BuildRequest(updateInfo,attrs);
					pt=LmJ.jW(attrs.GetAttr(q));
					if (!pt)
					{
						attrs.SetAttr("ResourceId",attrs.GetAttr(q));
						attrs.SetAttr("Operation","UPDATE");
						K="Merge";
					}
					else
					{
						attrs.SetAttr("Operation","INSERT");
					}
					LOJ[] results;
					// The first LAC result's responseXML, when present, is copied into the
					// attributes that are handed to pX.
					results=(j.vf(new LAC(),attrs));
					pt=LmJ.jW(results[0].GetAttr("responseXML"));
					if (!pt)
					{
						attrs.SetAttr("responseXML",results[0].GetAttr("responseXML"));
					}
					this.SetResponsePaths(attrs);
					E="xeroReceiveData";
					cdw=new LAO();
				}
				else
				{
					pt=!K.Equals("Merge");
					if (!pt)
					{
						// Unlike Post, ResourceId is set before BuildRequest, and the Operation is
						// always UPDATE.
						pt=LmJ.jW(attrs.GetAttr(q));
						if (!pt)
						{
							attrs.SetAttr("ResourceId",attrs.GetAttr(q));
						}
						BuildRequest(updateInfo,attrs);
						attrs.SetAttr("Operation","UPDATE");
						LOJ[] results;
						results=(j.vf(new LAC(),attrs));
						pt=LmJ.jW(results[0].GetAttr("responseXML"));
						if (!pt)
						{
							attrs.SetAttr("responseXML",results[0].GetAttr("responseXML"));
						}
						this.SetResponsePaths(attrs);
						E="xeroReceiveData";
						cdw=new LAO();
					}
					else
					{
						pt=!K.Equals("Delete");
						if (!pt)
						{
							// Only the Payments resource can be deleted; every other resource
							// throws.
							pt=!(attrs.GetAttr("resource").Equals("Payments"));
							if (!pt)
							{
								pt=LmJ.jW(attrs.GetAttr(q));
								if (!pt)
								{
									attrs.SetAttr("ResourceId",attrs.GetAttr(q));
								}
								attrs.SetAttr("Operation","DELETE");
								BuildRequest(updateInfo,attrs);
								LOJ[] results;
								results=(j.vf(new LAC(),attrs));
								pt=LmJ.jW(results[0].GetAttr("responseXML"));
								if (!pt)
								{
									attrs.SetAttr("responseXML",results[0].GetAttr("responseXML"));
								}
								this.SetResponsePaths(attrs);
								E="xeroReceiveData";
								cdw=new LAO();
							}
							else
							{
								throw(new CodedException("AdoXero","Delete is not currently supported"));
							}
						}
						else
						{
							throw(new LmW("Only get, post, merge, and delete are valid actions."));
						}
					}
				}
			}
			// All actions that did not throw reach this single hand-off with this object attached.
			j.pX(cdw,attrs,this);
		}
		
		/// <summary>
		/// A row is processed only when jW is false for its id-column value. Other rows are not
		/// counted.
		/// </summary>
		public void mI(LOJ row)
		{
			bool pt;
			pt=!(LmJ.jW(row.GetAttr(q)));
			if (!pt)
			{
			}
			else
			{
				string idValue;
				// The limit check drops rows once r reaches y+d with y >= 0. With d=10 and y=5, at
				// most 15 rows are counted.
				pt = ((y >= 0) && !(r < (y + d)));
				if (!pt)
				{
					r++;
					// rows@next is written only when nextPage passes the jW check, the limit is
					// not yet reached, and jW holds for U. This lets the next call resume the
					// count.
					pt = (LmJ.jW(row.GetAttr("nextPage")) || ((r >= (y + d)) && (y >= 0)) || !LmJ.jW(U));
					if (!pt)
					{
						row.SetAttr("rows@next", (r + ("|" + row.GetAttr("nextPage"))));
					}
					bool skipRow = false;
					// With sub-items in use, consecutive rows with the same id get Id "1|x", "2|x"
					// and so on. Ids x, x, y give "1|x", "2|x", "1|y". When m is set, rows whose O
					// does not match it are skipped.
					pt = LmJ.jW(A);
					if (!pt)
					{
						idValue = LmJ.Mg(row.GetAttr(q), "");
						pt = !idValue.Equals(o);
						if (!pt)
						{
							O++;
						}
						else
						{
							O = 1;
							o = idValue;
						}
						row.SetAttr("Id", (O + ("|" + o)));
						pt = (LmJ.jW(m) || m.Equals(LmJ.jq(O)));
						if (!pt)
						{
							skipRow = true;
						}
					}
					if (!skipRow)
					{
						pt = (!LNG.b(K, "Get") || (LmJ.jW(m) || (LmJ.h(m, 1) == O)));
						if (pt)
						{
							// Every row that gets here has its list columns joined. Hn is called
							// only once r exceeds d, so with d=10 the first ten counted rows skip
							// it, which applies OutputOffset.
							k(row);
							pt = r <= d;
							if (!pt)
							{
								j.Hn();
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Each column in g that has an XPath sets one path/name pair. Relative XPaths are prefixed
		/// with b. Columns in G use the array-response attribute names, and all others use the
		/// plain ones.
		/// </summary>
		private void SetResponsePaths(LOJ attrs)
		{
			LOJ column=null;
			System.Collections.IEnumerator columns;
			columns=g.GetEnumerator();
			while (columns.MoveNext())
			{
				column=((LOJ)(columns.Current));
				string columnName=LmJ.Mg(column.GetAttr("columnName"),"");
				string xPath=LmJ.Mg(column.GetAttr("other:xPath"),"");
				bool pt;
				pt=LmJ.jW(xPath);
				if (!pt)
				{
					pt=xPath.StartsWith("/");
					if (!pt)
					{
						xPath=b + "/"
+ xPath;
					}
					pt=G.Contains(columnName.ToLower());
					if (!pt)
					{
						attrs.SetAttr("xmlResponsePath#",xPath);
						attrs.SetAttr("xmlResponseAttrName#",columnName);
					}
					else
					{
						attrs.SetAttr("xmlArrayResponsePath#",xPath);
						attrs.SetAttr("xmlArrayResponseAttrName#",columnName);
					}
				}
			}
		}
		
		/// <summary>
		/// Two passes: a column flagged other:xeroId wins over an isKey column, whatever their
		/// order in g. Returns "" when neither flag is found.
		/// </summary>
		private string FindIdColumn()
		{
			LOJ column;
			System.Collections.IEnumerator columns;
			columns=g.GetEnumerator();
			while (columns.MoveNext())
			{
				column=((LOJ)(columns.Current));
				bool isId;
				isId=LmJ.Y(column.GetAttr("other:xeroId"),false);
				if (isId)
				{
					return column.GetAttr("columnName");
				}
			}
			columns=g.GetEnumerator();
			while (columns.MoveNext())
			{
				column=((LOJ)(columns.Current));
				bool isKey;
				isKey=LmJ.Y(column.GetAttr("isKey"),false);
				if (isKey)
				{
					return column.GetAttr("columnName");
				}
			}
			return "";
		}
		
		/// <summary>
		/// Builds request path/value pairs in attrs. Existing row values are loaded first so inputs
		/// can override them; then required columns are checked, the id path is emitted, and one
		/// pair (or several for list columns) is emitted per name.
		/// </summary>
		private void BuildRequest(LOJ input,LOJ attrs)
		{
			string basePath="/Response";
			string subPath="";
			bool pt;
			pt=!K.Equals("Post");
			if (!pt)
			{
				// For Post, the base path gains "/" plus the resource, which shifts every cut that
				// GetRequestPath and subPath make at basePath.Length.
				basePath=basePath + ("/" + cdx);
			}
			LGs<string,int> columnIndex;
			columnIndex=new LGs<string,int>();
			for (int J=0; J < g.Length; J ++)
			{
				columnIndex.L(g[J].GetAttr("columnName").ToLower(),J);
			}
			LGZ<string> names;
			LGZ<string> values;
			names=new LGZ<string>();
			values=new LGZ<string>();
			// When U is present, the stored record is read back with a SELECT on the id column.
			// Brackets in the table name and quotes in the id are doubled. Sub-item fields get a
			// "#rowNumber" suffix taken from each row's "n|id" Id.
			pt=LmJ.jW(this.U);
			if (!pt)
			{
				pt=LmJ.jW(A);
				if (!pt)
				{
					subPath=LNG.F(A,basePath.Length);
				}
				string rowNumber;
				LOJ query;
				LOJ[] rows;
				LOJ row;
				query=j.HH();
				query.SetAttr("query",("SELECT * FROM [" + cdx.Replace("]","]]") + ("] WHERE " + q + ("=\"" + this.U.Replace("\"","\"\"") + "\"") )));
				query.SetAttr("connection",attrs.GetAttr("connectionobject"));
				rows=(j.vf(new qf(),query));
				rowNumber="1";
				System.Collections.IEnumerator rowEnum;
				rowEnum=rows.GetEnumerator();
				while (rowEnum.MoveNext())
				{
					row=((LOJ)(rowEnum.Current));
					string[] attrNames;
					attrNames=row.ListAttrs();
					string rowId;
					rowId=LmJ.Mg(row.GetAttr("Id"),"");
					pt=!rowId.Contains("|");
					if (!pt)
					{
						int pipeIndex;
						pipeIndex=rowId.IndexOf("|");
						rowNumber=LNG.M(rowId,0,pipeIndex);
					}
					for (int J=0; J < attrNames.Length; J ++)
					{
						string attrName;
						attrName=attrNames[J];
						pt=!columnIndex.ContainsKey(attrName.ToLower());
						if (!pt)
						{
							int index;
							index=columnIndex.N(attrName.ToLower());
							string requestPath;
							requestPath=GetRequestPath(index,basePath);
							pt=!cdy.Contains(attrName.ToLower()) || !requestPath.StartsWith(subPath);
							if (!pt)
							{
								names.Add((attrName.ToLower() + ("#" + rowNumber)));
							}
							else
							{
								names.Add(attrName.ToLower());
							}
							values.Add(row.GetAttr(attrName));
						}
					}
				}
				// For Post with no m given, m becomes LmJ.h(rowNumber,1)+1, so the inputs below
				// are suffixed with the number after the last row read.
				pt=(!(LNG.b(K,"Post")) || !LmJ.jW(m));
				if (!pt)
				{
					m=LmJ.jq(LmJ.h(rowNumber,1) + 1);
				}
			}
			string[] inputNames;
			inputNames=input.ListAttrs();
			for (int J=0; J < inputNames.Length; J ++)
			{
				string inputName;
				inputName=inputNames[J];
				// Inputs whose names start with "null:" are ignored.
				pt=!(System.Convert.ToBoolean((inputName.StartsWith("null:"))));
				if (!pt)
				{
				}
				else
				{
					string name;
					name=inputName;
					// Multi-valued inputs are rejected, because each item must be addressed with
					// an explicit "#n" name.
					pt=input.GetAttrCount(inputName) <= 1;
					if (!pt)
					{
						throw(new CodedException("XeroADO","If you wish to update multiple line items, you must use the hash notation; "
+ "for example, LineItem_Description#1 or LineItem_Description#2."));
					}
					pt=!columnIndex.ContainsKey(name.ToLower());
					if (!pt)
					{
						int index;
						string requestPath;
						index=columnIndex.N(name.ToLower());
						requestPath=GetRequestPath(index,basePath);
						// A sub-item column input gets "#" plus m appended, with Mg(m,"1") used as
						// the number.
						pt=!cdy.Contains(name.ToLower()) || !requestPath.StartsWith(subPath);
						if (!pt)
						{
							name=name + ("#" + LmJ.Mg(m,"1"));
						}
					}
					string value;
					value=input.GetAttr(inputName);
					// Null input values are dropped on Post. On Merge, a null for a string column
					// becomes "" and a null for any other matched column is dropped. A null with
					// no matching column is kept and later sent as "".
					pt=value!=null || !K.Equals("Post");
					if (!pt)
					{
						continue;
					}
					pt=value!=null || !K.Equals("Merge");
					if (!pt)
					{
						bool keepValue;
						LOJ column;
						keepValue=true;
						System.Collections.IEnumerator columns;
						columns=g.GetEnumerator();
						while (columns.MoveNext())
						{
							column=((LOJ)(columns.Current));
							pt=!column.GetAttr("columnname").ToLower().Equals(inputName.ToLower());
							if (!pt)
							{
								string systemType;
								systemType=column.GetAttr("systemdatatype");
								pt=!systemType.ToLower().Equals("string");
								if (!pt)
								{
									value="";
								}
								else
								{
									keepValue=false;
								}
							}
						}
						pt=keepValue;
						if (!pt)
						{
							continue;
						}
					}
					int position;
					// A name already loaded from the stored row reuses its position through
					// values.E. Otherwise name and value are appended together, keeping both lists
					// index-aligned.
					position=names.IndexOf(name.ToLower());
					pt=position < 0;
					if (!pt)
					{
						values.E(position,value);
					}
					else
					{
						names.Add(name.ToLower());
						values.Add(value);
					}
				}
			}
			// Post requires every required column either by its plain name or as "name#1".
			pt=!LNG.b(K,"Post");
			if (!pt)
			{
				LNL<string> requiredColumns;
				requiredColumns=n.E();
				try
				{
					while (requiredColumns.MoveNext())
					{
						string requiredColumn;
						requiredColumn=requiredColumns.get_Current();
						pt=System.Convert.ToBoolean((names.Contains(requiredColumn.ToLower()))) || System.Convert.ToBoolean((names.Contains((requiredColumn.ToLower() + ("#1"))))) ;
						if (!pt)
						{
							throw(new CodedException("XeroADO","Missing required column: "
+ requiredColumn));
						}
					}
				}
				finally
				{
					if (requiredColumns != null)
					{
						((System.IDisposable)requiredColumns).Dispose();
					}
				}
			}
			// With an id and a known id column, the id path/value pair is emitted before any
			// column pair.
			pt=(LmJ.jW(this.U) || !(System.Convert.ToBoolean((columnIndex.ContainsKey(q.ToLower())))));
			if (!pt)
			{
				int index;
				string requestPath;
				index=columnIndex.N(q.ToLower());
				requestPath=GetRequestPath(index,basePath);
				attrs.SetAttr("xmlRequestPath#",requestPath);
				attrs.SetAttr("xmlRequestPathValue#",this.U);
			}
			string entry;
			LNL<string> entries;
			entries=names.E();
			try
			{
				while (entries.MoveNext())
				{
					entry=entries.get_Current();
					string columnName;
					columnName=entry;
					string cellValue;
					cellValue=values.E(names.IndexOf(entry))
==null ? "" : values.E(names.IndexOf(entry));
					int itemNumber;
					int hashIndex;
					itemNumber=0;
					// A "#n" suffix is split off into itemNumber. Read-only columns and names that
					// match no column emit nothing.
					hashIndex=columnName.IndexOf("#");
					pt=hashIndex < 0;
					if (!pt)
					{
						itemNumber=LmJ.h(LNG.F(columnName,hashIndex + 1),0);
						columnName=LNG.M(columnName,0,hashIndex);
					}
					pt=!columnIndex.ContainsKey(columnName.ToLower());
					if (!pt)
					{
						int index;
						string dataType;
						string readOnly;
						index=columnIndex.N(columnName.ToLower());
						dataType=g[index].GetAttr("datatype");
						readOnly=g[index].GetAttr("isreadonly");
						pt=!LmJ.Y(readOnly,false);
						if (!pt)
						{
						}
						else
						{
							string requestPath;
							requestPath=GetRequestPath(index,basePath);
							string category;
							category=LmJ.Mg(g[index].GetAttr("other:Category"),"");
							// other:Category of the form "X=Y" adds a sibling path ending in "/X"
							// with value Y, split at the last "=".
							pt=LmJ.jW(category);
							if (!pt)
							{
								string categoryPath;
								int equalsIndex;
								string categoryValue;
								categoryPath=LNG.M(requestPath,0,requestPath.LastIndexOf("/"));
								equalsIndex=category.LastIndexOf("=");
								categoryValue=LNG.F(category,equalsIndex + 1);
								category=LNG.M(category,0,equalsIndex);
								categoryPath=categoryPath + "/" + category;
								attrs.SetAttr("xmlRequestPath#",categoryPath);
								attrs.SetAttr("xmlRequestPathValue#",categoryValue);
							}
							// Numbered items inside the sub-item root get a zero-based index, so
							// "#2" becomes "[1]". Paths outside that root emit nothing.
							pt=itemNumber <= 0;
							if (!pt)
							{
								string itemRoot;
								itemRoot=LNG.F(A,basePath.Length);
								pt=!requestPath.StartsWith(itemRoot);
								if (!pt)
								{
									string itemPath, rest;
									rest=LNG.F(requestPath,itemRoot.Length + 1);
									itemPath=itemRoot + "[" + (itemNumber-1) + "]/" + rest;
									attrs.SetAttr("xmlRequestPath#",itemPath);
									// Booleans are sent lower-cased, and non-empty datetimes are
									// formatted with the yyyy-MM-dd'T'HH:mm:ss pattern.
									pt=!LNG.b(dataType,"boolean");
									if (!pt)
									{
										attrs.SetAttr("xmlRequestPathValue#",cellValue.ToLower());
									}
									else
									{
										pt=!LNG.b(dataType,"datetime") || cellValue.Equals("");
										if (!pt)
										{
											string formatted;
											formatted=LmG.F(cellValue,false,true).pw("yyyy-MM-dd'T'HH:mm:ss");
											attrs.SetAttr("xmlRequestPathValue#",formatted);
										}
										else
										{
											attrs.SetAttr("xmlRequestPathValue#",cellValue);
										}
									}
								}
							}
							else
							{
								// Values for list columns are split on commas by LmJ.R. Each part
								// is emitted at parentPath[J]/leaf with J counting from 0.
								pt=!G.Contains(entry.ToLower());
								if (!pt)
								{
									int slashIndex;
									string parentPath;
									string leafName;
									string[] parts;
									slashIndex=requestPath.LastIndexOf("/");
									parentPath=LNG.M(requestPath,0,slashIndex);
									leafName=LNG.F(requestPath,slashIndex + 1);
									parts=LmJ.R(cellValue,true,",");
									for (int J=0; J < parts.Length; J ++)
									{
										string itemPath;
										itemPath=parentPath + "[" + J + "]/" + leafName;
										attrs.SetAttr("xmlRequestPath#",itemPath);
										attrs.SetAttr("xmlRequestPathValue#",parts[J]);
									}
								}
								else
								{
									attrs.SetAttr("xmlRequestPath#",requestPath);
									pt=!LNG.b(dataType,"boolean");
									if (!pt)
									{
										attrs.SetAttr("xmlRequestPathValue#",cellValue.ToLower());
									}
									else
									{
										pt=!LNG.b(dataType,"datetime") || cellValue.Equals("");
										if (!pt)
										{
											string formatted;
											formatted=LmG.F(cellValue,false,true).pw("yyyy-MM-dd'T'HH:mm:ss");
											attrs.SetAttr("xmlRequestPathValue#",formatted);
										}
										else
										{
											attrs.SetAttr("xmlRequestPathValue#",cellValue);
										}
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				if (entries != null)
				{
					((System.IDisposable)entries).Dispose();
				}
			}
		}
		
		/// <summary>
		/// With no XPath, the path is b cut at basePath.Length plus "/" plus the column name. An
		/// absolute XPath is itself cut at basePath.Length. A relative XPath is joined after the
		/// cut b.
		/// </summary>
		private string GetRequestPath(int index,string basePath)
		{
			string xPath=LmJ.Mg(g[index].GetAttr("other:xPath"),"");
			string columnName=LmJ.Mg(g[index].GetAttr("columnName"),"");
			string result;
			bool hasPath;
			hasPath=!LmJ.jW(xPath);
			if (!hasPath)
			{
				xPath=LNG.F(b,basePath.Length) + "/"
+ columnName;
			}
			else
			{
				hasPath=!xPath.StartsWith("/");
				if (!hasPath)
				{
					xPath=LNG.F(xPath,basePath.Length);
				}
				else
				{
					xPath=LNG.F(b,basePath.Length) + "/"
+ xPath;
				}
			}
			result=xPath;
			return result;
		}
		
		/// <summary>
		/// Required columns go to n. List columns with an XPath are made absolute with b, then go
		/// to cdy when the path starts with A, or to G otherwise. List columns without an XPath go
		/// to neither list.
		/// </summary>
		private void ClassifyColumns()
		{
			LOJ column;
			for (int J=0; J < g.Length; J ++)
			{
				column=g[J];
				bool isList;
				bool isRequired;
				string columnName;
				isList=LmJ.Y(column.GetAttr("IsList"),false);
				isRequired=LmJ.Y(column.GetAttr("Required"),false);
				columnName=column.GetAttr("ColumnName");
				bool pt;
				pt=!isRequired;
				if (!pt)
				{
					n.Add(columnName);
				}
				pt=!isList;
				if (!pt)
				{
					pt=LmJ.jW(column.GetAttr("other:xPath"));
					if (!pt)
					{
						string xPath;
						xPath=LmJ.Mg(column.GetAttr("other:xPath"),"");
						pt=xPath.StartsWith("/");
						if (!pt)
						{
							xPath=b + "/"
+ xPath;
						}
						pt=(LmJ.jW(xPath) || LmJ.jW(A));
						if (!pt)
						{
							pt=!xPath.StartsWith(A);
							if (!pt)
							{
								cdy.Add(columnName.ToLower());
								continue;
							}
						}
						G.Add(columnName.ToLower());
					}
				}
			}
		}
		
		/// <summary>
		/// Joins all values of each G column into one comma-separated value. Values "a" and "b"
		/// become "a,b". The column is rewritten only when jW is false for the joined text.
		/// </summary>
		public void k(LOJ row)
		{
			string columnName;
			int J;
			bool pt;
			LNL<string> listColumns;
			listColumns=G.E();
			try
			{
				while (listColumns.MoveNext())
				{
					columnName=listColumns.get_Current();
					string joined;
					joined="";
					for (J=0; J < row.GetAttrCount(columnName); J ++)
					{
						pt=joined.Length <= 0;
						if (!pt)
						{
							joined=joined + ",";
						}
						joined=joined + row.GetAttr(columnName,J);
					}
					pt=LmJ.jW(joined);
					if (!pt)
					{
						row.SetAttr(columnName,joined);
					}
				}
			}
			finally
			{
				if (listColumns != null)
				{
					((System.IDisposable)listColumns).Dispose();
				}
			}
		}
	}
	
	/// <summary>
	/// Has no logic of its own: IC and KI return whatever the private LAE returns.
	/// </summary>
	internal class LAJ:Ah
	{
		
		private LAE inner=new LAE();
		public override LGZ<string> IC()
		{
			LGZ<string> pt;
			pt=inner.IC();
			return pt;
		}
		
		public override string KI(string key,Bx context)
		{
			string pt;
			pt=inner.KI(key,context);
			return pt;
		}
	}
}
