using System;
using System.Windows.Forms;

namespace dpp150e
{
	/// <summary>
	/// This class handles the select statement.
	/// </summary>
	internal class gBM : gBa, Mn,  Yt, MR
	{
		gKK iTables = new gKK();
		MW xmlDocument = null;

		gKW iColumnsTable = new gKW();
		gKW iTableTypes = new gKW();
		gKW iNodes = new gKW();
		gKW iLines = new gKW();

		gaf sLines = new gaf();

		bool hasLines = false;
		bool capTypeTable = false;
		string iTableName = "";
		string xmlError = "";
		string subid = "";
		string lLinesPath = "";
		string lKeyFilter = "";

		/// <summary>
		/// Queries the records, summaries or line records for the criteria
		/// and builds the result rows.
		/// </summary>
		/// <param name="criteria">Current Criteria</param>
		public void XA(belmeVan criteria)
		{
			base.O(criteria);
			bool summaryOnly = gta.cD(base.f.ro("summaryOnly"),false);
			bool iMap = gta.cD(base.f.ro("issummaries"),false);
			// Without a sub key, summaries are queried only when no select_summary criteria is
			// given; with a sub key, any select_summary_subid value turns summaries off.
			if(gta.AM(criteria.rX("subkey")))
			{
				if(iMap && !gta.AM(ccz.ro("select_summary")))
				{
					iMap = false;
				}
			}
			else
			{
				if(!gta.AM(ccz.ro("select_summary_subid")))
				{
					iMap = false;
				}
			}

			bool parseLinesTable = gta.cD(base.f.ro("issaleslines"),false);
			bool isJoin = gta.cD(ccz.ro("isJoin"),false);
			bool isGroupBy = !gta.AM(ccz.ro("GroupBy"));
			bool isOrderBy = !gta.AM(ccz.ro("OrderBy"));

			// The web service has no way to express these clauses, so they are rejected before any
			// query runs.
			if(isJoin || isGroupBy || isOrderBy)
				throw new gtO("GROUP BY, ORDER BY, and JOIN are not supported for Dynamics GP.");

			iTables.Clear();
			// Loads the column map for S: GP item name to column name, and GP item name to GP
			// type.
			gIa[] tMap = O(S);
			x(tMap, iColumnsTable, iTableTypes);	

			// Execute the query
			iTables.Clear();
			if(iMap || summaryOnly)
			{
				// Use the criteria in the requested order to query the summaries
				string criteria_order = base.f.ro("criteriaorder");
					
				// The criteria text is picked by the requested order, for example criteriaorder
				// "2" reads "criteria_2".
				base.f.CX("criteria", ccz.ro("criteria_" + criteria_order));
				((gSI)criteria).Qr(new gYz(),base.f,this);

				parseXml();
			}
			else if(parseLinesTable)
			{		
				// The element name of a single line is the table name minus its last character.
				lLinesPath = gaq.O(S, 0, S.Length - 1);
				string id = ccz.ro("select_id");

                // Line tables can only be read through their parent document, so its id is
                // required.
                if (gta.AM(id))
                    throw new gtO("The document Id must be supplied when querying line tables.");

				if(!gta.AM(criteria.rX("subkey")))
					subid = ccz.ro("select_subid");
				
				// We are going to return data based on a parent/child relationship
				// the table name will then contain Lines like PM10000Lines
				base.f.CX("id", id);
				((gSI)criteria).Qr(new gYc(),base.f,this);
		
				// Parse the line records of the parent record
				HandleLines(); 

			}
			else
			{
				// We are going to return the inputs for a specific record.
				base.f.CX("id", ccz.ro("select_id"));

				// Since we have an option of the subid, we have to handle it separtely.
				if(!gta.AM(criteria.rX("subkey")))
				{
					subid = ccz.ro("select_subid");

					if (gta.AM(subid))
						throw new gtO("The column " + criteria.rX("subkey") + " must be specified.");

					base.f.CX("subid", subid);
				}

				((gSI)criteria).Qr(new gYc(),base.f,this);

				parseXml();
			}
		}

		private void HandleLines()
		{
			gSe responseXML = (gSe)iTables.F(0);
			string xml = responseXML.b("gp:response");

			// Guards against an empty response before parsing, which would otherwise yield no rows
			// without any error.
			if(gta.AM(xml))
				throw new gtO("The response of the table " + S + " is empty or null.");

			xmlDocument = new MW(this);
			xmlDocument.L(false);
			xmlDocument.Lo(xml);
					
			// Errors caught in the parser callbacks are raised here once parsing ends.
			if (!gta.AM(xmlError))
				throw new gtO(xmlError);
		}
		
		private void parseXml()
		{
			for(int i=0;i < iTables.u();i++)
			{
				gSe tr = (gSe)iTables.F(i);
				gKK names = tr.j("gp:*");
				for(int j=0; j < names.u();j++)
				{
					string key = names.F(j).ToString();
					// Only response elements that map to a known column are copied; the rest are
					// ignored.
					if(this.iColumnsTable.ContainsKey(key))
					{
						string val = tr.b(key);

						// The Key String
						string columnName = iColumnsTable.p(key).ToString();
						string type = iTableTypes.p(key).ToString();
						// A column of type "Lines" holds nested line XML, which is rebuilt into a
						// lines table string.
						if(type.Equals("Lines"))
						{
							// A value was queried that was a lines keys value
							// therefore, we need to get the contents of that Lines record.
							HandleLinesFix(columnName,val);
						}
						else if( gaq.W(columnName,"CreditLimitType") && val.Equals("CreditLimitSpecialAmount"))
						{
							// Use the value of the special amount element instead.
							val = tr.b("gp:creditlimit_item");
							p.Vn(columnName,val);
						}
						else if( gaq.W(columnName,"MaximumWriteoffType") && val.Equals("MaximumWriteoffSpecialAmount"))
						{
							// Use the value of the special amount element instead.
							val = tr.b("gp:maximumwriteoff_item");
							p.Vn(columnName,val);
						}
						else
						{
							p.Vn(columnName,val);
						}
					}
				}
				// One result row is emitted per response table.
				p.Do();
			}
		}

		private void HandleLinesFix(string nodeName,string XmlDoc)
		{
			string tableName = S;
			// From here on the parser callbacks write into sLines instead of the result row.
			lLinesPath = S + "Line";
			hasLines	= true;
			gIa[] columns = O(tableName + "Lines");
			
			//  Add all of the columns to the correct hashtables.
			x(columns, iNodes, this.iLines);	
					
			// The rebuilt lines are wrapped in an element named S plus "Lines", with one Row
			// element per line.
			sLines = new gaf();
			sLines.IP("<").IP(tableName + "Lines").IP(">");		

			xmlDocument= new MW(this);
			xmlDocument.L(false);
			xmlDocument.Lo(XmlDoc);

			sLines.IP("</").IP(tableName + "Lines").IP(">");		
			// The column gets the whole of sLines, which holds only this lines value.
			p.Vn(nodeName,sLines.ToString());
		}

		/// <summary>
		/// Queries the GP Server for a specific table.
		/// </summary>
		private gIa[] O(string tableName)
		{
			gIa tableInputs = p.Dk();
			tableInputs.CX("connectionobject", gBK.y(p));
			tableInputs.CX("query:table", tableName);
			// Column metadata for the table comes back as rows, one per column.
			gIa[] kTableData = ((gSI)p).Vk(new Mv(),tableInputs);
			return kTableData;
		}

		public void Xo(gIa gpRowSet)
		{
			gSe iTable =((gId)gpRowSet).S();
			iTables.Add(iTable);
		}	

		public string CJ()
		{
			string iCode = "";
			return iCode;
		}		

		private void x(gIa[] columns, gKW names,  gKW tableType)
		{
			for(int i=0; i < columns.Length;i++)
			{
				gSe column =((gId)columns[i]).S();
				string cName = column.b("columnname");
				string gpName = column.b("other:gpitem");
				string gpType = column.b("other:gptype");

				// Falls back to the column name when no GP item is mapped, and lower-cases it so
				// lookups ignore case; keys are prefixed "gp:".
				if(gta.AM(gpName))
					gpName = cName;

				if(gta.AM(gpType))
					gpType = "";

				gpName = gpName.ToLower();
				names.K("gp:" + gpName, cName);
				tableType.K("gp:" + gpName,gpType);
			}
		}
		
		/// <summary>
		/// This function sets the column value of the current row from the element text.
		/// </summary>
		public void Xr(byte[] value)
		{
			try
			{
				if(capTypeTable)
				{
					string columnValue = gta.AX(gta.cQ(value, "utf-8"));
					// The key is the path of nested element names joined by "_", for example Key
					// then Id gives "gp:key_id".
					string qname = "gp:" + iTableName.ToLower();
					if(hasLines)
					{
						if(iNodes.ContainsKey(qname))
						{
							string elem = iNodes.p(qname).ToString();
							sLines.IP("<").IP(elem).IP(">");
							sLines.IP(columnValue);
							sLines.IP("</").IP(elem).IP(">");
						}
					}
					else
					{
						if(this.iColumnsTable.ContainsKey(qname))
						{
							// The line sequence number is kept so the row can be matched against
							// the requested sub id at the row's end.
							if(qname.EndsWith("sequencenumber"))
							{
								lKeyFilter = columnValue;
							}
							string columnName = this.iColumnsTable.p(qname).ToString();
							p.Vn(columnName,columnValue);
						}
					}
				}
			}
			catch (System.Exception e)
			{
				// The last error replaces any earlier one and is thrown after parsing.
				xmlError = gta.EA(e);
			}
		}


		public void f(string namespaceURI, string localName, string qName, bool completed)
		{
			try
			{
				if (completed)
					return;

				if (localName.Equals(lLinesPath))
				{
					capTypeTable = true;
					if(hasLines)
					{
						sLines.IP("<Row>");
					}
				}
				else if (capTypeTable && !lLinesPath.Equals(localName))
				{
					// Tracks the element path inside a row so nested fields map to names joined by
					// "_".
					if (iTableName.Equals(""))
						iTableName = localName;
					else
						iTableName = iTableName + "_" + localName;

					int colLen = xmlDocument.q();
					for(int j = 0; j < colLen; j++)
					{

						string parentName = xmlDocument.d(j);
						string parentValue = xmlDocument.N(j);

						// Attribute values keep only the text after the first colon, for example a
						// prefixed type value "a:Item" becomes "Item".
						int found = parentValue.IndexOf(":");
						if (found != -1)
						{
							parentValue = gaq.i(parentValue,found+1);
						}

						// Attributes map as the element path plus the attribute name, for example
						// "gp:key_type".
						string qname = "gp:" + (iTableName + "_" + parentName).ToLower();
						if(this.hasLines)
						{
							if(iNodes.ContainsKey(qname))
							{
								string elem = iNodes.p(qname).ToString();
								sLines.IP("<").IP(elem).IP(">");
								sLines.IP(parentValue);
								sLines.IP("</").IP(elem).IP(">");
							}
						}
						else
						{
							if(this.iColumnsTable.ContainsKey(qname))
							{
								string columnName = this.iColumnsTable.p(qname).ToString();
								p.Vn(columnName,parentValue);
							}
						}
					}
				}
			}
			catch (System.Exception e)
			{
				xmlError = gta.EA(e);
			}
		}

		public void H(string namespaceURI, string localName, string qName, bool completed) 
		{
			if (completed)
				return;

			try
			{
				if(capTypeTable)
				{
					if(localName.Equals(lLinesPath))
					{
						capTypeTable = false;
						if(this.hasLines)
						{ 
							sLines.IP("</Row>");
						}
						else
						{
							if(gta.AM(subid))
							{
								p.Do();
							}
							else if(subid.Equals(lKeyFilter))
							{
								p.Do();
							}
							else
							{
								p.DE().rt("*");
							}
						}
					}
					else
					{
						// Closing an element removes its name from the path so the next sibling
						// starts from the parent.
						if(iTableName.Equals(localName))
						{
							iTableName = "";			
						}
						else if(iTableName.EndsWith("_" + localName, StringComparison.Ordinal))
						{
							iTableName = iTableName.Substring(0, iTableName.Length - localName.Length - 1);
						}
					}
				}
			}
			catch (System.Exception e)
			{
				xmlError = gta.EA(e);
			}
		}

		//Empty Methods
		public void XI(string document){}
		
		
		public void Qz(string name, string key){}
	
		
		public void XJ(string key_value){}
		
		
		public void Qw(int level,  string tag){}
				
		public void QG(string qName, string[] att) { }

		public void Xs(string new_val){}
	
		public void Xn(string key_value){}


		public void XE(string mode){}
	
		
		public void Ql(string qName, string property){}

		
	}
}
