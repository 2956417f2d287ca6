/*
 * Builds requests for a remote data service and turns its failures into exceptions. K puts a new
 * XRZ in o, u sends a request through o, and r, D and H pull the status and the fault text out of
 * a failed response. c and y turn the includecolumns input and the indexed property, propertyvalue
 * and propertytype inputs into a tree of XRH keys, merge the trees with MergeKeys and print the
 * result as indented XML with RenderKeys. c starts from the keys of an existing XYq document,
 * while y builds only from the inputs. The static strings hold input description markup.
 */
using System;



using System.Runtime.CompilerServices;
using System.Threading;

using EvdeFen.Remoting;
using EvdeFen.Data;

namespace rno150J {
	class XRU {
	 	
		/// <summary>
		/// Every named input this class reads comes through d (Bg, BU, ne), so d must be assigned
		/// before K, c or y runs.
		/// </summary>
		protected internal XqY d;
	 	
		/// <summary>
		/// Both branches put a new XRZ built from d into o. With sessioninit true, token and
		/// secret_key are also checked, and XUW is thrown if XUG.DB is true for either. o is
		/// assigned before that check, so it is replaced even when the exception follows.
		/// </summary>
		protected internal void K(bool sessioninit)
		{
			if (sessioninit)
			{
				string token = d.Bg("token");
				string secretKey = d.Bg("secret_key");
				
				o = new XRZ (d);
				if (XUG.DB(token) || XUG.DB(secretKey))
					throw new XUW ("A token/secret_key must be specified.");
			}
			else
				o = new XRZ (d);
		}
		
		/// <summary>
		/// This method never returns; it always throws XeW. The message is "status code: " plus H's
		/// result, and when the body from i() is non-null and XUG.DB is false for it, D's fault
		/// text is appended.
		/// </summary>
		protected internal void r(XYH resp)
		{
			string errorcontent = "";
			
			if (resp.i() != null)
			{
				String content = (resp.i());
				if (!XUG.DB(content))
					errorcontent = " - error message: " + D(content);
			}
			
			throw new XeW("quickbooks:http_status", "status code: " + H(resp) + errorcontent);
		}
				
		/// <summary>
		/// The body is loaded into a vX. Message is read first and Detail second, so when both are
		/// present Detail wins. Any exception, such as a body that is not XML, is swallowed and ""
		/// is returned, so callers must read "" as "no message".
		/// </summary>
		protected internal string D(string g)
		{
			string errorcontent = "";
			try
			{
				vX xmlRecv = new vX();
				xmlRecv.v(null);
				xmlRecv.T(true);
				xmlRecv.l(true);
			
				xmlRecv.vM(g);
				
				if (xmlRecv.vv("/IntuitResponse/Fault/Error/Message"))
				{
					
					xmlRecv.Q("/IntuitResponse/Fault/Error/Message");
					errorcontent = xmlRecv.X();
				}
			
				if (xmlRecv.vv("/IntuitResponse/Fault/Error/Detail"))
				{
					xmlRecv.Q("/IntuitResponse/Fault/Error/Detail");
					errorcontent = xmlRecv.X();
				}
			}
			catch(Exception)
			{
				//Do nothing - just in case
			}
			return errorcontent;
		}

		/// <summary>
		/// The first G() result is skipped and the second is converted by XUG.DM. Any failure,
		/// including a null header text, leaves 0, so an error may read "status code: 0".
		/// </summary>
		protected internal int H(XYH resp)
		{
			string strheader = resp.y();
			int code = 0;
			try
			{
				XFq reader = new XFq (strheader);
				reader.G();
				code = XUG.DM(reader.G());
			}
			catch (Exception)
			{
				
			}
			
			return code;
		}
		
		/// <summary>
		/// Reports whether w names one of the aggregates listed in I. The text from the first '#'
		/// onward is cut off first, but only when the '#' is past index 0, so "#1" is never cut and
		/// never matches. The comparison is exact and case-sensitive: "Line" matches, "line" does
		/// not.
		/// </summary>
		protected internal bool u(string w)
		{
			if (w.IndexOf("#") > 0)
				w = XFY.E(w, 0, w.IndexOf("#"));
			
			bool containssqlaggregate = false;
			string[] sqlaggregates = XFY.u(I, ",");
			
			for (int i = 0; i < sqlaggregates.Length; i++)
			{
				if (w.Equals(sqlaggregates[i]))
				{ 
					containssqlaggregate = true;
					break;
				}
			}
			
			return containssqlaggregate;
		}
		
		/// <summary>
		/// Expands an aggregate name into its flat column names, each with prefix in front.
		/// Example: value "Email" with prefix "Bill_" gives
		/// "Bill_Email_Id,Bill_Email_Address,Bill_Email_DateLastVerified,Bill_Email_Default,Bill_Email_Tag".
		/// Names not handled below return "".
		/// </summary>
		protected internal string r(string entity, string value, string prefix)
		{
			string val = "";
			if (value.Equals("Address"))
					val = prefix + "Address_Id,"
							+ prefix + "Address_Line1,"
							+ prefix + "Address_Line2,"
							+ prefix + "Address_Line3,"
							+ prefix + "Address_Line4,"
							+ prefix + "Address_Line5,"
							+ prefix + "Address_City,"
							+ prefix + "Address_Country,"
							+ prefix + "Address_CountryCode,"
							+ prefix + "Address_CountrySubDivisionCode,"
							+ prefix + "Address_PostalCode,"
							+ prefix + "Address_PostalCodeSuffix,"
							+ prefix + "Address_GeoCode,"
							+ prefix + "Address_DateLastVerified,"
							+ prefix + "Address_Default,"
							+ prefix + "Address_Tag";
			else if (value.Equals("CustomField"))
					val = prefix + "CustomField_DefinitionId," +
						  prefix + "CustomField_Name";
			else if (value.Equals("Email"))
					val = prefix + "Email_Id,"
							+ prefix + "Email_Address,"
							+ prefix + "Email_DateLastVerified,"
							+ prefix + "Email_Default,"
							+ prefix + "Email_Tag";
			else if (value.Equals("Phone"))
					val = prefix + "Phone_Id,"
							+ prefix + "Phone_DeviceType,"
							+ prefix + "Phone_CountryCode,"
							+ prefix + "Phone_AreaCode,"
							+ prefix + "Phone_ExchangeCode,"
							+ prefix + "Phone_Extension,"
							+ prefix + "Phone_FreeFormNumber,"
							+ prefix + "Phone_PIN,"
							+ prefix + "Phone_DateLastVerified,"
							+ prefix + "Phone_Default,"
							+ prefix + "Phone_Tag";
			else if (value.Equals("Offering"))
					val = prefix + "Offering_OfferingId,"
							+ prefix + "Offering_OfferingName,"
							+ prefix + "Offering_ActivationDate,"
							+ prefix + "Offering_TrialExpiryDate,"
							+ prefix + "Offering_CancelationDate,"
							+ prefix + "Offering_Seats,"
							+ prefix + "Offering_SeatType";
			else if (value.Equals("TaxLine"))
					val = prefix + "TaxLine_Id,"
							+ prefix + "TaxLine_LineNum,"
							+ prefix + "TaxLine_Description,"
							+ prefix + "TaxLine_Amount,"
							+ prefix + "TaxLine_DetailType,"
							+ prefix + "TaxLine_CustomField_DefinitionId,"
							+ prefix + "TaxLine_CustomField_Name,"
							+ prefix + "TaxLine_TaxLineDetail_TaxRateRef,"
							+ prefix + "TaxLine_TaxLineDetail_PercentBased,"
							+ prefix + "TaxLine_TaxLineDetail_TaxPercent,"
							+ prefix + "TaxLine_TaxLineDetail_TaxInclusiveAmount,"
							+ prefix + "TaxLine_TaxLineDetail_OverrideDeltaAmount,"
							+ prefix + "TaxLine_TaxLineDetail_NetAmountTaxable";
			else if (value.Equals("WebSite"))
					val = prefix + "WebSite_Id,"
							+ prefix + "WebSite_URI,"
							+ prefix + "WebSite_DateLastVerified,"
							+ prefix + "WebSite_Default,"
							+ prefix + "WebSite_Tag";
			return val;
		}
		 
		/// <summary>
		/// Copies the u children recursively, so merging into the copy leaves aggregate unchanged.
		/// The j list is not copied here.
		/// </summary>
		private XRH CloneKey(XRH aggregate)
		{
			XRH op = new XRH (aggregate.T, aggregate.h,
					aggregate.A, aggregate.P);
			op.d = aggregate.d;
			for (int j = 0; j < aggregate.u.b(); j++)
			{
				op.u.Add (CloneKey(aggregate.u.A(j)));
			}
			return op;
		}
		
		/// <summary>
		/// Merges includekeys into offsetkeys in place by comparing T at each level. An include key
		/// with no same-named entry is appended; otherwise the branch taken depends on whether it
		/// has children and on its d flag, which AddKeyPath sets from u(). massagelevel only
		/// matters for d-flagged keys that have children.
		/// </summary>
		private void MergeKeys(XFW<XRH> offsetkeys, XFW<XRH> includekeys, int massagelevel)
		{
			for(int i = 0; i < includekeys.b(); i++)
			{
				XRH inkey = includekeys.A(i);
				bool matchfound = false;
				for(int j = 0; j < offsetkeys.b(); j++)
				{
					XRH oakey = offsetkeys.A(j);
						
					if (inkey.T.Equals(oakey.T))
					{
						matchfound = true;
						
						// Nested key that is not an aggregate: the u and j lists are merged
						// recursively. A "reference" v overwrites both h and v; otherwise h is
						// taken only when XUG.DB is true for the incoming v and false for its h.
						if ((inkey.u.b() > 0 || inkey.j.b() > 0) && !inkey.d)
						{
						
							MergeKeys(oakey.u, inkey.u, massagelevel);
							MergeKeys(oakey.j, inkey.j, massagelevel);
							
							if (inkey.v.Equals("reference"))
							{
								oakey.h = inkey.h;
								oakey.v = inkey.v;
							}
							else if (XUG.DB(inkey.v) && !XUG.DB(inkey.h))
							{
								oakey.h = inkey.h;
							}
							break;
						}
						else if (inkey.u.b() > 0 && inkey.d )
						{
							// Level 0 makes one entry per repeated include key. oakey stays fixed,
							// so the loop runs while successive include keys share its T. Each
							// pass merges one include key's children into a fresh clone of oakey
							// and stores the clone through S at j. When includekeys runs out, j is
							// set to the end so the outer scan stops.
							if (massagelevel == 0)
							{
								for(; inkey.T.Equals(oakey.T);)
								{
									XRH child = CloneKey(oakey);
									MergeKeys(child.u, inkey.u, massagelevel);
									offsetkeys.S (j++, child);
									if (i + 1 < includekeys.b())
										i++;
									else
									{
										j = offsetkeys.b();
										break;
									}
									inkey = includekeys.A(i);
								}
							}
							else if (massagelevel == 1)
							{
								
								// Level 1 matches by the first child. It moves j forward to the
								// offset entry whose first child has the same T and h as firstkey,
								// merges into that entry, and ends the outer scan. Running off the
								// end of offsetkeys throws XeW("500", ...).
								XRH firstkey = inkey.u.G(0);
								
								bool addedFirst = false;
								for(; inkey.T.Equals(oakey.T);)
								{
									XRH ak = oakey.u.G(0);
									
									
									if (firstkey.T.Equals(ak.T) &&
									    firstkey.h.Equals(ak.h))
									{
										MergeKeys(oakey.u, inkey.u, massagelevel);
										j = offsetkeys.b();
										addedFirst = true;
										break;
									}
									else
									{
										if (j + 1 < offsetkeys.b())
											j++;
										else 
											throw new XeW ("500", "Unable to match Id " + firstkey.h + " with an existing Id in QuickBooks!");
									}
									
	
									oakey = offsetkeys.A(j);
								}
								
								// Reached when the scan meets an entry with a different T before
								// any first-child match; the include key itself is then placed at
								// j through p.
								if (!addedFirst)
									offsetkeys.p (inkey, j++);
							}
						}
						
						else 
						{
							// Leaf key, or an aggregate with no children: the incoming h and v
							// overwrite the match.
							oakey.h = inkey.h;
							oakey.v = inkey.v;
							break;
						}
					}
				}
				// The include key object itself is appended, not a copy, so later changes to it
				// show in both lists.
				if (!matchfound)
				{
					offsetkeys.Add (includekeys.A(i));
				}
			}
		}
		
		/// <summary>
		/// Works depth first: children are processed before the key's own T is cut at its first
		/// '#'. Indexed names thus collapse to their base name before MergeKeys compares T. Only u
		/// is walked; j is not.
		/// </summary>
		private void StripIndexSuffixes (XFW<XRH> keys)
		{
			for (int i = 0; i < keys.b(); i++)
			{
				XRH key = keys.A(i);
				StripIndexSuffixes (key.u);
				if (key.T.IndexOf("#") > 0)
				{
					String temp = key.T;
					key.T = XFY.E(temp, 0, temp.IndexOf("#"));
				}
			}
		}

		/// <summary>
		/// Walks or creates one key per segment, starting in keys and descending into each key's u.
		/// When v is "attr", the step after the second-to-last segment goes into j instead, so the
		/// last segment becomes an attribute. New keys get T, d from u() and v. If several keys
		/// share a name, the last one wins. Example: ["Ref","Id"] with h "5" finds or makes Ref at
		/// the top, then Id under it, and sets Id.h to "5".
		/// </summary>
		private void AddKeyPath (XFW<XRH> keys, String[] newSplitCol,
				String h, String v)
		{
			XRH key = new XRH();
			for (int j = 0; j < newSplitCol.Length; j++)
			{
				key = new XRH();
				for (int k = 0; k < keys.b(); k++)
				{
					if (newSplitCol[j].Equals(keys.A(k).T)) {
						key = keys.A(k);
					}
				}
				if (XUG.DB(key.T))
				{
					key = new XRH();
					key.T = newSplitCol[j];
					key.d = u(newSplitCol[j]);
					key.v = v;
					keys.Add (key);
				}
				
				if (v.Equals("attr") && j == newSplitCol.Length - 2)
					keys = key.j;
				else
					keys = key.u;
			}
			key.h = h;
		}
		
		/// <summary>
		/// Builds the body for an object that already exists. Keys come from includecolumns,
		/// child's existing keys are merged over them, then the property inputs are applied on top
		/// with massagelevel 1, so indexed entries must match an existing Id.
		/// </summary>
		protected internal string c(XYq child)
		{	
			XOW fieldbufeq = new XOW();
			string[] includedCols = XUG.Cr(d.Bg("includecolumns"), ",");
			
			XOW newcolbuf = new XOW();
			
			// Aggregate hacks
			for(int i = 0; i < includedCols.Length; i++)
			{
				// Example: "Bill_AddressAggregate" becomes val "Bill_Address". The text up to the
				// last '_' gives the prefix "Bill_", and r expands "Address" into the
				// Bill_Address_* columns.
				if (includedCols[i].EndsWith("Aggregate"))
				{
					String val = includedCols[i];
					val = XFY.E(val, 0, includedCols[i].IndexOf("Aggregate"));
					String tablePrefix = "";
					if (val.IndexOf("_") > 0)
					{
						tablePrefix = XFY.E(val, 0, val.LastIndexOf("_") + 1);
						val = XFY.E (val, val.LastIndexOf("_") + 1, val.Length); 
					}
					includedCols[i] = r(d.Bg("entityname"), val, tablePrefix);
				}
				newcolbuf.CB(includedCols[i] + ",");
			}
			
			includedCols = XUG.Cr (newcolbuf.ToString(), ",");
			XFW<XRH> includekeys = new XFW<XRH>();
			
			for(int i = 0; i < includedCols.Length; i++)
			{
				AddKeyPath (includekeys, 
						XUG.Cr (includedCols [i], "_"),
						"", "");
			}
			
			
			// includekeys is the merge target here. child's values therefore overwrite the empty h
			// that AddKeyPath gave the requested columns, and child keys with names not in
			// includecolumns are appended.
			XFW<XRH> offsetkeys = child.c();
			MergeKeys (includekeys, offsetkeys, 0);
			
			XFW<XRH> extrakeys = new XFW<XRH>();
			
			for (int i = 0; i < d.BU("property"); i++)
			{
				String newProperty = d.ne("property", i),
				newValue = d.ne("propertyvalue", i),
				newType = d.ne("propertytype", i);
				
				if (newType.ToUpper().Equals("AGGREGATE"))
				{
					if(newProperty.IndexOf("Aggregate") > 0)
					{
						newProperty = XFY.E(
								newProperty, 0,
								newProperty.IndexOf("Aggregate"));
					}
					
					// Example: "<Row><Id>1</Id></Row>" for property "Line" becomes
					// "<Root><Line><Id>1</Id></Line></Root>", which a new XYq then reads into
					// keys.
					newValue = newValue.Replace ("<Row>", "<" + newProperty + ">");
					newValue = newValue.Replace ("</Row>", "</" + newProperty + ">");
					newValue = "<Root>" + newValue + "</Root>";
					
					
					int deleteindex = -1;
					
					// Removes every top-level key named newProperty except the last one, stepping
					// j back after each removal. The remaining key is then emptied so that
					// ReplaceAggregate swaps in the new rows.
					for(int j = 0; j < includekeys.b(); j++)
					{
						XRH tempkey = includekeys.A(j);
						
						if (tempkey.T.Equals(newProperty))
						{
							if (deleteindex > -1)
							{
								includekeys.K(deleteindex);
								j--;
							}
							deleteindex = j;
						}
					}
					
					
					if (deleteindex > -1)
					{
						XRH oldKey = includekeys.A(deleteindex);
						
						oldKey.u.Clear();
						oldKey.h = "";
					}
					
					XYq listXml = new XYq (d);
					listXml.r ("", "Root", newValue);
					
					XFW<XRH> listKeys = listXml.c();

					ReplaceAggregate (includekeys, listKeys, newProperty);
				}

				
								
				// For indexed properties, the part before the first '#' is rebuilt segment by
				// segment. After any segment that u() accepts, the text from '#' on (XFY.A) is
				// appended and that path is added to extrakeys with v "aggregate", so each indexed
				// aggregate gets its own entry.
				if (newProperty.IndexOf("#") > 0)
				{
					String[] sqlprops = XUG.Cr (XFY.E (newProperty, 0, newProperty.IndexOf("#")), "_");
					String newsqlprop = "";
					for (int j=0; j < sqlprops.Length; j++)
					{
						if (j > 0) newsqlprop += "_";
						newsqlprop += sqlprops[j];
						if (u(sqlprops[j]))
						{
							newsqlprop += XFY.A(newProperty, newProperty.IndexOf("#"));
							AddKeyPath (extrakeys, 
								XFY.u (newsqlprop, "_"),
								"", "aggregate");
						}
					}
					newProperty = newsqlprop;
				}
				
				
				if (!newType.ToUpper().Equals("AGGREGATE"))
				{
					AddKeyPath (extrakeys, 
							XFY.u (newProperty, "_"),
							newValue, newType);
				}
			}
			
			// Suffixes are stripped only after all paths are added. That way distinct indexes
			// build separate entries but still match the plain names during the merge.
			StripIndexSuffixes (extrakeys);
			
			//Adjust extra keys
			MergeKeys (includekeys, extrakeys, 1);
			
			fieldbufeq.CB(RenderKeys(includekeys, "    "));

			return fieldbufeq.ToString();
		}
		
		/// <summary>
		/// Builds the body for a new object from the inputs alone. Unlike c, dotted columns become
		/// attributes, GUID values are trimmed, and the merge uses massagelevel 0, so each indexed
		/// entry becomes its own clone.
		/// </summary>
		protected internal string y()
		{	
			
			XOW fieldbufeq = new XOW();
			string[] includedCols = XUG.Cr(d.Bg("includecolumns"), ",");
			
			XOW newcolbuf = new XOW();
			
			// Aggregate hacks
			for(int i = 0; i < includedCols.Length; i++)
			{
				if (includedCols[i].EndsWith("Aggregate"))
				{
					String val = includedCols[i];
					val = XFY.E(val, 0, includedCols[i].IndexOf("Aggregate"));
					String tablePrefix = "";
					if (val.IndexOf("_") > 0)
					{
						tablePrefix = XFY.E(val, 0, val.LastIndexOf("_") + 1);
						val = XFY.E (val, val.LastIndexOf("_") + 1, val.Length); 
					}
					includedCols[i] = r(d.Bg("entityname"), val, tablePrefix);
				}
				newcolbuf.CB(includedCols[i] + ",");
			}
			
			includedCols = XUG.Cr (newcolbuf.ToString(), ",");
			XFW<XRH> includekeys = new XFW<XRH>();
			
			//Split the columns into groups 
			for(int i = 0; i < includedCols.Length; i++)
			{
				string objecttype = "";
				// Example: "Ref.name" becomes "Ref_name" with type "attr", so name is printed as
				// an attribute of Ref rather than a child element.
				if (includedCols[i].Contains("."))
				{
					objecttype = "attr";
					includedCols[i] = includedCols[i].Replace (".", "_");
				}
				AddKeyPath (includekeys, 
						XUG.Cr (includedCols [i], "_"),
						"", objecttype);
			}
			
			XFW<XRH> extrakeys = new XFW<XRH>();
			
			for (int i = 0; i < d.BU("property"); i++)
			{
				String newProperty = d.ne("property", i),
				newValue = d.ne("propertyvalue", i),
				newType = d.ne("propertytype", i);
				
				// A GUID value holding a '|' past index 0, and not ending in one, keeps only the
				// text before the first '|'.
				if (newType.ToUpper().Equals("GUID"))
				{
					if (newValue.IndexOf("|") > 0 && !newValue.EndsWith ("|"))
					{
						newValue = XFY.E(newValue, 0, newValue.IndexOf("|"));
	
					}
				}
				
				if (newType.ToUpper().Equals("AGGREGATE"))
				{
					if(newProperty.IndexOf("Aggregate") > 0)
					{
						newProperty = XFY.E(
								newProperty, 0,
								newProperty.IndexOf("Aggregate"));
					}
					
					newValue = newValue.Replace ("<Row>", "<" + newProperty + ">");
					newValue = newValue.Replace ("</Row>", "</" + newProperty + ">");
					newValue = "<Root>" + newValue + "</Root>";
					
					
					XYq listXml = new XYq (d);
					listXml.r ("", "Root", newValue);
					
					
					XFW<XRH> listKeys = listXml.c();

					ReplaceAggregate (includekeys, listKeys, newProperty);
				}
				
				if (newProperty.IndexOf("#") > 0)
				{
					String[] sqlprops = XUG.Cr (XFY.E (newProperty, 0, newProperty.IndexOf("#")), "_");
					String newsqlprop = "";
					for (int j=0; j < sqlprops.Length; j++)
					{
						if (j > 0) newsqlprop += "_";
						newsqlprop += sqlprops[j];
						if (u(sqlprops[j]))
						{
							newsqlprop += XFY.A(newProperty, newProperty.IndexOf("#"));
							AddKeyPath (extrakeys, 
								XFY.u (newsqlprop, "_"),
								"", "aggregate");
						}
					}
					newProperty = newsqlprop;
				}
				
				
				if (!newType.ToUpper().Equals("AGGREGATE"))
				{
					AddKeyPath (extrakeys, 
							XFY.u (newProperty, "_"),
							newValue, newType);
				}
			}
			
			StripIndexSuffixes (extrakeys);
			
			//Adjust extra keys
			MergeKeys (includekeys, extrakeys, 0);
			
			fieldbufeq.CB(RenderKeys(includekeys, "    "));

			return fieldbufeq.ToString();
		}
		
		/// <summary>
		/// Each key with a non-empty T opens a tag carrying its j entries as attributes, passed
		/// through XUG.WY. The key's h follows when XUG.DB is false for it; otherwise its children
		/// are printed two spaces deeper. A key with neither is dropped entirely, attributes
		/// included, and the closing tag is added only when something was written. Example: Name
		/// with h "A" and padding "    " gives "    &lt;Name&gt;A&lt;/Name&gt;" plus CRLF.
		/// </summary>
		private string RenderKeys(XFW<XRH> offsetkeys, string padding)
		{
			XOW fieldbufeq = new XOW();
			
			for(int i = 0; i < offsetkeys.b(); i++)
			{
				XOW element = new XOW();
				
				XRH key = offsetkeys.A(i);
				
				if (!XUG.DB(key.T))
				{
				
					element.CB(padding + "<" + key.T);
					
					for (int j = 0; j < key.j.b(); j++)
					{
						XRH attr = key.j.A(j);
						element.CB(" " + attr.T + "=\""
								+ XUG.WY(attr.h) + "\"");
					}
					element.CB(">");
				}
				
				if (!XUG.DB(key.h))
				{
					element.CB(XUG.WY(key.h));
				}
				else
				{
					String inner = RenderKeys (key.u, padding + "  "); 
					if (!XUG.DB(inner))
					{
						element.CB("\r\n" + inner + padding);
					}
					else
						element = new XOW();
				}
					
				
				if (!XUG.DB(key.T) && element.j() > 0)
				{
					
					element.CB("</" + key.T + ">\r\n");
				}

				fieldbufeq.CB(element);
			}
			
			return fieldbufeq.ToString();
		}
		
		/// <summary>
		/// qbaggregate is a '_'-separated path that is followed one segment per call. At the last
		/// segment, the key named firstword is removed and listkeys are inserted from its position.
		/// At earlier segments, the search descends into the matching u in both trees and recurses.
		/// XUW is thrown when no level has a match.
		/// </summary>
		private void ReplaceAggregate(XFW<XRH> keys, XFW<XRH> listkeys, string qbaggregate)
		{
			bool found = false;
			XFW<XRH> rootkeys = null;
			XFW<XRH> listsubkeys = null;
			
			string firstword = qbaggregate;
			
			if (qbaggregate.IndexOf("_") > 0)
			{
				firstword = XFY.E (qbaggregate, 0, qbaggregate.IndexOf("_"));
				qbaggregate = XFY.E (qbaggregate, qbaggregate.IndexOf("_") + 1, qbaggregate.Length);
			}
			else
			{
				firstword = qbaggregate;
				qbaggregate = "";
			}
			
			for(int i = 0; i < keys.b(); i++)
			{
				XRH key = keys.A(i);
				if (firstword.Equals(key.T))
				{	
					if (qbaggregate.Equals(""))
					{
						keys.K(i);
					
						for(int j = 0; j < listkeys.b(); j++)
						{
							keys.S (i++, listkeys.A(j));
						}
					}
					else
						rootkeys = key.u;
					found = true;
					break;
				}
			}
			
			if (!qbaggregate.Equals("") && found == true)
			{
				found = false;
			
				for(int i = 0; i < listkeys.b(); i++)
				{
					XRH key = listkeys.A(i);
				
					// If several list keys share the name, the last one is used.
					if (firstword.Equals(key.T))
					{
						listsubkeys = key.u;
					}
				}
			}
			
			if (rootkeys != null && listsubkeys != null)
			{
				found = true;
				ReplaceAggregate (rootkeys, listsubkeys, qbaggregate);
			}
			
			if (found == false)
			{
				throw new XUW("Unable to recognize Aggregate column. Please verify that the scheme fits the QuickBooks Online model.");
			}
		}
		
		/// <summary>
		/// Requires K to have set o. If sending throws and the response has a body, r throws XeW
		/// with the status; otherwise XUW wraps XUG.Wx(e). A reply containing "&gt;&lt;Fault"
		/// throws only when D finds a Message or Detail; otherwise the reply is returned as is.
		/// </summary>
		protected internal string u (XYH resp, string method, String uri, XFA headers,
				string proto, string postdata)
		{
			string op = "";
			try
			{
				op = o.G(resp, method, uri, 
						headers, proto, postdata);
			}
			catch(Exception e)
			{
				if (resp.i() != null && resp.i().Length > 0)
				{
					r (resp);
				}
				else
				{
					throw new XUW (XUG.Wx(e));
				}
			}
			
			if (op.IndexOf("><Fault") > -1)
			{
				String msg = D(op);
				if (!XUG.DB(msg))
					throw new XUW(msg);
			}
			
			return op;
		}
		
		/// <summary>
		/// Returns -1 here; it is virtual, so subclasses may return something else.
		/// </summary>
		protected internal virtual int Ct()	{
			int nobatch = -1;
			return nobatch;
		}
		
		/// <summary>
		/// The exact names u() accepts; entries must not contain spaces, because the comparison is
		/// exact.
		/// </summary>
		protected internal static String I = "Address,AppliedTo,CustomField,Email,Line,LinkedTxn,Offering,Phone,TaxLine,WebSite";		
		
		protected internal XRZ o = null;		
		protected internal vX G = new vX();
		
		public static string a = "<ns prefix=qb name=http://www.melmetro.com/ns?QuickBooksOps/v1/>";
			
		/// <summary>
		/// The token and secret_key inputs described here are the ones K requires when sessioninit
		/// is true.
		/// </summary>
		public static string t = 				  "<input name='user' desc='The user name to authenticate with. Either user/password or token/secret_key must be specified.' source='twitter_user'/>"
												+ "<input name='password' style='password' desc='The password to authenticate with. Either user/password or token/secret_key must be specified.' source='twitter_password' />"
												+ "<input name='token' desc='The XAuth Token. Get from Auth Ops. Either user/password or token/secret_key must be specified.'  source='twitter_token'/>"
												+ "<input name='secret_key' desc='The XAuth Secret Key. Get from Auth Ops. Either user/password or token/secret_key must be specified.'  source='twitter_secretkey'/>"
												+ "<input name='oauth_client_id' desc='The consumer key for your twitter app.'/>"
												+ "<input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>";
		
		public static string n = 			      "<input name='realmid' desc='The RealmId of the company file being used.' required='true' />"
											   	+ "<input name='usesandbox' desc='A boolean indicating if you are using a sandbox account or not.' default='false' />"
												+ "<input name='objectid#' desc='The Id of the object being used. This may be an array of objectid&apos;s if used with a SELECT statement.' />";
		
		public static string e = 				  "<input name='recordtofile' desc='A file to record all http traffic to.' />"
												+ "<input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' />"
												+ "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
												+ "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
												+ "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
												+ "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
												+ "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
												+ "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
												+ "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
												+ "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
												+ "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
												+ "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
												+ "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
												+ "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
												+ "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
												+ "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
												+ "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
												+ "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>"
												+ "<input name='verbosity'      desc='An integer describing the level of logging detail to use.'/>"
												+ "<input name='collectionidname'     desc='The primary key name to use when outputting a nested collection.'/>";
		
		/// <summary>
		/// The includecolumns input described here is the list that c and y expand into keys.
		/// </summary>
		public static string h =				 "<input name='cdcasof' desc='A datetime to retrieve only elements that have been created or updated via the Data Service since the specified time. This date does not apply to elements created or updated via QuickBooks Desktop since the time.'/>"
												+ "<input name='includecolumns' desc='A comma separated list of the columns that should be included in the response. These fields are case sensitive, although _s may be used in place of /s.'/>"
												+ "<input name='chunksize' desc='The maximum number of results per page.' default='500'/>"
												+ "<input name='objecttype' desc='The type of object being requested.' values='IPPEntity, IPPTransaction, IPPLineItem'/>";
	}	
}
