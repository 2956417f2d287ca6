/*
 * Submits a new record built from the insert mappings. For a lines table it fetches the parent
 * record by key, adds the new line to the parent's Lines element and submits the whole parent with
 * gBI. Otherwise it takes insert_record, and if that holds a <LinesRecord/> placeholder it first
 * parses lines_inputxml with this object as the handler. In that parse, f starts a row at each Row
 * element, Xr stores element text under the last element name, and H runs gBd for the finished row
 * and appends its line output to sLines. The finished sLines text then replaces the placeholder
 * before the record is sent with gYn.
 */
using System;
using System.Windows.Forms;

namespace dpp150e
{
	/// <summary>
	/// This class handles the create statement.
	/// </summary>
	internal class gBW : gBa, Mn,  Yt, MR
	{		
		/// <summary>
		/// Response rows collected by Xo; the lines branch reads only the first one.
		/// </summary>
		gKK iDocs = new gKK();
		MW xmlDocument = null;
		/// <summary>
		/// Line records produced by H, one per Row element, in document order.
		/// </summary>
		gaf sLines = new gaf();

		bool capTypeTable = false;
		string xmlError = "";
		/// <summary>
		/// Name of the most recent element opened inside a Row; Xr stores the text under this key.
		/// </summary>
		string lLastField = "";

		/// <summary>
		/// Inputs of the line row being parsed, created fresh at each Row start element.
		/// </summary>
		gIa iTableRow =  null;

		/// <summary>
		/// {0} is the root element name and {1} the record body.
		/// </summary>
		private static string createXml = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";
		private static string appendKeysElement = "<a:{0}>{1}</a:{0}>";

		/// <summary>
		/// This method is called for a CreateRequest.
		/// </summary>
		/// <param name="criteria">Current Criteria</param>
		public void XA(belmeVan criteria)
		{
			O(criteria);
			
			bool isLinesKey = gta.cD(base.f.ro("issaleslines"),false);
			string createObj = criteria.rX("createobject");
			string gpObj = criteria.rX("gpobject");

			if (isLinesKey)
			{
				// Element name of a single line record
				string parentKeyXml = gaq.O(S,0,S.Length-1);

				// Fetch the parent record by its key
                string linesKeyXml = ccz.ro("insert_lineskey");

				string linesRecordXml = ccz.ro("insert_linerecord");
				
                base.f.CX("id",linesKeyXml);
				((gSI)criteria).Qr(new gYc(),base.f,this);
				gSe responseXML = (gSe)iDocs.F(0);

                string getResult = responseXML.b("gp:response");
                // Only the text between the end of the Get{gpObj}ByKeyResult start tag and its
                // closing tag is kept, so the record body remains without its wrapper.
                int tLoc = getResult.IndexOf("Get" + gpObj + "ByKeyResult");
                int rLoc = getResult.IndexOf(">",tLoc)+1;
                int lLoc = getResult.IndexOf("</Get" + gpObj + "ByKeyResult>");
				getResult = gaq.O(getResult,rLoc,lLoc);

				// The new line is wrapped in an a: element named after S minus its last character,
				// then added as the last child of a:Lines or used to fill an empty <a:Lines/>.
				linesRecordXml = String.Format(appendKeysElement,parentKeyXml, linesRecordXml);

				if (getResult.IndexOf("</a:Lines>") != -1)
				{
					getResult = getResult.Replace("</a:Lines>",linesRecordXml + "</a:Lines>");
				}
				else
				{
					getResult = getResult.Replace("<a:Lines/>","<a:Lines>" + linesRecordXml + "</a:Lines>");
				}

				// Now Create the New record
				if(gta.AM(createObj))
					createObj = gpObj;
				base.f.CX("record", String.Format(createXml, createObj, getResult));
				((gSI)criteria).Qr(new gBI(),base.f,this);

				return;
			}
			else
			{
				if(gta.AM(createObj))
					createObj = gpObj;

                string insertRecord = ccz.ro("insert_record");

				// Create the Lines XML if it exists
				if (insertRecord.IndexOf("<LinesRecord/>") != -1)
				{		
                    string linesInputXml = ccz.ro("lines_inputxml");

					xmlDocument = new MW(this);
					xmlDocument.L(false);
					xmlDocument.Lo(linesInputXml);
					
					// Handler errors are only collected during parsing, so they surface here as
					// one exception.
					if (!gta.AM(xmlError))
						throw new gtO(xmlError);

					insertRecord = insertRecord.Replace("<LinesRecord/>",sLines.ToString());
				}

				// Execute the query
				iDocs.Clear();
				base.f.CX("record", String.Format(createXml, createObj, insertRecord));
				((gSI)criteria).Qr(new gYn(),base.f,this);
			}
		}
	
		public string CJ()
		{
			string iCode = "";
			return iCode;
		}

		public void Xo(gIa gpRowSet)
		{
			gSe iTable =((gId)gpRowSet).S();
			iDocs.Add(iTable);
		}	

		/// <summary>
		/// This function sets the value of the current column in the current line row.
		/// </summary>
		public void Xr(byte[] value)
		{
			if (capTypeTable)
			{
				try
				{
					string columnValue = gta.AX(gta.cQ(value, "utf-8"));
					iTableRow.CX(lLastField, columnValue);
				}
				catch (System.Exception e)
				{
					// Appended rather than assigned, so errors from several rows are all reported.
					xmlError += gta.EA(e);
				}
			}
		}

		public void f(string namespaceURI, string localName, string qName, bool completed)
		{
			if(localName.Equals("Row"))
			{
				capTypeTable = true;
				iTableRow = p.Dk();
			}
			else if (capTypeTable)
			{
				lLastField = localName;
			}
		}

		public void H(string namespaceURI, string localName, string qName, bool errors)
		{
			if(localName.Equals("Row"))
			{
				capTypeTable = false;	
				try
				{
					// Each finished row is sent against the table named S plus Lines.
					iTableRow.CX("table", S + "Lines");
					
					// Execute the query
					gIa[] iRows = ((gSI)p).Vk(new gBd(),iTableRow);
					// Only the line value of the first result row is used.
					sLines.IP(iRows[0].ro("line").ToString());
				}
				catch (System.Exception e)
				{
					xmlError += gta.EA(e);
				}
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
