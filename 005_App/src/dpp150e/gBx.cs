/*
 * Updates a record by fetching its current XML, replacing the parts named in the update mapping,
 * and submitting the merged record with gBI. K first loads the table's column definitions into
 * iColumnsTables through Xo, and paOrder uses their order to place parts the current record lacks.
 * For a lines table, the chosen line is found by its LineSequenceNumber, its entries are merged,
 * and SaveLines rebuilds a:Lines with a {0} slot for that line. UpdateXml swaps matching parts for
 * numbered placeholders {n} whose texts are gathered in a list in the same order, and gta.cP then
 * receives that list.
 */
using System;

namespace dpp150e
{
	/// <summary>
	/// This class updates a record based on the incoming data from a gpRowSet.
	/// </summary>
	internal class gBx : gBa, Mn,  Yt
	{
		/// <summary>
		/// Column definition rows from K, in the order received; paOrder returns indexes into this
		/// list.
		/// </summary>
		gKK iColumnsTables = new gKK();

		public string CJ()
		{
			string iCode = "";
			return iCode;
		}
		
		/// <summary>
		/// Fetches the current record, merges the updated values into it
		/// and submits the record.
		/// </summary>
		/// <param name="criteria">Current Criteria</param>
		public void XA(belmeVan criteria)
		{
			O(criteria);

			// Fills iColumnsTables, which paOrder reads during UpdateXml later in this method.
			K();

            bool parseLinesTable = gta.cD(f.ro("issaleslines"), false);
            string updateMap = ccz.ro("update_map");
            string linesKeyXml = "";
            string subid = "";
            string parent_xpath;
			
            parent_xpath = criteria.rX("gpobject");
            string updateRecord;
            if (parseLinesTable)
            {
                linesKeyXml = ccz.ro("update_lineid");

                updateRecord = ccz.ro("update_linerecord");
                f.CX("id", ccz.ro("update_lineskey"));
            }
            else
            {
                updateRecord = ccz.ro("update_record");
                f.CX("id", ccz.ro("update_id"));

                // Since we have an option of the subid, we have to handle it separtely.
                if (!gta.AM(criteria.rX("subkey")))
                {
                    subid = ccz.ro("update_subid");
                    if (gta.AM(subid))
                        throw new gtO("The column " + criteria.rX("subkey") + " must be specified.");

                    f.CX("subid", subid);
                }
            }
            f.CX("responseonly", "true");
            // The current record is fetched first, so only the mapped parts change and everything
            // else is sent back as it was read.
            gIa[] iRow = ((gSI)criteria).Vk(new gYc(), f);

            string rawXml = iRow[0].ro("gp:response");
            gKa<string> xmlNodes = new gKa<string>();
            gKa<string> xmlNodronlyInputs = new gKa<string>();
            MW doc = new MW();
            doc.L(true);
            doc.Lo(rawXml);

            // For a gpobject of Customer this is
            // /GetCustomerByKeyResponse/GetCustomerByKeyResult/; one string per child index under
            // this path is collected into xmlNodes.
            string xpath = "/Get" + parent_xpath + "ByKeyResponse/Get" + parent_xpath + "ByKeyResult/";
            doc.LC(xpath);
            for (int i = 0; i < doc.S(); i++)
            {
                doc.LC(xpath + doc.Z(i));
                xmlNodes.Add(doc.p());
                doc.LC(xpath);
            }

            // Get the lines that are to be updated and give
            // the "id" of the lines item that is being updated
            int[] thisLine = { -1 };
            if (parseLinesTable)
            {
                // thisLine is a one-element array so the helper can report the 1-based position of
                // the matched line; it stays -1 when nothing matches.
                FindLinesUpdateNode(doc, xpath, linesKeyXml, thisLine, xmlNodronlyInputs);

                if (xmlNodronlyInputs.O() == 0 || -1 == thisLine[0])
                    throw new gtO("The line item to update, " + linesKeyXml + ", could not be found.");
            }

            // Get a list of the readonly columns.
            gLI names = new gLI(criteria);
            names.R(null, new gKB<string>(), true);
            names.N(updateMap);
            // Only the first row of virtuals is read, and only when there is at least one.
            gKB<gIa> virtuals = names.q();

            gKa<string> readonlyCols = new gKa<string>();
            if (virtuals.g() > 0)
            {
                string[] columns = virtuals.S(0).Dm();
                foreach (string column in columns)
                {
                    // The first piece gaq.M returns for a column name and '_' is kept once per
                    // distinct value; these names drive UpdateXml.
                    string[] tableName = gaq.M(column, "_");
                    string table = tableName[0];
                    if (!readonlyCols.Contains(table))
                        readonlyCols.Add(table);
                }
            }

            // Update the xml with the input xmls
            gKa<string> removeTables = new gKa<string>();
            string result;
            if (parseLinesTable)
            {
                result = UpdateXml(xmlNodronlyInputs, readonlyCols, updateRecord, removeTables);
                // For lines, the merged entries of the one line are filled into their placeholders
                // first.
                result = gta.cP(result, removeTables.ToArray(typeof(string)) as string[]);

                string resultString = SaveLines(doc, xpath, xmlNodes, thisLine[0]);

                // The rebuilt record from SaveLines carries a {0} slot for the updated line, and
                // the merged line text is passed alongside it.
                result = gta.cP(resultString, new string[] { result });
            }
            else
            {
                result = UpdateXml(xmlNodes, readonlyCols, updateRecord, removeTables);
                result = gta.cP(result, removeTables.ToArray(typeof(string)) as string[]);
            }

            // Execute the query
            if (gta.AM(criteria.rX("createobject")))
                f.CX("record", String.Format(gBa.y, parent_xpath, result));
            else
                f.CX("record", String.Format(gBa.y, criteria.rX("createobject"), result));

            ((gSI)criteria).Qr(new gBI(), f, this);
		}

        /// <summary>
        /// Scans the a:Lines entries in order, reading each one's a:Key/a:LineSequenceNumber
        /// through the 1-based positional index [i+1]. At the first value gaq.W accepts against
        /// lineKey, it records i+1 in lineNodeToUpdate[0], collects that line's child entries into
        /// lineXmlStrings and stops.
        /// </summary>
        private void FindLinesUpdateNode(MW xmlDoc,
                                         string xPath,
                                         string lineKey,
                                         int[] lineNodeToUpdate,  // This is an OUT PARAMETER!!
                                         gKa<string> lineXmlStrings)
		{
			string parentTableName = "a:" + S;
			int    totalNodes;
			string readValueOfLineID;
			
			
			// A table name ending in Lines loses its last character, so a:OrderLines becomes
			// a:OrderLine, the element name of one line.
			if (parentTableName.EndsWith("Lines"))
				parentTableName = gaq.O(parentTableName, 0, parentTableName.Length - 1);

			xmlDoc.LC(xPath + "a:Lines/");
			for(int i = 0; i < xmlDoc.S(); i++) 
			{
				xmlDoc.LC(xPath + "a:Lines/" + parentTableName + "[" + (i+1) + "]/a:Key/a:LineSequenceNumber/");
				readValueOfLineID = xmlDoc.i();
				xmlDoc.LC(xPath + "a:Lines/");
				// Lines without a sequence number are skipped.
				if (!gta.AM(readValueOfLineID) )
				{
					// The line contained a value we want
					if( gaq.W(readValueOfLineID,lineKey))
					{
						xmlDoc.LC(xPath + "a:Lines/" + parentTableName + "[" + (i+1) + "]/");
                        lineNodeToUpdate[0] = i + 1;

						for(totalNodes = 0; totalNodes < xmlDoc.S(); totalNodes++) 
						{
                            xmlDoc.LC(xPath + "a:Lines/" + parentTableName + "[" + (i + 1) + "]/" + xmlDoc.Z(totalNodes) + "/");
							lineXmlStrings.W(xmlDoc.p());
                            xmlDoc.LC(xPath + "a:Lines/" + parentTableName + "[" + (i + 1) + "]/");
						}
						break;
					}
				}
			}
		}

        /// <summary>
        /// Copies the record's top-level entries with a:Lines regenerated: every line is copied
        /// except the one at position nodeId, which becomes an element holding only {0} for the
        /// caller to fill. Empty entries are dropped, and any entry starting with &lt;a:Lines, in
        /// any case, is replaced by the rebuilt lines.
        /// </summary>
        private string SaveLines(MW xmlDoc, string xPath, gKa<string> xmlModifiedNodes, int nodeId)
        {
            string parentTableName = "a:" + S;
            gaf linesTableString = new gaf();

            if (parentTableName.EndsWith("Lines"))
                parentTableName = gaq.O(parentTableName, 0, parentTableName.Length - 1);

            xmlDoc.LC(xPath + "a:Lines/");
            for (int i = 0; i < xmlDoc.S(); i++)
            {
                xmlDoc.LC(xPath + "a:Lines/" + xmlDoc.Z(i) + "[" + (i + 1) + "]/");
                if (i + 1 == nodeId)
                {
                    linesTableString.IP("<" + parentTableName + ">{0}</" + parentTableName + ">");
                }
                else
                {
                    linesTableString.IP(xmlDoc.p());
                }
                xmlDoc.LC(xPath + "a:Lines/");

            }

            gaf final = new gaf();
            foreach (string s in xmlModifiedNodes)
            {
                if (!gta.AM(s))
                {
                    if (s.ToLower().StartsWith("<a:Lines".ToLower()))
                    {
                        final.IP("<a:Lines>" + linesTableString.ToString() + "</a:Lines>");
                    }
                    else
                    {
                        final.IP(s);
                    }
                }
            }

            string t = final.ToString();

            return t;
        }

		/// <summary>
		/// Requests the column definitions of table S with Mv, passing this object so each returned
		/// row arrives in Xo.
		/// </summary>
		private void K()
		{
			gIa tableInputs = p.Dk();
			tableInputs.CX("connectionobject", gBK.y(p));
			tableInputs.CX("query:table", S);
			((gSI)p).Qr(new Mv(),tableInputs,this);
		}

		/// <summary>
		/// For each name in iStrLst, if updateRecord holds that element, an entry of res starting
		/// with &lt;a: plus the name (ignoring case) gets a placeholder {n}. If no entry starts
		/// that way and the element's column is writable, the placeholder goes after the last entry
		/// ranking lower in column order, or at the end. Each replacement text is added to
		/// appenedOrder as its placeholder is made, so {0}, {1}, ... match positions 0, 1, ... of
		/// that list. The result is res joined in order.
		/// </summary>
		private string UpdateXml(gKa<string> res, gKa<string> iStrLst, string updateRecord, gKa<string> appenedOrder)
		{
			gaf workingResult = new  gaf();
			gKe<string, string> table2Alpha = new gKe<string, string>();
			// Starts at -1 so the first placeholder made is {0}.
			int ordCount = -1;
			foreach(string s in iStrLst)
			{
				bool found = false;
                foreach (string resItem in res)
                {
                    if (resItem.ToLower().StartsWith("<a:" + s.ToLower()))
                    {
                        found = true;
                        string replace = fetchParseCollection("a:" + s.ToLower(), updateRecord);
                        if (!gta.AM(replace))
                        {
                            int index = res.IndexOf(resItem);
                            string key = "{" + ++ordCount + "}";
                            table2Alpha.W(key, s);
                            res.M(key, index);
                            appenedOrder.W(replace);
                        }
                        // Only the first entry matching the name is considered.
                        break;
                    }
                }
				
				// We don't want repeat the same table in the xml twice.
				if (!found)
				{
					int sOrder		= paOrder(s);
					string previous = null;
					if (sOrder > -1)
					{
						// Find the next lower element.
						foreach(string r in res)
						{
							string searchS;
							// Placeholder entries are mapped back to the name stored in
							// table2Alpha when they were made, so they still rank by column order.
							if (r.StartsWith("{"))
							{
								searchS = table2Alpha.p(r.Substring(0, r.IndexOf("}")+1));
							}
							else
							{
								// For an entry such as <a:Address>..., this yields a:Address,
								// which paOrder then strips to address.
								searchS = r.Substring(1, r.IndexOf(">")-1);
							}
							
							int order = paOrder(searchS);
							// previous ends as the last such entry in res order, not the one with
							// the highest rank below s.
							if ( order != -1 && sOrder > order)
							{
								previous = r;
							}
						}

						string repl = fetchParseCollection("a:" + s.ToLower(), updateRecord);
                        if (!gta.AM(repl))
                        {
                            string key = "{" + ++ordCount + "}";
                            table2Alpha.W(key, s);
                            if (gta.AM(previous))
                            {
                                res.W(key);
                                appenedOrder.W(repl);
                            }
                            else
                            {
                                res.R(key, res.IndexOf(previous) + 1);
                                appenedOrder.W(repl);
                            }
                        }
					}
				}
			}
			
			// One pass
			foreach(string x in res)
			{
				workingResult.IP(x);
			}

			string mergedResult = workingResult.ToString();
			
			return mergedResult;

		} 

		/// <summary>
		/// Returns the index in iColumnsTables of the first column whose gpitem (or column name
		/// when gpitem is empty), lowercased, gaq.W accepts against s or starts with s plus '_'. It
		/// returns -1 for an empty s, for no match, or for a first match flagged isreadonly, so
		/// such elements are never inserted.
		/// </summary>
		private int paOrder(string s)
		{
			if (gta.AM(s))
				return -1;
			if (s.StartsWith("a:"))
			{
				// Every occurrence of a: is removed, not only the prefix.
				s	= s.Replace("a:", "");
			}
			s = s.ToLower();
			
			for (int i = 0; i < iColumnsTables.u(); i++)
			{
				gIa column = (gIa)iColumnsTables.F(i);
				string gpName = column.ro("other:gpitem");
				if (gta.AM(gpName))
					gpName = (string)column.ro("columnname");

                gpName = gpName.ToLower();

				if (gaq.W(gpName,s) || gpName.StartsWith(s+"_") )
				{
					// We don't want to update any readonly columns.
					if (gta.cD(column.ro("isreadonly"),false))
						return -1;

					else
						return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Finds the element tag in source, ignoring case, and returns it from its start tag
		/// through its closing tag. The text is cut from the original source, so its case is kept;
		/// an empty string comes back when either tag is absent.
		/// </summary>
		private string fetchParseCollection(string tag, string source)
		{
			if (!tag.StartsWith("a:"))
			{
				tag = "a:" + tag;
			}

			tag = tag.ToLower();
			string datasource = source.ToLower();

			if (datasource.IndexOf(tag) != -1)
			{
				int start = datasource.IndexOf("<" + tag);
				int end   = datasource.IndexOf("</" + tag + ">");

				if (start == -1 || end == -1)  //we didn't find the element
					return "";

				// The extra 3 covers '</' and '>': for a:address (9 characters) with its closing
				// tag at 20, the end index is 32, just past </a:address>.
				return gaq.O(source, start, end + tag.Length + 3);

			}
			else 
			{
				return "";
			}
		}

		/// <summary>
		/// Called once per column row from the query started in K.
		/// </summary>
		public void Xo(gIa gpRowSet)
		{
			iColumnsTables.Add(gpRowSet);
		}
	}
}
