using System;
using System.IO.Compression;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using System.Xml.Serialization;
using System.Security.Permissions;

namespace belmelia {
	internal class QHS : QHl { 

		public override void OJ(QdI context) {
			base.OJ(context);

			this.typeName = this.p + "." + base.G;
			this.entityUrl = n + this.J;
		}
		protected internal override bool BH() {
			bool r = true;
			return r;
		}
		protected internal override void Nm(QdI context, OW error) {
			base.Nm(context, error);
			this.aborted = true;
		}
		protected internal override void Nl(QdI context, QQp props) {
			string sCallback = this.GetCallback();

			if (!QUO.F(sCallback))
			{
				base.R.BK(sCallback).BK("(");
			}			

			if (this.cvt >= QHN.v)
			{
				if (this.cvt >= QHN.Q)
				{
					base.R.BK("{\"@odata.context\":\"");
				}
				else
				{
					base.R.BK("{\"odata.metadata\":\"");
				}
				base.R.BK(n).BK("$metadata#").BK(rH.Lp(this.J)).BK("\",");
				
				// handle return and inline counts:
				string sCount = "";
				string sreturncount = this.E.gP("odata:return_count", true);
				
				if (this.cvt < QHN.Q)
				{
					string sinlinecount = this.E.gP("odata:inlinecount", true);
					if (rH.DN(sinlinecount, "allpages"))
					{
						sCount = "\"odata.count\":" + (sreturncount == null ? "0" : sreturncount) + ",";
					}
				}
				else if (!rH.DF(this.E.gP("odata:count", true),false) && rH.Le(this.E.gP("odata:return_count", false)))
				{
					sCount = "\"@odata.count\":" + (sreturncount == null ? "0" : sreturncount) + ",";					
				}				
				if (!rH.Le(sCount)){
					base.R.BK(sCount);
				}
				
				// write out the JSON results array
				base.R.BK("\"value\":[");
			}
			else
			{
				if (this.cvt == QHN.U)
				{
					base.R.BK("{\r\n");
					base.R.BK("\"d\" : ");
				}
				else
				{
					base.R.BK("{\r\n");
					base.R.BK("\"d\" : {\r\n");
					base.R.BK("\"results\": ");
				}
				base.R.BK("[");
			}
		}
		protected internal override void NK(QdI context, QQp props) {
			this.B++;
			this.r(props);

			if (this.a)
			{
				string sCallback = this.GetCallback();
				if (!QUO.F(sCallback))
				{
					base.R.BK(sCallback).BK("(");
				}
			}

			// handle multiple results:
			if (this.itemCount > 0)
			{
				base.R.BK(", ");
			}
			
			// start output
			base.R.BK("{");
			
			// start the result
			if (this.a)
			{
				if (this.cvt >= QHN.v)
				{
					if (this.cvt >= QHN.Q)
					{
						base.R.BK("\"@odata.context\":\"").BK(n).BK("$metadata#").BK(rH.Lp(this.J)).BK("/$entity\"");					
					}
					else
					{
						base.R.BK("\"odata.metadata\":\"").BK(n).BK("$metadata#").BK(rH.Lp(this.J)).BK("/@Element\"");
					}
					this.F();
				}
				else
				{
					base.R.BK("\"d\" : {\r\n");
				}				
			}

			// write basic metadata
			if (this.cvt < QHN.v)
			{
				this.WriteMetadata(this.entityUrl, this.typeName, "");
			}

			// output related entity elements 

			QQp entityItems = context.mE();
			for (int i = 1; i <= props.i("relationship:name"); i++)
				{
					string sName = props.L("relationship:name", i);
					string sTableName = rH.pt(sName);
		            string sRel = props.L("relationship:table", i);
	                string sType = props.L("relationship:type", i);
	                
					// load the relationship lookup
	                QON managedItems = entityItems.c(sTableName + ":*");
	
	                // Only output the table if we have items:
	                if (managedItems.F() <= 0)
	                {
						continue;
	                }
		                			
					// filter the available properites by those being requested:
					QOK<string> requestedProps = (QOK<string>) this.H.w(sTableName);
		            int lenPK = (int) rH.DA(props.o(sTableName + "_count"),0);
				    if (rH.pC(sType) == 1)
				    {
				    	lenPK = 1;
				    }
		            
					// start output			
					if (this.cvt < QHN.v)
					{
						this.F();		
					}	
					
					// list all output props
					base.R.BK("\"").BK(sName).BK("\": ");
					bool isFirstMulti = true;
					QTT row = new QTT ();
					
					string[] cleanRequestedProps = new string[managedItems.F()];
					string[] propLabels = new string[managedItems.F()];
					string[] propTypes = new string[managedItems.F()];
						
					// determine the names of the properties to output.
					for (int j=0; j < managedItems.F(); j++)
					{
						String prop = managedItems.p(j).ToString();
						if (requestedProps != null && !requestedProps.Contains(prop))
						{
							continue;
						}
		
						// if the column belongs to the table, then put it in the list of output columns
						if (prop.StartsWith(sTableName + ":"))
						{
							cleanRequestedProps[j] = prop;
							propLabels[j] = entityItems.gP(prop, true);
							propTypes[j] = entityItems.o(sTableName + "_" + QTA.M(prop, sTableName.Length+1) + "_type");
						}
					}

					// append each of the output values as an array list
					for (int lenPKCap = 0; lenPKCap < lenPK; lenPKCap++)
					{
						row.BK("{");
						if (this.cvt < QHN.v)
						{
							string pkid = props.L(sTableName + "_key", lenPKCap+1);
							if (!rH.Le(pkid))
							{
								if (rH.Dm(props.L(sTableName + "_key_type", lenPKCap+1), "string"))
								{
									pkid = "'" + pkid + "'";
								}
								pkid = "(" + pkid+ ")";
							}
							this.WriteMetadata(n+sRel, this.p+"."+sRel, pkid, row);
							this.k(row);			
						}
						
						bool additionalResults = false;
						for (int k = 0; k < managedItems.F(); k++)
						{
							if (null != cleanRequestedProps[k])
							{
								String @val = props.o(cleanRequestedProps[k]+"_" + lenPKCap);
								if (isFirstMulti && !rH.Le(@val))
								{
									isFirstMulti = false;
								}

								// addon the previous row
								if (additionalResults)
								{
									this.k(row);
								}
								this.b(propLabels[k], propTypes[k], @val, row);
								additionalResults = true;
							}
						}
						row.BK("}");

						// add object seperator if not the last list item for the row:
						if (lenPKCap < lenPK - 1)
						{
							this.k(row);	
						}				
					}
	
					// handle multiple records coming back for the field. If not a single item,
					//  put it in an array and treat it as such.
					if (isFirstMulti)
					{
						if (rH.pC(sType) == 0)
						{
							base.R.BK("[]");
						}
						else 
						{
							base.R.BK("null");
						}
					}
					else
					{
						if (rH.pC(sType) == 0)
						{
							base.R.BK("[").BK(row).BK("]");
						}
						else 
						{
							base.R.BK(row);
						}
					}

					// close the object		
					if (this.cvt > QHN.H)
					{				
						this.F();
					}					
				}

			// start our property list			
			bool needsComma = false;
			QOJ it;
			if (this.q)
			{
				it = props.gE(null,false).i();
			}
			else
			{
				it = this.v.b();
			}
			while (it.yf())
			{
				string oKey = (string) it.yC();
				QHl.ll oNameVal = this.F(oKey);
				
				String sKey = rH.pt(oNameVal.K);
				
				// if they requested some specific:
				if (this.U.c() > 0 && !this.U.ContainsKey("*") && !this.U.ContainsKey(sKey))
				{
					continue;
				}
				
				QON @valueObject = props.gv(oKey,true);
				if (null == @valueObject)
				{
					@valueObject = props.gv(sKey,true);
				}
	
				
				// emit a comma, if required
				if (this.cvt < QHN.v || needsComma)
				{
					this.F();
				}				

				string val2 = oNameVal.r;
				if (!this.q)
				{
					oKey = oNameVal.K;
				}
				this.k(oKey, val2, null == @valueObject ? null : (string) @valueObject.L(0));
				
				needsComma = true;
			}
			
			if (!needsComma)
			{
				this.TrimTrailingComma(base.R);
			}
						
			// add a close object if the object output didn't use one.
			if (this.a && this.cvt <= QHN.H)
			{
				base.R.BK("}");
			}
			
			// close current object in the output data.
			base.R.BK("}");
			
	        // some data sets are huge - like > 50MB. Lets help the garbage collector
	        //  by writing out chunks of data. 
			base.w++;
	        if (base.w > 150)
	        {
	            this.OI(context);
	            base.w = 0;
	        }
			
	        // increment the next ','
	        this.itemCount++;
		}
		protected internal override void Oa(QdI context) {
			if (aborted) 
			{
				return;
			}
			if (!a)
			{
				// data format
				if (this.cvt >= QHN.v)
				{
					// nexturl support for json data
					String oResult2 = this.b(context);
					if (QUO.F(oResult2))
					{
						base.R.BK("]}");
					}
					else
					{
						base.R.BK("],\r\n");

						// write the nexturl string
						if (this.cvt >= QHN.Q)
						{
							base.R.BK("\"@odata.nextLink\":\"");
						}
						else
						{
							base.R.BK("\"odata.nextLink\":\"");
						}
						
						base.R.BK(oResult2).BK("\"\r\n}");
					}
				}
				else
				{
					// close results
					base.R.BK("\r\n]");
					if (this.cvt == QHN.U)
					{
						base.R.BK("}");
					}
					else
					{
						// add optional next url
						String oNextUrl = context.mE().o("odata:nexturl");
						if (QUO.F(oNextUrl))
						{
							oNextUrl = this.b(context);
						}
	
						if (!QUO.F(oNextUrl))
						{
							base.R.BK(",\r\n\"__next\": \"").BK(oNextUrl).BK("\"");
						}
	
						// add returned count
						String rtn = this.E.gP("odata:count", true);
						if (QUO.F(rtn))
						{
							rtn = this.E.gP("odata:return_count", true);
						}
	
						if (!QUO.F(rtn))
						{
							base.R.BK(",\r\n\"__count\": \"").BK(rtn).BK("\"");
						}
	
						// close table
						base.R.BK("\r\n}\r\n");
	
						// close JSON sender column.
						base.R.BK("}");
					}
				}
			}
			String sCallback = this.GetCallback();
			if (!QUO.F(sCallback))
			{
				base.R.BK(");");
			}

			// write out the data
			this.OI(context);
		}
		private String GetCallback() {
			string sCallback = this.E.gP("odata:callback", true);
			if (QUO.F(sCallback))
			{
				return sCallback;
			}
			// the callback must be a (dotted) script identifier
			foreach (string part in sCallback.Split('.'))
			{
				if (part.Length == 0 || char.IsDigit(part[0]))
				{
					return null;
				}
				foreach (char ch in part)
				{
					if (!char.IsLetterOrDigit(ch) && ch != '_' && ch != '$')
					{
						return null;
					}
				}
			}
			return sCallback;
		}
		private void WriteMetadata(String uri, String type, String key) {
			this.WriteMetadata(uri, type, key, base.R);
		}
		private void WriteMetadata(String uri, String type, String key, QTT output) {
			output.BK("\r\n\"").BK(t).BK("\": {\r\n");
			if (uri != null)
			{
				if (rH.Le(key))
				{
					key = this.K.ToString();
				}
				output.BK("\"").BK(G).BK("\": \"").BK(uri).BK(key).BK("\"");
			}
			if (type != null)
			{
				if (uri != null)
				{
					this.k(output);
				}
				output.BK("\"").BK(R).BK("\": \"").BK(type).BK("\"\r\n");
			}
			output.BK("}");
		}
		private void TrimTrailingComma(QTT output) {
			// splat the last entry if it's the same comma
			String comma = ", ";
			if (rH.DN(comma, QTA.r(output, output.i()-comma.Length)))
			{
				output.q(output.i()-comma.Length, output.i());
			}
		}
		private int itemCount = 0;
		private String typeName = null;
		private String entityUrl = null;
		private bool aborted = false;
		public QHS() {
		}
		public static string t = "__metadata";
		public static string G = "uri";
		public static string R = "type";
	}
}
