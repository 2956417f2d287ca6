/*
 * Runs several kinds of request against tables, saved searches and named operations, each through
 * a class built on BMq. Most Yq methods call A(e) before reading dhw, dhv or l, fill l, then pass
 * the class itself as Gi to X, d or e.nO. Rows come back through gc: most classes append them to
 * dhu for Yq to write after X returns, while BlD and BlT write each one straight to q. Where a
 * class buffers rows, Yq clears dhu right before calling X.
 */
using System;
using System.Data.Common;
using System.Collections;

using dno220A;
using dno7b6d;
using dnoB6B7;
using dnoE774;
namespace dnoE774
{
}
namespace dno220A
{
	/// <summary>
	/// Handles a (yNW)3 statement against one table. It turns the statement into UHE records, picks
	/// one of four operation types, and either sends baseRef elements in batches of 200 or edits
	/// list rows before handing them to S.
	/// </summary>
	internal class Bly : BMq,Wl,Gi
	{
		/// <summary>
		/// Set by Yq and read by WriteResults, so WriteResults only works after Yq has stored it.
		/// </summary>
		private dno220A.UJv output;
		public string gS()
		{
			string e="";
			return e;
		}
		public void Yq(dno220A.UJv e)
		{
			output=e;
			A(e);
			if(!(dhw.G()==(yNW)3))
			{
				throw BiU.A("500","Unsupported request: {0}.",dhw.i());
			}
			// With criteria, records come from s(...) below and nothing is written at the end;
			// without criteria, one record is built from the statement's own values and
			// WriteResults runs last.
			bool hasCriteria=!(dhw.ei().i()==null);
			Wl operation=new BRG();
			bool useAlternateOperation=false;
			if(hasCriteria)
			{
				// The alternate flag is read from the dhv.mc(Biy.ji) setting, and only when the
				// statement has criteria; otherwise BRG stays chosen.
				if(!ap.uW(dhv.mc(Biy.ji)))
				{
					useAlternateOperation=ap.Ic(dhv.mc(Biy.ji),false);
				}
			}
			if(useAlternateOperation&&hasCriteria)
			{
				operation=new BRv();
			}
			if(ap.IO("Address",dhw.o().V()))
			{
				throw BiU.A("500","Address is not available for insert/update/delete operations. Use the appropriate child tables such as Customer_addressbookList to insert/update/delete addressses.",dhw.i());
			}
			ypq table=dno7b6d.CR.q((lM)e.JH("connection"),null,null,dhw.ei().V(),true,true);
			string tableName=table.K();
			if(table.A())
			{
				throw BiU.A("Delete","The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.");
			}
			UEM<int,int> indexMap=new UEM<int,int>();
			bool isCustomTable=ap.Ic(table.pm("other:iscustomtable"),false);
			string customTypeId="";
			if(isCustomTable)
			{
				customTypeId=ap.Ia(table.pm("other:internalid"),"");
			}
			l.tg("query:table",tableName);
			// Cleared before any X call so that gc collects only this request's rows.
			dhu.Clear();
			UHE[] records=new UHE[1];
			UHE row=q.Fl();
			ap.fz(q.ca(),row,false);
			string criteriaText="";
			string internalId=null;
			// Without criteria there is exactly one record; each of externalid, internalid, listid
			// and valueid is copied onto it only when the statement gives that value.
			if(dhw.ei().i()==null)
			{
				records[0]=e.Fl();
				string externalId=dno7b6d.CR.dq(dhw.ei().Ol(),"externalid");
				internalId=dno7b6d.CR.dq(dhw.ei().Ol(),"internalid");
				string listId=dno7b6d.CR.dq(dhw.ei().Ol(),"listid");
				string valueId=dno7b6d.CR.dq(dhw.ei().Ol(),"valueid");
				if(!ap.uW(externalId))
				{
					records[0].tg("externalid",externalId);
				}
				if(!ap.uW(internalId))
				{
					records[0].tg("internalid",internalId);
				}
				if(!ap.uW(listId))
				{
					records[0].tg("listid",listId);
				}
				if(!ap.uW(valueId))
				{
					records[0].tg("valueid",valueId);
				}
			}
			else
			{
				criteriaText=dhw.ei().i().V();
				// indexMap is passed in empty here and handed to S later.
				records=s(dhw.ei().i().pz(),indexMap,false,dhw.ei().i().Ok(),dhw.ei().i().Ok());
			}
			string namespaceUri=ap.Ia(table.pm("other:namespaceuri"),"");
			string listName="";
			// A table with other:listname switches to list editing, BiR with the alternate flag
			// and Bil without, replacing BRG or BRv. Custom tables whose other:searchname is
			// GetList do the same under the list name customValueList.
			if(!ap.uW(table.pm("other:listname")))
			{
				listName=ap.Ia(table.pm("other:listname"),"");
				if(useAlternateOperation)
				{
					operation=new BiR();
				}
				else
				{
					operation=new Bil();
				}
			}
			else
			{
				if(isCustomTable&&ap.Ia(table.pm("other:searchname"),"").Equals("GetList"))
				{
					listName="customValueList";
					if(useAlternateOperation)
					{
						operation=new BiR();
					}
					else
					{
						operation=new Bil();
					}
				}
			}
			// One baseRef element per record: for custom tables a CustomRecordRef whose typeId is
			// the table's other:internalid, and for other tables a RecordRef whose type is the
			// rewritten table name.
			if(operation is BRG)
			{
				UGl<string> refs=new UGl<string>();
				if(isCustomTable)
				{
					for(int i=0;i<records.Length;i++)
					{
						internalId=records[i].JD("internalid");
						refs.Add(string.Format("    <platformMsgs:baseRef internalId=\"{0}\" typeId=\"{1}\" xsi:type=\"platformCore:CustomRecordRef\"/>",internalId,customTypeId));
					}
				}
				else
				{
					tableName=table.K();
					// The type attribute uses table.K() with its first piece passed through
					// ToLower and the rest appended unchanged.
					tableName=UvU.C(tableName,0,1).ToLower()+UvU.K(tableName,1);
					for(int i=0;i<records.Length;i++)
					{
						internalId=records[i].JD("internalid");
						refs.Add(string.Format("    <platformMsgs:baseRef internalId=\"{0}\" type=\"{1}\" xsi:type=\"platformCore:RecordRef\"/>",internalId,tableName));
					}
				}
				// References go to l under record, and X is called after every 200th, followed by
				// l.Ja on record. For 450 references X runs after 200 and 400, and the check below
				// sends the last 50; for exactly 400 there is no extra call.
				for(int i=0;i<refs.E();i++)
				{
					l.tn("record",refs.K(i));
					if(i%200==199)
					{
						X(operation,q,l,(Gi)this);
						l.Ja("record");
					}
				}
				if(refs.E()>0&&refs.E()%200!=0)
				{
					X(operation,q,l,(Gi)this);
				}
			}
			else
			{
				if(operation is Bil)
				{
					UGl<yHR> columns=new UGl<yHR>();
					yHR[] columnInfo=dno7b6d.CR.o(e,tableName);
					foreach(yHR column in columnInfo)
					{
						columns.Add(column);
					}
					string baseTableName=tableName;
					// When a list name is set and tableName contains an underscore, baseTableName
					// is cut by UvU.C at that underscore's index before looking up the list
					// definition.
					if(!ap.uW(listName))
					{
						l.tg("listnames",listName);
						if(tableName.IndexOf('_')>-1)
						{
							baseTableName=UvU.C(tableName,0,tableName.IndexOf('_'));
						}
					}
					BND listDefinition=null;
					// Custom tables always use the customList definition, whatever their own name.
					if(isCustomTable)
					{
						listDefinition=i("customList");
					}
					else
					{
						listDefinition=i(baseTableName);
					}
					UGl<UHE> listRows=new UGl<UHE>();
					UEM<string,UHE> listsById=new UEM<string,UHE>();
					UGl<string> listColumns=new UGl<string>();
					UGl<string> listIds=new UGl<string>();
					UEM<string,UGl<string>> idsByList=new UEM<string,UGl<string>>();
					// For custom tables every valueid goes under the single key customList,
					// created by the first record. For other tables ids are grouped by internalid:
					// each group holds its listids, and listIds keeps each internalid in
					// first-seen order.
					for(int i=0;i<records.Length;i++)
					{
						if(isCustomTable)
						{
							UGl<string> ids=null;
							if(i==0)
							{
								ids=new UGl<string>();
								idsByList.L("customList",ids);
							}
							else
							{
								ids=idsByList.E("customList");
							}
							ids.Add(records[i].JD("valueid"));
						}
						else
						{
							if(!idsByList.ContainsKey(records[i].JD("internalid")))
							{
								listIds.Add(records[i].JD("internalid"));
								UGl<string> ids=new UGl<string>();
								ids.Add(records[i].JD("listid"));
								idsByList.L(records[i].JD("internalid"),ids);
							}
							else
							{
								UGl<string> ids=idsByList.E(records[i].JD("internalid"));
								ids.Add(records[i].JD("listid"));
							}
						}
					}
					// M returns the list rows by key; ClearDeletedEntries then edits them before
					// jx turns them into listRows, which stays empty when M returns none.
					listsById=M(columns,listDefinition,table,listIds,listColumns,(Gi)this,listName,isCustomTable);
					ClearDeletedEntries(listsById,idsByList,listColumns,isCustomTable);
					if(listsById.X()>0)
					{
						listRows=jx(listsById);
					}
					// customValueList is replaced by an empty string before reaching S; other list
					// names pass through unchanged.
					string listNameParam=!listName.Equals("customValueList")?listName:"";
					S(columns,listDefinition,listRows,namespaceUri,isCustomTable?ap.Ia(table.pm("other:internalid"),""):"",listNameParam,operation,table.K(),this,ap.uW(listName),criteriaText,indexMap,useAlternateOperation,!(dhw.ei().i()==null),records.Length);
				}
			}
			if(dhw.ei().i()==null)
			{
				WriteResults();
			}
		}
		/// <summary>
		/// For each key in idsByList, stamps that key as internalid on the list row with the same
		/// key, then removes each of the key's ids from it. Custom lists match entries by valueid.
		/// Other lists treat the id as a 1-based position and null that position in every field
		/// whose lowercased name is not in columns.
		/// </summary>
		private void ClearDeletedEntries(UEM<string,UHE> lists,UEM<string,UGl<string>> idsByList,UGl<string> columns,bool isCustom)
		{
			UGi keys=idsByList.d();
			while(keys.Fq())
			{
				string key=(string)keys.FD();
				UGl<string> ids=idsByList.E(key);
				UHE list=lists.E(key);
				list.tg("internalid",key);
				for(int i=0;i<ids.E();i++)
				{
					string id=ids.K(i);
					if(isCustom)
					{
						// Only the first slot whose valueid equals id is changed before the break.
						// A repeated id in the request therefore clears one more slot per
						// occurrence, since a removed or nulled slot no longer matches.
						for(int j=0;j<list.Jq("valueid");j++)
						{
							if(id.Equals(list.tY("valueid",j)))
							{
								// When list.Ft() holds, the four fields lose the slot and later
								// entries shift down. Otherwise the slot is nulled in place, so
								// indexes stay stable, and value, isInactive and abbreviation are
								// only nulled when they have more than j entries.
								if(list.Ft())
								{
									RemoveEntry(list,"valueid",j);
									RemoveEntry(list,"value",j);
									RemoveEntry(list,"isinactive",j);
									RemoveEntry(list,"abbreviation",j);
								}
								else
								{
									list.Bn("valueid",(string)null,j);
									if(list.Jq("value")>j)
									{
										list.Bn("value",(string)null,j);
									}
									if(list.Jq("isInactive")>j)
									{
										list.Bn("isInactive",(string)null,j);
									}
									if(list.Jq("abbreviation")>j)
									{
										list.Bn("abbreviation",(string)null,j);
									}
								}
								break;
							}
						}
					}
					else
					{
						System.String[] names=list.Fn();
						int index=ap.uI(id);
						for(int j=0;j<names.Length;j++)
						{
							if(!columns.Contains(names[j].ToLower()))
							{
								// The slot written is the parsed id minus 1. For id "5", that is
								// index 4.
								list.Bn(names[j],(string)null,index-1);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Removes one element from a multi-valued column. If the column holds a single value, the
		/// column is nulled as a whole.
		/// </summary>
		private void RemoveEntry(UHE row,string column,int index)
		{
			// The column's position comes from the row's Fe() map and indexes into its Fp()
			// values; a UGM at that position means the column holds several values.
			dno7b6d.UGq columnMap=(dno7b6d.UGq)row.Fe();
			dno7b6d.UGM values=(dno7b6d.UGM)row.Fp();
			int position=(int)columnMap.b(column);
			object value=values.y(position);
			if(value is dno7b6d.UGM)
			{
				((dno7b6d.UGM)value).RemoveAt(index);
			}
			else
			{
				row.tg(column,(string)null);
			}
		}
		private void WriteResults()
		{
			output.ne("@affectedrows",string.Concat(dhu.E()));
			output.Fx();
			for(int i=0;i<dhu.E();i++)
			{
				UHE row=dhu.K(i);
				output.cz().ck(true);
				if(i==0)
				{
					output.cz().cl(row.Fe());
				}
				output.cz().cx(row.Fp());
				if(!ap.uW(row.JD("baseref_internalid")))
				{
					output.ne("internalid",row.JD("baseref_internalid"));
				}
				output.Fx();
			}
		}
		/// <summary>
		/// Bly passes itself as Gi to X, so rows reaching gc are appended to dhu for WriteResults.
		/// </summary>
		public void gc(UHE e)
		{
			dhu.Add(e);
		}
	}
}
namespace dno220A
{
	/// <summary>
	/// Reports the other:values of each column in the table named by the statement's tablename
	/// value; with no table name nothing is written, and custom tables throw.
	/// </summary>
	internal class BlU : BMq,Wl,Gi
	{
		public void Yq(dno220A.UJv e)
		{
			A(e);
			string tableName=dno7b6d.CR.dq(dhw.M().Ol(),"tablename");
			if(!ap.uW(tableName))
			{
				ypq table=dno7b6d.CR.q((lM)e.JH("connection"),null,null,tableName,true,true);
				if(ap.Ic(table.pm("other:iscustomtable"),false))
				{
					throw BiU.A("EnumerationValues","Enumeration values can only be retrieved from native tables in NetSuite. Enumeration information is not available for custom tables.");
				}
				// Each column with other:values gives one values, tablename and columnname set
				// followed by q.Fx; other columns are skipped.
				yHR[] columns=dno7b6d.CR.o(e,tableName);
				foreach(yHR column in columns)
				{
					if(!ap.uW(column.pm("other:values")))
					{
						string values=column.pm("other:values");
						q.ne("values",values);
						q.ne("tablename",column.r());
						q.ne("columnname",column.y());
						q.Fx();
					}
				}
			}
		}
		public string gS()
		{
			string e="";
			return e;
		}
		public void gc(UHE e)
		{
			dhu.Add(e);
		}
	}
}
namespace dno220A
{
	/// <summary>
	/// Calls A(e), passes the dhv.mc(Biy.dlk) setting to Blv.i, then hands e and l to F.i. Here gS
	/// returns null, where the other classes return an empty string.
	/// </summary>
	internal class BlB : BMq,Wl
	{
		public void Yq(dno220A.UJv e)
		{
			A(e);
			dno220A.Blv.i(dhv.mc(Biy.dlk));
			dnoB6B7.F.i(e,l);
		}
		public string gS()
		{
			string e=null;
			return e;
		}
	}
}
namespace dno220A
{
	/// <summary>
	/// Runs the operation named by operationname. The do/while(false) lets the first branch break
	/// out: BlC, BlJ and BRa are signed by BMC and sent through e.nO, without A(e) and without rows
	/// being copied. Every other operation gets its call names set on dhv, runs through X, and has
	/// its rows copied out by E.
	/// </summary>
	internal class BlK : BMq,Wl,Gi
	{
		public void Yq(UJv e)
		{
			Wl operation=jj(e.Jt("operationname"));
			do
			{
				if(operation is BlC||operation is BlJ||operation is BRa)
				{
					s(e,false);
					string oauthVersion=dhv.mc("OAuthVersion");
					// Only OAuthVersion 1.0 adds param:realm, taken from the dhv.mc(Biy.dlk)
					// setting after BMq.G.
					if(ap.IO("1.0",oauthVersion))
					{
						string realm=dhv.mc(Biy.dlk);
						realm=BMq.G(realm);
						l.tg("param:realm",realm);
					}
					BMC signer=new BMC(dhv);
					signer.BI(e,dhv,l);
					e.nO(operation,l);
					break;
				}
				A(e);
				// Each recognised operation type stores its own name under one or more Hi keys; a
				// type that matches none of the checks sets nothing.
				if(operation is Bof)
				{
					dhv.K(Hi.x,"ExecuteSoapRequest");
					dhv.K(Hi.m,"ExecuteSoapRequest");
					dhv.K(Hi.bjv,"ExecuteSoapRequest");
				}
				else
				{
					if(operation is BoS)
					{
						dhv.K(Hi.m,"Detach");
						dhv.K(Hi.bjv,"Detach");
					}
					else
					{
						if(operation is BRq)
						{
							dhv.K(Hi.m,"Attach");
						}
						else
						{
							if(operation is Bio)
							{
								dhv.K(Hi.H,"UploadFile");
								dhv.K(Hi.x,"UploadFile");
							}
							else
							{
								if(operation is BoU)
								{
									dhv.K(Hi.H,"DownloadFile");
								}
								else
								{
									if(operation is Boy)
									{
										dhv.K(Hi.m,"DetachRelationship");
										dhv.K(Hi.bjv,"DetachRelationship");
									}
									else
									{
										if(operation is BRW)
										{
											dhv.K(Hi.m,"AttachRelationship");
										}
									}
								}
							}
						}
					}
				}
				dhu.Clear();
				X(operation,e,l,(Gi)this);
				E();
			}while(false);
		}
		/// <summary>
		/// Copies each buffered row into q field by field, keeping every value's index so that
		/// multi-valued fields keep all their values, and calls q.Fx after each row.
		/// </summary>
		public void E()
		{
			for(int i=0;i<dhu.E();i++)
			{
				UHE row=dhu.s(i);
				string[] names=row.JS("*");
				for(int j=0;j<names.Length;j++)
				{
					string targetName=names[j];
					string sourceName=names[j];
					for(int k=0;k<row.Jq(sourceName);k++)
					{
						q.Bl(targetName,row.tY(sourceName,k),k);
					}
				}
				q.Fx();
			}
		}
		public string gS()
		{
			string e="";
			return e;
		}
		public void gc(UHE e)
		{
			dhu.Add(e);
		}
	}
}
namespace dno220A
{
	/// <summary>
	/// Runs a saved search. A first call builds a search request from the search type and saved
	/// search id. A call carrying rows@next continues the earlier search by id and page instead.
	/// Rows collected through gc are then written under their aliases, with custom fields spread
	/// into columns.
	/// </summary>
	internal class Blf : BMq,Wl,Gi
	{
		/// <summary>
		/// Keys are other:savedsearchcolumnname values and values are the table column names they
		/// differ from; WriteRow looks up result names here before writing them.
		/// </summary>
		private UEM<string,string> columnAliases=new UEM<string,string>();
		private string searchType="";
		private string version="";
		private UJv output;
		public string gS()
		{
			string e="";
			return e;
		}
		public void Yq(UJv e)
		{
			output=e;
			A(e);
			version=BMq.ji(dhv);
			searchType=e.Jt("searchtype");
			string savedSearchId=e.Jt("savedsearchid");
			// The statement's searchtype and savedsearchid are used only when e gives none; if
			// either is still missing afterwards, the call throws.
			if(ap.uW(searchType))
			{
				searchType=dno7b6d.CR.dq(dhw.M().Ol(),"searchtype");
			}
			if(ap.uW(savedSearchId))
			{
				savedSearchId=dno7b6d.CR.dq(dhw.M().Ol(),"savedsearchid");
			}
			string query="";
			if(ap.uW(savedSearchId)||ap.uW(searchType))
			{
				throw BiU.A("ExecuteSavedSearch","Both a SearchType and a SavedSearchId must be specified to execute a saved search.");
			}
			l.tg("limit",string.Concat(dhw.M().E()));
			if(!ap.uW(dhv.mc(Biy.s)))
			{
				l.tg("pagesize",dhv.mc(Biy.s));
			}
			if(!ap.uW(e.Jt("isjoin")))
			{
				l.tg("isjoin","true");
			}
			Hy columns=dno7b6d.CR.M(e,dhw.M().V());
			int count=columns.y();
			for(int i=0;i<count;i++)
			{
				string name=columns.b(i);
				string alias=ap.Ia(columns.xq(i,"other:savedsearchcolumnname"),name);
				if(!alias.Equals(name))
				{
					columnAliases.L(alias,name);
				}
			}
			// rows@next holds searchId|pageIndex as written by WriteRow. For example, abc|2 sets
			// searchid abc and pageindex 2, and BiE runs without a new query being built.
			if(!ap.uW(e.Jt("rows@next")))
			{
				string next=e.Jt("rows@next");
				string searchId=ap.TK(next,'|')[0];
				string pageIndex=ap.TK(next,'|')[1];
				l.tg("searchid",searchId);
				l.tg("pageindex",pageIndex);
				dhu.Clear();
				X(new BiE(),e,l,(Gi)this);
			}
			else
			{
				string namespaceUri="";
				string savedSearchAttr="";
				string searchRecordType="";
				// Five search types map to fixed namespaces and record types. Any other type is
				// looked up as a table, whose other:namespaceuri and other:searchname are used.
				if(searchType.Equals("Entity"))
				{
					namespaceUri="urn:common_"+version+".platform.webservices.netsuite.com";
					searchRecordType="EntitySearchBasic";
				}
				else
				{
					if(searchType.Equals("GroupMember"))
					{
						namespaceUri="urn:common_"+version+".platform.webservices.netsuite.com";
						searchRecordType="GroupMemberSearchBasic";
					}
					else
					{
						if(searchType.Equals("Item"))
						{
							namespaceUri="urn:accounting_"+version+".lists.webservices.netsuite.com";
							searchRecordType="ItemSearchAdvanced";
						}
						else
						{
							if(searchType.Equals("Transaction"))
							{
								namespaceUri="urn:sales_"+version+".transactions.webservices.netsuite.com";
								searchRecordType="TransactionSearchAdvanced";
							}
							else
							{
								if(searchType.Equals("CustomRecord"))
								{
									namespaceUri="urn:customization_"+version+".setup.webservices.netsuite.com";
									searchRecordType="CustomRecordSearchAdvanced";
								}
								else
								{
									searchRecordType=searchType;
									ypq table=dno7b6d.CR.q((lM)e.JH("connection"),null,null,searchType,true,true);
									namespaceUri=ap.Ia(table.pm("other:namespaceuri"),"");
									searchRecordType=ap.Ia(table.pm("other:searchname"),"");
								}
							}
						}
					}
				}
				dhu.Clear();
				l.tg("pageindex","0");
				l.tg("searchid",savedSearchId);
				savedSearchAttr=" platformSearch:savedSearchId=\""+ap.Vg(savedSearchId)+"\"";
				// The format slots are {0} version, {1} namespace, {2} search record type and {3}
				// the savedSearchId attribute; the searchRecord element has no child elements.
				query="<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n";
				query+="  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n";
				query+="  </searchRecord>\r\n";
				query+="</search>";
				query=string.Format(query,version,namespaceUri,searchRecordType,savedSearchAttr);
				l.tg("query",query);
				dhu.Clear();
				X(new Bia(),e,l,(Gi)this);
			}
			// Runs on both paths, writing every row gc collected, each with savedsearchid and
			// searchtype added.
			WriteRows(savedSearchId,searchType);
		}
		private void WriteRows(string savedSearchId,string type)
		{
			for(int i=0;i<dhu.E();i++)
			{
				UHE row=dhu.K(i);
				WriteRow(row);
				output.ne("savedsearchid",savedSearchId);
				output.ne("searchtype",type);
				output.Fx();
			}
		}
		private void WriteRow(UHE row)
		{
			// The custom field key depends on the year taken from the start of version. A version
			// shorter than four characters, or one reading 2013 or earlier, uses internalid; later
			// years use scriptid.
			int year=2013;
			if(version.Length>=4)
			{
				year=ap.uI(UvU.C(version,0,4));
			}
			string customFieldKey="customfieldlist_customfield_internalid";
			if(year>2013)
			{
				customFieldKey="customfieldlist_customfield_scriptid";
			}
			dno7b6d.UGl<string> customFieldColumns=new dno7b6d.UGl<string>();
			string[] names=row.JS("*");
			for(int i=0;i<names.Length;i++)
			{
				string name=names[i];
				// Only single-valued fields are written here. _searchvalue is dropped from the
				// name first, so email_searchvalue is written as email.
				if(row.Jq(name)==1)
				{
					string value=row.JD(name);
					if(name.Contains("_searchvalue"))
					{
						name=name.Replace("_searchvalue","");
					}
					string alias=ap.Ia(columnAliases.E(name),name);
					output.ne(alias,value);
				}
				if(name.EndsWith(customFieldKey))
				{
					customFieldColumns.Add(name);
				}
			}
			// Fields matching searchRow_* are written again, under the alias looked up for
			// UvU.K(name,10).
			names=row.JS("searchRow_*");
			for(int i=0;i<names.Length;i++)
			{
				string name=names[i];
				string alias=ap.Ia(columnAliases.E(UvU.K(name,10)),UvU.K(name,10));
				string value=row.JD(name);
				output.ne(alias,value);
			}
			IEnumerator enumerator=customFieldColumns.GetEnumerator();
			try
			{
				while(enumerator.MoveNext())
				{
					string fieldColumn=(string)enumerator.Current;
					// prefix is the text before customfieldlist, for example basic_ for
					// basic_customfieldlist_customfield_scriptid. Each value i of that column
					// forms a field name such as basic_custentity5, and the value, internal id,
					// external id, type id and label at index i are written under it.
					string prefix=UvU.C(fieldColumn,0,fieldColumn.IndexOf("customfieldlist"));
					string columnPrefix=prefix;
					for(int i=0;i<row.Jq(fieldColumn);i++)
					{
						string fieldName=columnPrefix+row.tY(fieldColumn,i);
						string value=row.tY(prefix+"customfieldlist_customfield_value",i);
						// Each part prefers the customfield_value form and falls back to the
						// customfield_searchvalue form when the value form is null.
						if(value==null)
						{
							value=row.tY(prefix+"customfieldlist_customfield_searchvalue",i);
						}
						string fieldAlias=ap.Ia(columnAliases.E(fieldName),fieldName);
						output.ne(fieldAlias,value);
						string internalId=row.tY(prefix+"customfieldlist_customfield_value_internalid",i);
						if(internalId==null)
						{
							internalId=row.tY(prefix+"customfieldlist_customfield_searchvalue_internalid",i);
						}
						string internalIdAlias=ap.Ia(columnAliases.E(fieldName+"_internalid"),fieldName+"_internalid");
						output.ne(internalIdAlias,internalId);
						string externalId=row.tY(prefix+"customfieldlist_customfield_value_externalid",i);
						if(externalId==null)
						{
							externalId=row.tY(prefix+"customfieldlist_customfield_searchvalue_externalid",i);
						}
						string externalIdAlias=ap.Ia(columnAliases.E(fieldName+"_externalid"),fieldName+"_externalid");
						output.ne(externalIdAlias,externalId);
						string typeId=row.tY(prefix+"customfieldlist_customfield_value_typeid",i);
						if(typeId==null)
						{
							typeId=row.tY(prefix+"customfieldlist_customfield_searchvalue_typeid",i);
						}
						string typeIdAlias=ap.Ia(columnAliases.E(fieldName+"_typeid"),fieldName+"_typeid");
						output.ne(typeIdAlias,typeId);
						string customLabel=row.tY(prefix+"customfieldlist_customfield_customlabel",i);
						string customLabelAlias=ap.Ia(columnAliases.E(fieldName+"_customlabel"),fieldName+"_customlabel");
						output.ne(customLabelAlias,customLabel);
					}
				}
			}
			finally
			{
				IDisposable disposable=enumerator as IDisposable;
				if(disposable!=null)
				{
					disposable.Dispose();
				}
			}
			// A search-value internal id found on internalid or externalid is written under that
			// column's alias.
			if(!ap.uW(row.JD("internalid_searchvalue_internalid")))
			{
				string alias=ap.Ia(columnAliases.E("internalid"),"internalid");
				output.ne(alias,row.JD("internalid_searchvalue_internalid"));
			}
			if(!ap.uW(row.JD("externalid_searchvalue_internalid")))
			{
				string alias=ap.Ia(columnAliases.E("externalid"),"externalid");
				output.ne(alias,row.JD("externalid_searchvalue_internalid"));
			}
			// rows@next is set only when the row has both searchid and pageindex, joined by the
			// separator that Yq splits on.
			if(!ap.uW(row.JD("searchid"))&&!ap.uW(row.JD("pageindex")))
			{
				output.ne("rows@next",row.JD("searchid")+"|"+row.JD("pageindex"));
			}
		}
		public void gc(UHE e)
		{
			dhu.Add(e);
		}
	}
}
namespace dno220A
{
	internal class Bla : BMq,Gi
	{
		public string f="";
		public string j="";
		public string a="";
		public void gc(UHE e)
		{
			dhu.Add(e);
		}
	}
}
namespace dno220A
{
	/// <summary>
	/// Accepts only statement kind (yNW)1 and builds a budgetExchangeRateFilter from the
	/// statement's period and subsidiary ids. period defaults to 1, and each subsidiary element is
	/// left out when its id is not given.
	/// </summary>
	internal class BlD : BMq,Wl,Gi
	{
		public void Yq(dno220A.UJv e)
		{
			A(e);
			if(!(dhw.G()==(yNW)1))
			{
				throw BiU.A("500","Unsupported request: {0}.",dhw.i());
			}
			string period=dno7b6d.CR.dq(dhw.M().Ol(),"Period_InternalId");
			if(ap.uW(period))
			{
				period="1";
			}
			period=ap.Tj("        <platformCore:period internalId=\"{0}\"/>\r\n",period);
			string fromSubsidiary=dno7b6d.CR.dq(dhw.M().Ol(),"FromSubsidiary_InternalId");
			if(!ap.uW(fromSubsidiary))
			{
				fromSubsidiary=ap.Tj("        <platformCore:fromSubsidiary internalId=\"{0}\"/>\r\n",fromSubsidiary);
			}
			else
			{
				fromSubsidiary="";
			}
			string toSubsidiary=dno7b6d.CR.dq(dhw.M().Ol(),"ToSubsidiary_InternalId");
			if(!ap.uW(toSubsidiary))
			{
				toSubsidiary=ap.Tj("        <platformCore:toSubsidiary internalId=\"{0}\"/>\r\n",toSubsidiary);
			}
			else
			{
				toSubsidiary="";
			}
			string filters=ap.TY("      <budgetExchangeRateFilter>\r\n{0}{1}{2}      </budgetExchangeRateFilter>\r\n",
				period,fromSubsidiary,toSubsidiary);
			l.tg("filters",filters);
			dhu.Clear();
			X((Wl)new BoM(),e,l,(Gi)this);
		}
		public string gS()
		{
			string e="";
			return e;
		}
		/// <summary>
		/// Rows are written to q as they arrive rather than being buffered in dhu.
		/// </summary>
		public void gc(UHE e)
		{
			q.cz().ck(true);
			q.cz().cl(e.Fe());
			q.cz().cx(e.Fp());
			q.Fx();
		}
	}
}
namespace dno220A
{
	/// <summary>
	/// Fetches one page of a table's rows per call through BoK, and fixes percent and blank values
	/// in each row before writing it.
	/// </summary>
	internal class BlT : BMq,Wl,Gi
	{
		/// <summary>
		/// Read from rows@next, given to P, then incremented, so rows fetched for page 3 carry
		/// rows@next 4.
		/// </summary>
		private int pageIndex=0;
		/// <summary>
		/// Schema id of the last row whose column indexes were resolved; -1 forces resolution on
		/// the first row.
		/// </summary>
		private int lastSchemaId=-1;
		/// <summary>
		/// Once it is true, gc stops setting rows@next on later rows.
		/// </summary>
		private bool isLastPage=false;
		private Hy columns=null;
		private yXR<int> percentColumns=new yXR<int>();
		private yXR<int> blankColumns=new yXR<int>();
		public void Yq(dno220A.UJv e)
		{
			A(e);
			string tableName=dhw.M().V();
			columns=dno7b6d.CR.V((lM)dhv,tableName);
			string next=e.Jt("rows@next");
			if(!ap.uW(next))
			{
				pageIndex=ap.uI(next);
			}
			P(e,l,pageIndex);
			pageIndex++;
			for(int i=0;i<columns.y();i++)
			{
				yHR column=columns.s(i);
				// Aggregate columns, and columns whose localpath contains an opening parenthesis,
				// are added to l as elementname and elementpath pairs.
				if(ap.Ic(column.pm("other:isaggregate"),false)||ap.Ia(column.pm("other:localpath"),"").Contains("("))
				{
					l.tn("elementname",column.y());
					l.tn("elementpath",ap.Ia(column.pm("other:localpath"),""));
				}
			}
			U(dhv,l);
			// When ap.bd(ex) contains INVALID_PAGE_RANGE the exception is dropped and the call
			// returns with whatever rows were written; other To exceptions are rethrown.
			try
			{
				d(new BoK(),e,l,(Gi)this);
			}
			catch(dnoB6B7.To ex)
			{
				if(!ap.bd(ex).Contains("INVALID_PAGE_RANGE"))
				{
					throw ex;
				}
			}
		}
		public string gS()
		{
			string e="";
			return e;
		}
		public void gc(UHE e)
		{
			int index;
			// The percent and blank index sets are rebuilt only when the row's schema id differs
			// from the previous one.
			if(lastSchemaId!=((UGq)e.Fe()).P())
			{
				UGq columnMap=(UGq)e.Fe();
				percentColumns=new yXR<int>();
				blankColumns=new yXR<int>();
				index=-1;
				for(int i=0;i<columns.y();i++)
				{
					index=-1;
					yHR column=columns.s(i);
					if(!columnMap.ContainsKey(column.y().ToLower()))
					{
						string localPath=column.pm("other:localpath");
						if(!ap.uW(localPath))
						{
							// A column missing from the map is tried by its normalised localpath,
							// so Item/Price[0] becomes item.price0. A match is also passed to
							// columnMap.P under the column's lowercase name.
							localPath=localPath.Replace('/','.').Replace("[","").Replace("]","").ToLower();
							if(columnMap.ContainsKey(localPath))
							{
								index=(int)columnMap.b(localPath);
								columnMap.P(column.y().ToLower(),index);
							}
						}
					}
					else
					{
						index=(int)columnMap.b(column.y().ToLower());
					}
					// The percent check comes first, so a column that is both percent and of N() 5
					// or 6 is only trimmed.
					if(index!=-1&&ap.Ic(column.pm("other:ispercent"),false))
					{
						percentColumns.Add(index);
					}
					else if(index!=-1&&(column.N()==5||column.N()==6))
					{
						blankColumns.Add(index);
					}
				}
				lastSchemaId=columnMap.P();
			}
			dno7b6d.UGM values=(dno7b6d.UGM)e.Fp();
			dno7b6d.UGH<int> indexes=percentColumns.M();
			try
			{
				while(indexes.MoveNext())
				{
					index=indexes.Current;
					if(values.C()>index)
					{
						object value=values.E(index);
						// Non-empty strings in percent columns lose their last character; for
						// example, 12.5% becomes 12.5.
						if(value is string&&((string)value).Length>0)
						{
							values.tH(index,((string)value).Substring(0,((string)value).Length-1));
						}
					}
				}
			}
			finally
			{
				if(indexes!=null)
				{
					((System.IDisposable)indexes).Dispose();
				}
			}
			indexes=blankColumns.M();
			try
			{
				while(indexes.MoveNext())
				{
					index=indexes.Current;
					if(values.C()>index)
					{
						object value=values.E(index);
						// A single space in these columns becomes an empty string; other values
						// are left alone.
						if(value is string&&((string)value).Equals(" "))
						{
							values.tH(index,"");
						}
					}
				}
			}
			finally
			{
				if(indexes!=null)
				{
					((System.IDisposable)indexes).Dispose();
				}
			}
			// isLastPage is recomputed from the row's islast value, with its current value passed
			// as the second argument.
			isLastPage=ap.Ic(e.JD("islast"),isLastPage);
			if(!isLastPage)
			{
				e.tg("rows@next",string.Concat(pageIndex));
			}
			q.cz().ck(true);
			q.cz().cl(e.Fe());
			q.cz().cx(e.Fp());
			q.Fx();
		}
	}
}
