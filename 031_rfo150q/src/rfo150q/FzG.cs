/*
 * Builds a SOAP request from collected pieces and sends it through an Fzs wrapper. In bulk mode it
 * also parses the response by feeding bytes received in y to an FIE parser that has this object as
 * its listener, turning repeated record elements into rows of values. The expected order is J to
 * reset, R to set the records path, E to choose the mode, the adders U, h, B, A and N to fill the
 * request, w or Y to send, and g to emit the rows. During parsing, l and C track the element path
 * in sbXPath, and dctParams gives each column name one index that every row shares. Errors raised
 * inside callbacks are kept in procEx and thrown by w afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace rfo150q
{
	internal class FzG : rB, qo
	{
		private bool isNestedParse;
		/// <summary>
		/// Holds lower-cased names added by EX. The list is created only in J, so J must run before
		/// EX or any nested parse.
		/// </summary>
		private FJE<string> lstRelationshipNames;

		private FDX ctx							= null;
		private string strRecordsPath			= null;
		private string strSoapResponse			= "";
		private byte[] blobProcValue			= null;
		private FJA lstResultSet				= new FJA();
		private string strSOAPHeader			= null;
		private string strRawBody				= null;
		private string strNamespaceQualifier	= null;
		private string strSoapAction			= null;
		private string strServiceURL			= null;
		private string strWSDLPrefix			= null;
		private FJA lstAliasMapping				= new FJA();
		private FJA lstHeaderParams				= new FJA();
		private FJA lstMethodParams				= new FJA();
		private FJA lstManualHeaders			= new FJA();
		private FJw lstNamespaces				= new FJw();
		private FJw lstHTTPHeaders				= new FJw();
		private FIE objActualData				= null;
		private FJw lstNamespaceAliases			= null;
		private FwY sbXPath						= new FwY();
		private FJA lstActualDataEntries		= null;
		private FJA lstActualDataEntry			= null;
		private string strLastElementName		= null;
		private string strLastElement			= null;
		/// <summary>
		/// Maps each column name to the index its value occupies in every row list, so all rows
		/// share one layout.
		/// </summary>
		private FJw dctParams					= new FJw();
		private int intParamIdx					= -1;
		/// <summary>
		/// Holds Fqz entries whose D is the element name and whose V is the type name. It stays
		/// null until J runs.
		/// </summary>
		private FJP stkQueryTypeStack			= null;
		/// <summary>
		/// Holds child rows from a relationship block until their parent record closes, so the
		/// parent's values can be copied into them.
		/// </summary>
		private FJA lstParms					= null;
		private FJA lstResultRows				= null;
		private string sizeValue				= null;
		private string strDoneValue				= null;
		private string queryLocatorValue		= null;
		private FDE procEx						= null;
		private FIz iHex						= null;

		private bool pending					= false;
		private bool isBulkQuery				= false;
		private bool isInsert					= false;
		private bool isNew						= false;
		private bool isArray					= false;

		public FzG(FDX ctx) 
		{
			this.ctx = ctx;
		}

		/// <summary>
		/// Resets request and parse state. It allocates the stack, the child-row list, the result
		/// rows and the relationship list, none of which exist beforehand, so skipping J leads to
		/// null references in C, l and EX. dctParams, strRawBody and lstHTTPHeaders are not touched
		/// here.
		/// </summary>
		public void J()
		{
			this.i("");
			this.D("");
			this.M("");
			this.h("");
			this.lstHeaderParams			= new FJA();
			this.lstMethodParams			= new FJA();
			this.lstAliasMapping			= new FJA();
			this.lstManualHeaders			= new FJA();
			this.L("");
			this.strSoapResponse			= "";
			this.lstNamespaces				= new FJw();
			this.lstNamespaceAliases		= new FJw();
			this.isBulkQuery				= false;
			this.lstRelationshipNames		= new FJE<string>();
			this.queryLocatorValue			= null;
			this.sbXPath					= new FwY();
			this.lstActualDataEntries		= null;
			this.lstActualDataEntry			= null;
			this.strLastElementName			= null;
			this.strLastElement 			= null;
			stkQueryTypeStack				= new FJP();
			intParamIdx						= 0;
			lstParms						= new FJA();
			lstResultRows					= new FJA();
		}

		/// <summary>
		/// Writes the declaration, then the Envelope start tag with the namespace entries, then an
		/// optional Header holding strSOAPHeader, then the Body. A raw body from Q replaces the
		/// whole method element. Otherwise the method element wraps, in this order, method
		/// parameters, manual header start tags, header parameters, alias fragments and manual
		/// header end tags, so the header parameters and alias fragments land inside the manual
		/// header elements.
		/// </summary>
		private string BuildSoapRequest() 
		{
			FwY sbSoapRequest			= new FwY();

			sbSoapRequest.vf("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			sbSoapRequest.vf("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"");

			var dicNS = lstNamespaces.p();
			
			while (dicNS.Wr()) 
			{
				string key		= (string)dicNS.WH();
				sbSoapRequest.vf(" ");

				if (!FvE.Bj(key)) 
				{
					sbSoapRequest.vf(":");
					sbSoapRequest.vf(key);
				}
				sbSoapRequest.vf("=\"");
				sbSoapRequest.vf((string) lstNamespaces.B(key));
				sbSoapRequest.vf("\"");
			}
			sbSoapRequest.vf(">");
			
			//write the header element
			if(!FvE.Bj(strSOAPHeader))
			{
				sbSoapRequest.vf("<SOAP-ENV:Header>");
				sbSoapRequest.vf(strSOAPHeader);
				sbSoapRequest.vf("</SOAP-ENV:Header>");
			}
			sbSoapRequest.vf("<SOAP-ENV:Body>");

			if(!FvE.Bj(Q())) 
			{
				sbSoapRequest.vf(Q());
			} 
			else 
			{
				sbSoapRequest.vf("<");
				sbSoapRequest.vf(strWSDLPrefix);

				sbSoapRequest.vf("");
				sbSoapRequest.vf(strNamespaceQualifier);
				sbSoapRequest.vf("\">");

				// Each FJw holds one pair, and only the first key from its enumerator is read. A
				// null or "" value leaves the parameter out entirely rather than writing an empty
				// element.
				var iterMethodParams = lstMethodParams.L();
				
				while (iterMethodParams.Wr()) 
				{
					FJw fjw			= (FJw)iterMethodParams.WH();
					var iter		= fjw.p();
					string	strParam	= (string)iter.WH();
					string	strParamVal = (string)fjw.B(strParam);
					
					if (strParamVal!= null && !strParamVal.Equals("")) 
					{
						sbSoapRequest.vf("<");
						sbSoapRequest.vf(strParam);
						sbSoapRequest.vf(">");
						sbSoapRequest.vf(FvE.BR(strParamVal));
						sbSoapRequest.vf("</");
						sbSoapRequest.vf(strParam);
						sbSoapRequest.vf(">");
					}
				}

				var manualHeaderIters = lstManualHeaders.L();
				while (manualHeaderIters.Wr()) 
				{
					FJw fjw			= (FJw)manualHeaderIters.WH();
					var iter		= fjw.p();
					string strParam	= (string)iter.WH();
					string strParamVal = (string)fjw.B(strParam);
				
					sbSoapRequest.vf("<");
					sbSoapRequest.vf(strParam);

					if (!FvE.Bj(strParamVal)) 
					{
						sbSoapRequest.vf(" ");
						sbSoapRequest.vf(strParamVal);
					}
					sbSoapRequest.vf(">");
				}

				var iterReqHeaderParams = lstHeaderParams.L();

				while (iterReqHeaderParams.Wr()) 
				{
					FJw fjw			= (FJw)iterReqHeaderParams.WH();
					var iter		= fjw.p();
					string strParam	= (string)iter.WH();
					string strParamVal = (string)fjw.B(strParam);
		
					if (strParamVal!= null && !strParamVal.Equals("")) 
					{
						sbSoapRequest.vf("<");
						sbSoapRequest.vf(strParam);
						sbSoapRequest.vf(">");
						sbSoapRequest.vf(FvE.BR(strParamVal));
						sbSoapRequest.vf("</");
						sbSoapRequest.vf(strParam);
						sbSoapRequest.vf(">");
					}
				}

				// Alias fragments are appended as stored and, unlike parameter values, do not go
				// through FvE.BR.
				var aliasIters = lstAliasMapping.L();
				
				while (aliasIters.Wr()) 
				{
					string strAliasMapping = (string) aliasIters.WH();
					sbSoapRequest.vf(strAliasMapping);
				}

				var closeHeaderIters = lstManualHeaders.L();
				
				while (closeHeaderIters.Wr()) 
				{
					FJw fjw					= (FJw)closeHeaderIters.WH();
					var iters				= fjw.p();
					string strManualHeader	= (string)iters.WH();

					sbSoapRequest.vf("</");
					sbSoapRequest.vf(strManualHeader);
					sbSoapRequest.vf(">");
				}

				sbSoapRequest.vf("</");
				sbSoapRequest.vf(strWSDLPrefix);
				sbSoapRequest.vf(">");
			}
			sbSoapRequest.vf("</SOAP-ENV:Body>");
			sbSoapRequest.vf("</SOAP-ENV:Envelope>");
			string strFinal = sbSoapRequest.ToString();
			
			return strFinal;
		}
		
		/// <summary>
		/// When bulkQuery is false, only the flag changes. When it is true, E sets up the FIE
		/// parser, fresh result lists and an FIz for incoming bytes. strRecordsPath must already be
		/// set through R, or EndsWith throws on null.
		/// </summary>
		public void E(bool bulkQuery) 
		{
			this.isBulkQuery			= bulkQuery;
			
			if (bulkQuery) 
			{
				objActualData			= new FIE(this, this);
				objActualData.F(false);
				objActualData.V(false);
				objActualData.U(false);
				objActualData.c("CheckPendingException=false");
				
				// l builds sbXPath from '/name' segments, so it never ends in '/', and the path is
				// matched against strRecordsPath with Equals. A trailing '/', as in '/a/records/',
				// would stop every record from matching, so FwG.s is given the bounds 0 and Length
				// - 1.
				if (this.strRecordsPath.EndsWith("/")) 
				{
					int endIdx = strRecordsPath.Length;
					this.strRecordsPath = FwG.s(strRecordsPath, 0, endIdx - 1);
				}

				lstResultSet = new FJA();

				lstResultRows = new FJA();

				iHex = new FIz();
			}
		}

		public void Y() 
		{
			this.w((string)null);
		}

		/// <summary>
		/// Copies the queued HTTP headers onto a new Fzs, then sets SOAPAction, the content type
		/// and the body from BuildSoapRequest, and finally calls c with the service URL. In
		/// finally, g is called on the wrapper whenever its w returns false, on success and on
		/// failure alike.
		/// </summary>
		public void w(string soapActionOverride) 
		{
			if (ctx == null)
			{
				throw FqB.Q("SoapException", "Internal MelmeTro error: ctx is null in call to ExecSoapService");
			}

			Fzs objSoapWrapper			= new Fzs(ctx.We(), soapActionOverride);
			
			try 
			{
				var enuSoapHeaders			= lstHTTPHeaders.p();

				//Add any HTTP Headers to the request:
				while (enuSoapHeaders.Wr()) 
				{
					string strHeaderName	= (string) enuSoapHeaders.WH();
					string strHeaderValue	= (string) lstHTTPHeaders.B(strHeaderName);

					objSoapWrapper.h(strHeaderName, strHeaderValue);
				}

				lstHTTPHeaders.Clear();
				
				// For example, the qualifier "urn:x" and the prefix "update" give the SOAPAction
				// "urn:x/update".
				objSoapWrapper.h("SOAPAction", this.strNamespaceQualifier + "/" + this.strWSDLPrefix);

				objSoapWrapper.M("text/xml; charset=utf-8");
				objSoapWrapper.o(this.BuildSoapRequest());
				objSoapWrapper.E("FireProxyTransfer=False");

				try 
				{
					// Check isBulkQuery, if true set the event listener.
					if (this.isBulkQuery)
						objSoapWrapper.Q(this);
						
					// In bulk mode this object is registered through Q before c runs, so the
					// registration is in place for the whole of c.
					objSoapWrapper.c(this.U());
										
					// Each l adds a '/name' segment and each C cuts it off again, so a fully
					// closed response leaves nothing in sbXPath. Anything left over means some
					// element never closed, and that leftover path goes into the message.
					if(sbXPath.o() != 0)
						throw FqB.Q("SoapException", FvE.Re("The response received from Salesforce was invalid. XPath: {0}", new string[] { sbXPath.ToString() }));
				}
				catch(FvX xTemp)
				{
					// Only an FvX for which FvE.Bj is false on o is rewritten. In that case the
					// response body is reparsed by a second FIE, and the result of qV after
					// selecting the faultstring path replaces the original message.
					if(!FvE.Bj(xTemp.o()))
					{
						//Sometimes due to poorly formed documents you will get a 500 error. In that case we don't want to just
						//surface back a 500 so we need to manually parse the message and display it.
						FIE fireEx = new FIE(null, this);
						fireEx.F(true);
						fireEx.V(true);

						try
						{
							fireEx.Q(objSoapWrapper.E());	
							fireEx.ts("/soapenv:envelope/soapenv:body/soapenv:fault/faultstring");
						}
						catch (Exception)
						{
							//If an exception occurs while trying to parse the document, we want the original exception to be thrown.
							throw new FvX(xTemp.o());
						}

						throw new FvX(fireEx.qV());
					}
				}

				// In bulk mode the data went to the callbacks instead, so the response text is not
				// stored.
				if(!this.isBulkQuery)
					this.strSoapResponse	= objSoapWrapper.E();

				// Callbacks such as y and II cannot stop the exchange themselves, so the error
				// they last stored is raised here, after the response has been handled.
				if(procEx != null)
				{
					throw procEx;
				}
			}
			finally 
			{
				if (!objSoapWrapper.w())
					objSoapWrapper.g();
			}
		}

		/// <summary>
		/// Creates one output row per collected row. The column map comes from the aliasmapping
		/// value of the passed context, but the rows are created through the field ctx and followed
		/// by a call to this.ctx.WP. Every row receives the same name-to-index map through vI.
		/// </summary>
		public void g(FDX ctx)
		{
			var nsColl = J(ctx.WO("aliasmapping"));
			
			for (int i=0; i<lstResultRows.J(); i++)
			{
				FKE rstOut = this.ctx.Wt();
				
				((FKD)(object)rstOut).vG(true);
				((FKD)(object)rstOut).vv((FJA) lstResultRows.k(i));
				((FKD)(object)rstOut).vI(nsColl);

				this.ctx.WP();
			}
		}

		/// <summary>
		/// Turns the alias text into a lookup, then renames the keys of dctParams through it. For
		/// example, {"Account.Name": 0} with "account.name=acct" gives {"acct": 0}. Keys that have
		/// no alias come back lower-cased.
		/// </summary>
		public FJw J(string s) 
		{
			FJw caseMap				= new FJw();
			
			if (!FvE.Bj(s)) 
			{
				//"A=x;B=y;C=z";
				string[] aliasMappings	= FvE.F(s, true, ";");

				foreach(string value in aliasMappings)
				{
					// Elements 0 and 1 become the key and the alias. A piece that yields fewer
					// than two elements makes the index access throw.
					var aliasMapping	= FvE.F(value, true, "=");
					caseMap.V(aliasMapping[0], aliasMapping[1]);
				}
			}

			var retVal					= ApplyAliasMapping(dctParams, caseMap);
			return retVal;
		}

		public void h(string strHeader, string strParamVal) 
		{
			FJw fjwHeader				= new FJw();
			fjwHeader.V(strHeader, strParamVal);
			lstHeaderParams.Add(fjwHeader);
		}
		
		public void U(string strParam, string strParamVal) 
		{
			FJw fjwParam			= new FJw();
			fjwParam.V(strParam, strParamVal);
			lstMethodParams.Add(fjwParam);
		}

		public void A(string sParameter) 
		{
			lstAliasMapping.Add(sParameter);
		}

		public void B(string strHttpHeaderVal, string strHttpHeaderVal2) 
		{
			FJw fjwHeader			= new FJw();
			fjwHeader.V(strHttpHeaderVal, strHttpHeaderVal2);
			lstManualHeaders.Add(fjwHeader);
		}

		public void N(string namespacePrefix) 
		{
			this.lstNamespaces.V("", namespacePrefix);
		}

		public void R(string s) 
		{
			this.strRecordsPath		= s;
		}

		public string L() 
		{
			string retVal			= this.strSoapResponse;
			return retVal;
		}

		public string N() 
		{
			string retVal			= this.strSOAPHeader;
			return retVal;
		}

		public void D(string s) 
		{
			this.strSOAPHeader		= s;
		}

		public string Q() 
		{
			string retVal			= this.strRawBody;
			return retVal;
		}

		public void M(string strWSDLPrefix) 
		{
			this.strWSDLPrefix		= strWSDLPrefix;
		}

		public void h(string s) 
		{
			this.strNamespaceQualifier	= s;
		}

		public void i(string s) 
		{
			this.strSoapAction		= s;
		}

		public string U() 
		{
			string retVal				= this.strServiceURL;
			return retVal;
		}

		public void L(string s) 
		{
			this.strServiceURL		= s;
		}

		public FJA D() 
		{
			FJA retVal				= this.lstResultSet;
			return retVal;
		}

		public byte[] h() 
		{
			byte[] retVal			= this.blobProcValue;
			return retVal;
		}

		/// <summary>
		/// Returns null when coll1 is null. String keys are lower-cased before the lookup in coll2.
		/// Values, which are the column indexes, are copied unchanged, and non-string keys pass
		/// through as they are.
		/// </summary>
		private FJw ApplyAliasMapping(FJw coll1, FJw coll2) 
		{
			if (coll1 == null) 
			{
				return null;
			}

			FJw retVal				= new FJw();
			var enu					= FvE.mm(coll1);
			
			while (enu.Wr()) 
			{
				object item			= enu.WH();
				object value		= coll1.B(item);
				
				if (item is string) 
				{
					string item1		= ((string)item).ToLower();
					string sSelectName	= "";

					if (coll2.ContainsKey(item1)) 
					{
						sSelectName		= "" + coll2.B(item1);
					} 
					else 
					{
						sSelectName		= item1;
					}
					retVal.V(sSelectName, value);
				} 
				else 
				{
					retVal.V(item, value);
				}
			}
			return retVal;
		}
		
		/// <summary>
		/// Pads the list with nulls until it has a slot at idx, then hands value and idx to U. For
		/// example, a list of length 2 with idx 4 gets three nulls and reaches length 5.
		/// </summary>
		private void SetArrayValue(FJA array, object value, int idx) 
		{
			var len		= array.J();

			while (len <= idx) 
			{
				array.Add(null);
				len++;
			}
			
			array.U(value, idx);
		}
		
		/// <summary>
		/// A column name seen for the first time takes the current intParamIdx, and the counter
		/// then moves on. After J, 'Id' and then 'Name' get 0 and 1, and a later 'Id' reuses 0.
		/// </summary>
		private void SetParamValue(FJA lstParamNames, string strTopParam, string value) 
		{

			object objNames			= this.dctParams.B(strTopParam);
			int intArrayIndx		= 0;

			if (objNames == null) 
			{
				intArrayIndx			= this.intParamIdx++;
				dctParams.V(strTopParam, intArrayIndx);
			} 
			else 
			{
				intArrayIndx			= ((int) objNames);
			}

			this.SetArrayValue(lstParamNames, value, intArrayIndx);
		}

		/// <summary>
		/// Callbacks this class does not need are left empty. The ones that carry state are l, C,
		/// II, y, f and Gb.
		/// </summary>
		public void tH(int type, string name)
		{
			// noop
		}

		public void tt(string a, int type, string value)
		{
			//noop
		}

		public void tr(int type, string name)
		{
			//noop
		}

		public void Gv(int type)
		{
			//noop
		}

		public void tO(int type, string ename)
		{
			//noop
		}

		public void tC(string a, string b)
		{
			//noop
		}

		public void tl(string a, bool[] b)
		{
			//noop
		}

		public void f(byte[] a, string b, string c, string d, bool[] e)
		{
			blobProcValue			= a;
		}

		public void Gb(string b)
		{
			lstResultSet.Add(b);
		}

		public void G(string a, string b, string c, string d, string e, bool f)
		{
			//noop
		}

		public void GS(int a)
		{
			//noop
		}

		public void tX(string a, int b, string c) 
		{
			//noop
		}

		/// <summary>
		/// Bytes of type 1 go through iHex into objActualData, which only E(true) creates, so in
		/// any other mode they are ignored. An FDE is kept in procEx instead of propagating, and a
		/// later one overwrites an earlier one.
		/// </summary>
		public void y(int type, long lval, int lvalsize, byte[] lvalbin)
		{
			if (type == 1 && objActualData != null)
			{
				try
				{
					iHex.s(lvalbin);
					objActualData.Q(iHex.Wj());
				}
				catch (FDE ex)
				{
					procEx			= ex;
				}
			}
		}

		/// <summary>
		/// Text is gathered only while strLastElement is non-null. l sets it to "" on every start
		/// tag and C sets it back to null on every end tag, so only leaf text survives. In
		/// &lt;a&gt;x&lt;b&gt;y&lt;/b&gt;z&lt;/a&gt;, "x" is wiped when b opens, "y" is used when b
		/// closes, and "z" is dropped.
		/// </summary>
		public void II(string strText)
		{
			try 
			{
				if(strLastElement != null)
				{
					strLastElement			+= FvE.Bz(strText);
				}
			} 
			catch (Exception) 
			{
				strLastElement			= "";
				procEx					= FqB.Q("soap", "Unable to process SOAP response, conversion from byte to string failed.");
			}
		}

		public void IW(string s)
		{
			//noop
		}
		
		/// <summary>
		/// Runs while sbXPath still ends with the closing element. Closing a record finishes a row.
		/// Each child row in lstParms gets the parent's non-null values copied into the same
		/// positions and becomes a result row. Without child rows, the parent row is added unless
		/// isInsert is set or the nested, non-array, isNew case holds.
		/// </summary>
		public void C(string elName, string strElementName, string strQualifiedName, bool isOpen) 
		{
			strElementName			= StripPrefix(strElementName);
			string strCurPath		= this.sbXPath.ToString();
			
			if(strCurPath.Equals(strRecordsPath)) 
			{
				if(queryLocatorValue != null && lstActualDataEntries != null) 
				{
					// The query locator read before this record is stored in the column
					// "rows@next" of the row.
					this.SetParamValue(lstActualDataEntries, "rows@next", queryLocatorValue);
				}
				if(this.lstParms.J() > 0)
				{
					for(int i = 0; i < lstParms.J(); i++) 
					{
						FJA lstParamVals	= (FJA) this.lstParms.Y(i);
						
						if(lstActualDataEntries != null)
						{
							for(int j = 0; j < lstActualDataEntries.J(); j++)
							{
								object tempObj			= lstActualDataEntries.Y(j);
								if(tempObj != null)
								{
									this.SetArrayValue(lstParamVals, tempObj, j);
								}
							}
						}
												
						lstResultRows.Add(lstParamVals);
					}

					// Empty the parm resultset
					this.lstParms			= new FJA();

				} else 
				{
					if (!(lstActualDataEntries == null || isInsert)) 
					{
						if (!((isNestedParse && !isArray) &&  isNew)) 
						{
							lstResultRows.Add(lstActualDataEntries);
						}
					}
				}
				lstActualDataEntries		= null;
				isArray						= false;

				if (isNestedParse) 
				{
					stkQueryTypeStack.N();
				}
			}

			if (isNestedParse)
			{
				// objDone is the entry returned by F, unless E reports zero entries. Closing the
				// element it was pushed for pops it, and closing a records element while pending
				// moves the finished child row into lstParms.
				Fqz objDone = stkQueryTypeStack.E() == 0 ? null : (Fqz)stkQueryTypeStack.F();

				if (objDone != null && objDone.D.Equals(strElementName))
				{
					stkQueryTypeStack.N();
					if (objDone.D.Equals("records") && pending)
					{
						this.lstParms.Add(lstActualDataEntry);
						lstActualDataEntry			= null;
					}
				} else 
				{
					if(lstRelationshipNames.Contains(strElementName.ToLower()))
						pending					= false;
				}
			}

			// These three values are read only outside a record, and only when k finds the
			// matching 'result/...' segment in the path.
			if (strElementName.Equals("done") && lstActualDataEntries == null && sbXPath.k("result/done") != -1) 
			{
				strDoneValue				= strLastElement;				
			}
			else if (strElementName.Equals("queryLocator") && lstActualDataEntries == null && sbXPath.k("result/queryLocator") != -1) 
			{
				queryLocatorValue			= strLastElement;
			}
			else if (strElementName.Equals("size") && lstActualDataEntries == null && sbXPath.k("result/size") != -1) 
			{
				sizeValue					= strLastElement;
			}
			else 
			{
				if (lstActualDataEntries != null && strLastElementName != null && strLastElement != null) 
				{
					FJA insertinto;
					if(pending)
					{
						insertinto = lstActualDataEntry;
					}
					else
					{
						insertinto = lstActualDataEntries;
					}

					if(insertinto != null)
					{
						this.SetParamValue(insertinto, strLastElementName, strLastElement);
					}
				}
			}
			// The cut point is the value of o minus the name and its '/'. This removes the segment
			// l appended, so closing records in '/a/records' leaves '/a'.
			int endIndex				= sbXPath.o() - (strElementName.Length + 1);
			sbXPath.Y(endIndex);
			strLastElement				= null;
			strLastElementName			= null;
		}

		private string StripPrefix(string strQualifiedName) 
		{
			string retVal 				= strQualifiedName;
			int intPrefix 				= strQualifiedName.IndexOf(":");
			
			if (intPrefix != -1) 
			{
				retVal					= FwG.A(strQualifiedName, intPrefix + 1);
			}
			return retVal;
		}
		
		public void Iv(string sName)
		{
			//noop
		}
		
		public void Xr(string name, string[] prefixes)
		{
			//noop
		}
		
		public void Ib(string prefix)
		{
			//noop
		}
		
		public void IS(string prefix)
		{
			//noop
		}
		
		public void If(string name)
		{
			// noop
		}

		public void XO(string a, string b) 
		{
			//noop
		}

		/// <summary>
		/// Appends '/name' to sbXPath and starts a new row on reaching strRecordsPath exactly.
		/// Inside a record, the column name is read from sbXPath just past the records path and its
		/// '/'. With nested parsing, the name is instead built from the type on top of the stack:
		/// type '.' name, or the bare name for AggregateResult.
		/// </summary>
		public void l(string a, string strElementName, string strQualifiedName, bool isClosed) 
		{
			strElementName				= StripPrefix(strElementName);
			sbXPath.vf("/" + strElementName);
			string strCurPath			= this.sbXPath.ToString();
			
			if(strCurPath.Equals(strRecordsPath)) 
			{
				lstActualDataEntries	= new FJA();
				
				if(isNestedParse)
					this.PushQueryType(strElementName);
			}
			if (sbXPath.k(strRecordsPath) != -1 && sbXPath.o() > strRecordsPath.Length && lstActualDataEntries != null) 
			{
				strLastElementName		= FwG.o(sbXPath, strRecordsPath.Length + 1);
				
				if(isNestedParse) 
				{
					if(lstRelationshipNames.Contains(strElementName.ToLower())) 
					{
						Fqz objNode		= this.PushQueryType(strElementName);

						// A relationship element without a usable type pushes nothing and sets
						// pending, so the records inside it become child rows. One with a type
						// sets isArray.
						if(objNode == null)
							pending		= true;
						else
							isArray		= true;
						
						strLastElementName = null;
					} 
					else 
					{
						if (pending) 
						{
							if(strElementName.Equals("records")) 
							{
								strLastElementName		= null;
								this.PushQueryType(strElementName);
								lstActualDataEntry		= new FJA();
							} 
							else 
							{
								Fqz objNode				= (Fqz) stkQueryTypeStack.F();
								// For example, a top entry whose V is 'Account' and the element
								// 'Name' give the column 'Account.Name'.
								strLastElementName		= objNode.V + "." + strElementName;
							}
						} 
						else 
						{
							Fqz objNode				= (Fqz) stkQueryTypeStack.F();

							if (objNode.V.ToLower().Equals("aggregateresult")) 
							{
								strLastElementName	= strElementName;
							}
							else 
							{
								strLastElementName	= objNode.V + "." + strElementName;
							}
						}
					}
				}
			}
			else 
			{
				strLastElementName = null;
			}
			strLastElement = "";
		}

		/// <summary>
		/// owner, who and what, in any case, are pushed with the element name as both D and V.
		/// Otherwise, the first 'type' attribute whose value contains ':' supplies V, so
		/// 'sf:Account' gives 'Account'. If there is none, nothing is pushed and null is returned.
		/// This needs objActualData, which only E(true) creates.
		/// </summary>
		private Fqz PushQueryType(string a)
		{
			if (a.ToLower().Equals("owner") || a.ToLower().Equals("who") || a.ToLower().Equals("what"))
			{
				Fqz ret		= new Fqz();
				ret.D		= a;
				ret.V		= a;
				stkQueryTypeStack.h(ret);

				return ret;
			}

			String attNameXsince		= null;
			String sValue				= null;
			FJA XsiAttr					= objActualData.qe();

			for (int i = 0; i < XsiAttr.J(); i++)
			{
				attNameXsince = ((FIU) XsiAttr.k(i)).Q();
		
				if (attNameXsince.Equals("type")) 
				{
					sValue = ((FIU) XsiAttr.k(i)).g();
				}

				if(sValue != null)
				{
					int sIndex					= sValue.IndexOf(":");
					
					if (sIndex != -1) 
					{
						Fqz ret					= new Fqz();
						ret.D					= a;
						ret.V					= FwG.A(sValue, sIndex + 1);
						stkQueryTypeStack.h(ret);

						return ret;
					}
				}
			}

			return null;
		}

		public void XC(string a, string b) 
		{
			//noop
		}

		public void c(bool nestedParse) 
		{
			isNestedParse				= nestedParse;
		}

		/// <summary>
		/// Adds each name lower-cased, which matches the lower-cased lookups in l and C.
		/// </summary>
		public void EX(string s) 
		{
			string[] namesCollection		= FvE.F(s, true, ",");

			foreach(string name in namesCollection)
			{
				lstRelationshipNames.Add(name.ToLower());
			}
		}

		/// <summary>
		/// When set, the finished record row is left out of the results, although child rows are
		/// still added.
		/// </summary>
		public void EE(bool a)
		{
			isInsert					= a;
		}

		public void Ew(bool b)
		{
			isNew						= b;
		}
	}
}
