/*
 * Builds an OData Atom XML response from a stream of records. oJ reads settings from the request
 * data and fills schemaMap, selectList and the key and link fields. lU then handles each record:
 * BeginResponse writes the feed header once, and WriteMainModule adds the record's entry. ob
 * closes the output through FinalizeResult. In feed mode, entries collect in atomResponse and
 * write(ues) passes them to the response stream after every 151 buffered entries and at the end;
 * with the FormatAsEntry option a single standalone entry is produced and a second record raises
 * an error.
 */
using System;

namespace cia160o
{

	internal class FrO : Fre, Frt
	{

		  private static string INDENT = "  ";
		  private static string INDENT2 = INDENT + INDENT;
		  private static string INDENT3 = INDENT2 + INDENT;
		  private static string INDENT4 = INDENT3 + INDENT;
		  private static string INDENT5 = INDENT4 + INDENT;

		  /// <summary>
		  /// Format for Edm.DateTime property values: seconds precision, with no fractional part
		  /// and no offset.
		  /// </summary>
		  public static string DATE_FORMAT = "yyyy-MM-ddTHH:mm:ss"; //$NON-NLS-1$

		  /// <summary>
		  /// These are the Edm type names that C maps schema data types to; they appear as m:type
		  /// attributes, and Frv compares against them to choose how a JSON value is written.
		  /// </summary>
		  public static string STRING_TYPE = "Edm.String"; //$NON-NLS-1$
		  public static string DATETIME_TYPE = "Edm.DateTime"; //$NON-NLS-1$
		  public static string INTEGER_TYPE = "Edm.Int32"; //$NON-NLS-1$
		  public static string BOOLEAN_TYPE = "Edm.Boolean"; //$NON-NLS-1$
		  public static string DOUBLE_TYPE = "Edm.Double"; //$NON-NLS-1$
		  public static string DECIMAL_TYPE = "Edm.Decimal"; //$NON-NLS-1$

		  /// <summary>
		  /// headerWritten is set before WriteHeader runs, so a header that fails is not tried
		  /// again by later records. An Fcv thrown by WriteHeader goes to la, which sets the status
		  /// and writes an error document.
		  /// </summary>
		  private void BeginResponse(Fee ues, FcG data)
		  {
				headerWritten = true;
				try
				{
					 WriteHeader(ues, data);
				}
				catch (Fcv rce)
				{
					 la(ues, rce);
				}
		  }

		  /// <summary>
		  /// Builds one Atom entry for a record and returns it as a string. WriteIdUrlPart must run
		  /// first because the title, id, edit link and Location header all use this record's
		  /// keyBuf and attElementValue.
		  /// </summary>
		  private string WriteEntryId(Fee ues, FcG data)
		  {
				// valueBuf is shared by every record and its whole text is returned at the end,
				// which is why this call comes before any of this record's markup.
				valueBuf.s(0);
				WriteIdUrlPart(data);

				// With FormatAsEntry the entry is the document root, so it carries the namespace
				// declarations that oJ put in attributesBuf. write(ues, key) is also called here
				// so that a POST response gets its Location header and 201 status.
				if (isFormatAsEntry)
				{
					 valueBuf.Gp("<entry");
					 valueBuf.Gp(attributesBuf.ToString());
					 valueBuf.Gp(">\n");
					 write(ues, keyBuf.ToString());
				}
				else
				{
					 valueBuf.Gp("<entry>\n");
				}


				valueBuf.Gp("<title>").Gp(attElementValue).Gp("</title>"); //$NON-NLS-1$ //$NON-NLS-2$
				// The id joins baseLinkUrl, the element name and the key part; for example, base
				// svc/, name Orders and key part (7) give svc/Orders(7) when FFr.C leaves that
				// text unchanged.
				valueBuf.Gp("<id>").Gp(FFr.C(baseLinkUrl) + FFr.C(attElementName) + keyBuf.ToString()).Gp("</id>"); //$NON-NLS-1$


				// The category element is written only when oJ found a non-empty odata:container
				// value.
				if (attSchemaContainer != null && attSchemaContainer.Length > 0)
				{
					 valueBuf.Gp("<category term=\"Internal" + attSchemaContainer + "Schema." + attElementName + "\" scheme=\"http://schemas.microsoft.com/ado/2007/08/dataservices/scheme\" />"); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$ //$NON-NLS-4$
				}


				if (attOdataKey != null && !FWs.fe(data.A(attOdataKey)))
				{
					 valueBuf.Gp("<link rel=\"edit\" title=\"").Gp(attElementName).Gp("\" href=\"").Gp(attElementName).Gp(keyBuf.ToString()).Gp("\"/>"); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$
				}
				valueBuf.Gp("<content type=\"application/xml\">\n").Gp("\t\t<m:properties>\n"); //$NON-NLS-1$ //$NON-NLS-2$
				Fhq schemaItems = schemaMap.A();
				// Properties follow schemaMap, whose keys are lower-cased column names. When a
				// select list exists, only keys found in it are written, and because selectList
				// keys are also lower-cased the match ignores case.
				while (schemaItems.ot())
				{
					 string key = (string) schemaItems.oI();
					 if (selectList.h() > 0)
					 {
//						  If select clause specified AndAlso this attribute is specified by the select clause
						  if (!selectList.ContainsKey(key))
						  {
//								not specified, just continue
								continue;
						  }
					 }

					 string attValue = data.A(key);
					 // The type lookup uses the lower-cased key; only after that is key replaced
					 // by the column's original spelling from ColumnInfo.Name.
					 string attType = C(key);

					 key = x(key);
					 valueBuf.Gp("<d:").Gp(key); //$NON-NLS-1$
					 // m:type, and with it m:null for a missing value, is added only when C
					 // returns a known Edm type. DateTime values are reparsed with the invariant
					 // culture and rewritten in DATE_FORMAT, and Boolean values become the text
					 // true or false from FWs.h.
					 if (!FFr.D(attType))
					 {
						  valueBuf.Gp(" m:type=\"").Gp(attType).Gp("\""); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$
						  if (attValue == null)
						  {
								valueBuf.Gp(" m:null=\"true\""); //$NON-NLS-1$
						  }
						  else if (attType.Equals(DATETIME_TYPE))
						  {
								FWh dtf = FWh.K(attValue, false, System.Globalization.CultureInfo.InvariantCulture);
								attValue = dtf.Uc(DATE_FORMAT);
						  }
						  else if (attType.Equals(BOOLEAN_TYPE))
						  {
								attValue = (FWs.h(attValue, false) ? "true" : "false"); //$NON-NLS-1$ //$NON-NLS-2$
						  }
					 }

					 // A null value closes the element as empty, as in <d:Name m:type="Edm.String"
					 // m:null="true"/>; otherwise the value passes through FFr.C between an
					 // opening and a closing tag.
					 if (attValue == null)
					 {
						  valueBuf.Gp("/>"); //$NON-NLS-1$
					 }
					 else
					 {
						  valueBuf.Gp(">").Gp(FFr.C(attValue)).Gp("</d:").Gp(key).Gp(">"); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$
					 }
				}
				valueBuf.Gp("\t\t</m:properties>\n"); //$NON-NLS-1$
				valueBuf.Gp("</content>\n"); //$NON-NLS-1$
				valueBuf.Gp("</entry>"); //$NON-NLS-1$

				string currentValueBuf = valueBuf.ToString();
				return currentValueBuf;
		  }

		  /// <summary>
		  /// Builds keyBuf as the parenthesized key part used in ids, links and the Location
		  /// header, and sets attElementValue, which is also the entry title. The value comes from
		  /// the odata:key column when FFr.D is false for it, and otherwise from the record counter
		  /// idx. A key column of type string gets single quotes, so key 42 gives ('42') for a
		  /// string column and (42) for any other.
		  /// </summary>
		  protected internal void WriteIdUrlPart(FcG data)
		  {
				keyBuf.s(0);
				keyBuf.Gp("(");
				if (attOdataKey != null && !FFr.D(data.A(attOdataKey)))
				{
					 attElementValue = FFr.C(data.A(attOdataKey));
				}
				else
				{
					 attElementValue = idx.ToString();
				}
				// P is given a lower-cased key because oJ stores schemaMap keys lower-cased. A
				// missing odata:key or an unknown column yields an empty type, which takes the
				// unquoted branch.
				string keyType = attOdataKey != null ? P(attOdataKey.ToLower()) : "";
				if (keyType.ToLower().Equals("string"))
				{
					 keyBuf.Gp("'" + FFr.C(attElementValue) + "'");
				}
				else
				{
					 keyBuf.Gp(attElementValue);
				}
				keyBuf.Gp(")");
		  }

		  /// <summary>
		  /// Returns the original-case column name for a lower-cased key, or an empty string when
		  /// FFr.D holds for the key or schemaMap lacks it.
		  /// </summary>
		  protected internal string x(string key)
		  {
				string result;
				if (FFr.D(key) || !schemaMap.ContainsKey(key))
				{
					 result = ""; //$NON-NLS-1$
				}
				else
				{
					 ColumnInfo xtd = (ColumnInfo) schemaMap.f(key);
					 result = xtd.Name;
				}
				return result;
		  }

		  /// <summary>
		  /// Same lookup as x, but returns the column's raw schema type text, which C then maps to
		  /// an Edm type.
		  /// </summary>
		  protected internal string P(string key)
		  {
				string result;
				if (FFr.D(key) || !schemaMap.ContainsKey(key))
				{
					 result = ""; //$NON-NLS-1$
				}
				else
				{
					 ColumnInfo xtd = (ColumnInfo) schemaMap.f(key);
					 result = xtd.DataType;
				}
				return result;
		  }

		  protected internal FOq atomResponse = new FOq();
		  /// <summary>
		  /// headerWritten means the feed header was started, entryWritten means the single
		  /// FormatAsEntry entry is stored, and responseWritten decides whether la reports 500 or
		  /// 400.
		  /// </summary>
		  private bool headerWritten = false;
		  private bool entryWritten = false;
		  private bool responseWritten = false;
		  /// <summary>
		  /// When this is null, write(ues) falls back to ues.k.
		  /// </summary>
		  public Fri responsStream = null;

		  protected internal FcG rssData = null;
		  private string singleEntry = "";
		  protected internal string baseLinkUrl = "";
		  protected internal string attElementName = "";
		  private bool isFormatAsEntry = false;
		  private Fer schema = null;
		  private string baseHttpMethod = null;
		  protected internal FhM selectList = new FhM();
		  private FOq valueBuf = new FOq();
		  private FOq attributesBuf = new FOq();
		  protected internal FOq keyBuf = new FOq();
		  internal string attElementValue = "";
		  protected internal FhM schemaMap = new FhM();
		  private string attOdataKey = null;
		  /// <summary>
		  /// bufferedCount counts entries since the last flush. idx counts all records, starting at
		  /// 1 for the first, and is the fallback key value.
		  /// </summary>
		  protected internal int bufferedCount = 0;
		  protected internal int idx = 0;
		  private string attSchemaContainer = ""; //$NON-NLS-1$

		  /// <summary>
		  /// Pairs a column's original-case name with its schema type text; oJ stores it in
		  /// schemaMap under the lower-cased name.
		  /// </summary>
		  protected internal sealed class ColumnInfo
		  {

				public string Name;
				public string DataType;

				public ColumnInfo(string key, string DataType)
				{
					 this.Name = key;
					 this.DataType = DataType;
				}

		  }

		  /// <summary>
		  /// In feed mode the header is written first if no record arrived, so an empty result is
		  /// still a complete feed when FinalizeResult closes it.
		  /// </summary>
		  public void ob(Fee ues)
		  {
				if (!headerWritten && !isFormatAsEntry)
				{
					 BeginResponse(ues, null);
				}
				FinalizeResult(ues);
		  }

		  /// <summary>
		  /// The status is set only while the current one is below 400, so an earlier error status
		  /// is kept. Exceptions while reading or setting the status are ignored so that the error
		  /// body is still written.
		  /// </summary>
		  public void la(Fee ues, Fcv rce)
		  {
				FtM context = FLe.D();
				if (context != null)
				{
					 //Only set the default response attributes if we're not over a 400 error already
					 try
					 {
						  if (context.G().L() < 400)
						  {
								//Only set the error to 500 if we've started writing the response
								//otherwise use the normal 400 status until we can return a proper
								//status (This way the response will return, but will indicate
								//the status in the body of the response)
								if (responseWritten)
								{
									 context.G().H(500);
								}
								else
								{
									 context.G().H(400);
								}
						  }
					 }
					 catch (Exception)
					 {
					 }
				}
				FormatError(ues, rce);
		  }

		  /// <summary>
		  /// Prepares per-response state before any record is handled; every other method relies on
		  /// the fields set here.
		  /// </summary>
		  public virtual void oJ(Fee ues)
		  {
				if (FFr.L("FormatAsEntry", ues.bje))
				{
					 isFormatAsEntry = true;
				}

				// rssData is taken from ues.s() only when no value was set before.
				if (rssData == null)
				{
					 rssData = ues.s();
				}
				baseHttpMethod = rssData.A("");

				// The schema comes from the first item of ues.bje.k when it has items, and
				// otherwise from ues.bje.p by the _opname value. It may stay null, in which case
				// schemaMap stays empty and entries get no properties.
				if (ues.bje.k.i() > 0)
				{
					 Fcr schemaObj = (Fcr) ues.bje.k.L();
					 if (schemaObj != null)
					 {
						  schema = schemaObj.V();
					 }
				}
				else
				{
					 string operationName = rssData.bI("_opname", false); //$NON-NLS-1$
					 if (operationName != null)
					 {
						  schema = (Fer) ues.bje.p.f(operationName);
					 }
				}

				if (rssData != null && rssData.A("odata:title") != null)
				{
					 attElementName = rssData.A("odata:title"); //$NON-NLS-1$
					 baseLinkUrl = rssData.A("odata:link"); //$NON-NLS-1$
					 if (baseLinkUrl == null)
					 {
						  baseLinkUrl = ""; //$NON-NLS-1$
					 }
					 int rscIdx = baseLinkUrl.IndexOf(".rsc"); //$NON-NLS-1$
					 if (rscIdx > -1)
					 {
						  // Don't incorporate the .rsc into link URLs. OData consumers don't expect to see it.
						  baseLinkUrl = FOv.j(baseLinkUrl, 0, rscIdx + 4) + "/"; //$NON-NLS-1$
					 }
				}
				// These declarations are needed only when the entry is the document root; in feed
				// mode WriteHeader declares the namespaces on the feed element.
				if (isFormatAsEntry && attributesBuf != null)
				{
					 attributesBuf.Gp(" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\""); //$NON-NLS-1$
					 attributesBuf.Gp(" xmlns=\"").Gp("http://www.w3.org/2005/Atom").Gp("\""); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$
					 attributesBuf.Gp(" xmlns:m=\"").Gp("http://schemas.microsoft.com/ado/2007/08/dataservices/metadata").Gp("\""); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$
					 attributesBuf.Gp(" xmlns:info=\"").Gp("http://www.ops.example/ns?Ops/v2/").Gp("\""); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$
					 attributesBuf.Gp(" xml:base=\"").Gp(baseLinkUrl).Gp("\""); //$NON-NLS-1$ //$NON-NLS-2$
				}

				// Each selected name is stored lower-cased, mapped to its original spelling, so it
				// can be matched against the lower-cased schema keys.
				string strSelectVal = rssData.bI("odata:select", true); //$NON-NLS-1$
				if (!FFr.D(strSelectVal))
				{
					 string[] selectVals = FWs.AM(strSelectVal, true);
					 for (int i = 0;i < selectVals.Length;i++)
					 {
						  selectList.O(selectVals[i].ToLower(), selectVals[i]);
					 }
				}

				if (schema != null)
				{
					 for (int i = 0; i < schema.G.K(); i++)
					 {
						  Fdz childSchema = (Fdz) schema.G.T(i);

						  // The column name comes from childSchema.O, or from childSchema.J when
						  // FWs.fe is true for O, and the type text comes from childSchema.c.
						  string key = childSchema.O;
						  if (FWs.fe(key))
						  {
								key = childSchema.J; //$NON-NLS-1$
						  }

						  string valueType = childSchema.c; //$NON-NLS-1$

						  schemaMap.O(key.ToLower(), new ColumnInfo(key, valueType));
					 }
				}

				attOdataKey = rssData.A("odata:key"); //$NON-NLS-1$
				if (attOdataKey != null && attOdataKey.IndexOf(':') > -1)
				{
					 attOdataKey = FOv.h(attOdataKey, attOdataKey.IndexOf(':') + 1);
				}
				attSchemaContainer = rssData.A("odata:container"); //$NON-NLS-1$

		  }

		  /// <summary>
		  /// In feed mode the header is written before the first record's entry.
		  /// </summary>
		  public void lU(Fee ues, FcG data)
		  {
				if (!headerWritten && !isFormatAsEntry)
				{
					 BeginResponse(ues, data);
				}
				WriteMainModule(ues, data);
		  }

		  /// <summary>
		  /// Maps a lower-cased column key to an Edm type through its schema type, ignoring case:
		  /// string or null gives Edm.String, date or datetime gives Edm.DateTime, int or integer
		  /// gives Edm.Int32, and bool or boolean gives Edm.Boolean. An unknown column gets an
		  /// empty type from P, which matches none of these, so the result is empty and the column
		  /// is written without m:type.
		  /// </summary>
		  protected internal string C(string urKey)
		  {
				string schemaType = P(urKey);
				string result;
				if (schemaType == null || schemaType.ToLower().Equals("string")) //$NON-NLS-1$
				{
					 result = STRING_TYPE;
				}
				else if (schemaType.ToLower().Equals("datetime") || schemaType.ToLower().Equals("date")) //$NON-NLS-1$ //$NON-NLS-2$
				{
					 result = DATETIME_TYPE;
				}
				else if (schemaType.ToLower().Equals("int") || schemaType.ToLower().Equals("integer")) //$NON-NLS-1$ //$NON-NLS-2$
				{
					 result = INTEGER_TYPE;
				}
				else if (schemaType.ToLower().Equals("bool") || schemaType.ToLower().Equals("boolean")) //$NON-NLS-1$ //$NON-NLS-2$
				{
					 result = BOOLEAN_TYPE;
				}
				else if (schemaType.ToLower().Equals("double")) //$NON-NLS-1$
				{
					 result = DOUBLE_TYPE;
				}
				else if (schemaType.ToLower().Equals("decimal")) //$NON-NLS-1$
				{
					 result = DECIMAL_TYPE;
				}
				else
				{
					 result = ""; //$NON-NLS-1$
				}
				return result;

		  }

		  /// <summary>
		  /// Sends the text of atomResponse to responsStream, or to ues.k when that is null; with
		  /// neither set, nothing is sent. Any failure is rethrown as an Fcv with code
		  /// rsb:ds_response and the text from FXt.L for the original error.
		  /// </summary>
		  protected internal void write(Fee ues)
		  {
				try
				{
					 byte[] writeData = null;
					 Fri responseStream = responsStream;
					 writeData = FXr.r(atomResponse.ToString());
					 if (responseStream == null && ues.k != null)
					 {
						  responseStream = ues.k;
					 }
					 if (responseStream != null)
					 {
						  responseStream.oH(writeData);
						  responseStream.cX();
					 }

					 atomResponse.s(0);

				}
				catch (Exception e)
				{
					 throw new Fcv("rsb:ds_response", "Unable to write an ATOM feed to the response stream." + "The write failed because of the following error." + FXt.L(e)); //$NON-NLS-1$ //$NON-NLS-2$
				}
		  }

		  /// <summary>
		  /// Writes no body. For a POST request, taken from the empty-named rssData value in oJ and
		  /// compared by FOv.V, it sets a Location header built from the base link, element name
		  /// and key part, plus statuscode 201.
		  /// </summary>
		  protected internal void write(Fee ues, string attId)
		  {
				if (baseHttpMethod != null && FOv.V(baseHttpMethod, "post"))
				{
					 if (ues.L("") != null)
					 {
						  ues.L("").bS("Location", baseLinkUrl + attElementName + attId);
						  ues.L("").bS("statuscode", "201");
					 }
				}

		  }

		  /// <summary>
		  /// Builds an XML error document with the M() value of the Fcv as the code and its A()
		  /// value as the message, then sends it. isFormatAsEntry is then set so that a later ob
		  /// emits no feed closing tags after the error. Failures are ignored here because this
		  /// already runs on the error path.
		  /// </summary>
		  protected internal virtual void FormatError(Fee ues, Fcv rce)
		  {
				try
				{
					 ues.L("").bS("Content-Type", "application/xml;charset=utf-8");
					 atomResponse.Gp("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n"); //$NON-NLS-1$
					 atomResponse.Gp("<error xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n"); //$NON-NLS-1$
					 atomResponse.Gp("<code>" + FFr.C(rce.M()) + "</code>\r\n"); //$NON-NLS-1$ //$NON-NLS-2$
					 atomResponse.Gp("<message>" + FFr.C(rce.A()) + "</message>\r\n"); //$NON-NLS-1$ //$NON-NLS-2$
					 atomResponse.Gp("</error>"); //$NON-NLS-1$
					 write(ues);
					 isFormatAsEntry = true;

				}
				catch (Exception)
				{
				}
		  }

		  /// <summary>
		  /// Writes the XML declaration, the feed element with its namespaces and xml:base, and
		  /// then the title, id, updated, any schema.n() text and the self link. updated uses
		  /// atom:updated when it is given and FFr.f() otherwise, and m:count is added only when
		  /// odata:count has a value.
		  /// </summary>
		  protected internal virtual void WriteHeader(Fee ues, FcG data)
		  {

				atomResponse.Gp("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n"); //$NON-NLS-1$
				atomResponse.Gp("<feed xmlns=\"http://www.w3.org/2005/Atom\" "); //$NON-NLS-1$
				atomResponse.Gp("xml:base=\"" + baseLinkUrl + "\" "); //$NON-NLS-1$ //$NON-NLS-2$
				atomResponse.Gp("xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" "); //$NON-NLS-1$
				atomResponse.Gp("xmlns:info=\"http://www.ops.example/ns?Ops/v2/\" "); //$NON-NLS-1$
				atomResponse.Gp("xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\""); //$NON-NLS-1$
				atomResponse.Gp(">\r\n"); //$NON-NLS-1$

				atomResponse.Gp(INDENT + "<title type=\"text\">"); //$NON-NLS-1$
				atomResponse.Gp(attElementName);
				atomResponse.Gp("</title>\r\n"); //$NON-NLS-1$

				atomResponse.Gp(INDENT + "<id>" + baseLinkUrl + attElementName + "/</id>\r\n"); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$ //$NON-NLS-4$

				atomResponse.Gp(INDENT + "<updated>"); //$NON-NLS-1$
				if (rssData.bI("atom:updated", true) == null) //$NON-NLS-1$
				{
					 atomResponse.Gp(FFr.f());
				}
				else
				{
					 atomResponse.Gp(rssData.bI("atom:updated", true)); //$NON-NLS-1$
				}
				atomResponse.Gp("</updated>\r\n"); //$NON-NLS-1$

				if (schema != null)
				{
					 atomResponse.Gp(schema.n());
				}

				atomResponse.Gp(INDENT + "<link rel=\"self\" title=\"" + attElementName + "\" href=\"" + attElementName + "\" />\r\n"); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$ //$NON-NLS-4$

				string attCountVal = rssData.bI("odata:count", true); //$NON-NLS-1$
				if (!FFr.D(attCountVal))
				{
					 atomResponse.Gp(INDENT + "<m:count>" + attCountVal + "</m:count>"); //$NON-NLS-1$ //$NON-NLS-2$
				}

		  }

		  protected internal virtual void WriteMainModule(Fee ues, FcG data)
		  {
				idx++;
				// In FormatAsEntry mode the entry is stored in singleEntry and sent only by
				// FinalizeResult. A second record sets responseWritten, so that la reports 500,
				// and then throws.
				if (isFormatAsEntry)
				{
					 if (!entryWritten)
					 {
						  singleEntry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>"; //$NON-NLS-1$
						  singleEntry += WriteEntryId(ues, data);
						  entryWritten = true;
					 }
					 else
					 {
						  //There are multiple entries for this key-based query
						  //so throw an error
						  responseWritten = true;
						  throw new Fcv("rsb:dataservices", "Multiple entries found for key-based query."); //$NON-NLS-1$ //$NON-NLS-2$
					 }
				}
				else
				{
					 atomResponse.Gp(WriteEntryId(ues, data));
					 bufferedCount++;

					 // Flushing after 151 buffered entries keeps atomResponse from holding the
					 // whole result; the first flush also carries the header.
					 if (bufferedCount > 150)
					 {
						  //flush to output
						  write(ues);
						  bufferedCount = 0;
					 }
				}

		  }
		  /// <summary>
		  /// Feed mode adds an optional next link, with &amp; escaped as &amp;amp; for XML, then
		  /// closes the feed and sends what remains. Entry mode sends singleEntry only if a record
		  /// was stored, so a key-based query with no match sends no body here.
		  /// </summary>
		  protected internal virtual void FinalizeResult(Fee ues)
		  {
				if (!isFormatAsEntry)
				{
					 string nextUrl = ues.s().A("odata:nexturl");
					 if (nextUrl != null)
					 {
						  atomResponse.Gp("<link rel=\"next\" href=\"").Gp(nextUrl.Replace("&", "&amp;")).Gp("\" />\r\n");
					 }
					 atomResponse.Gp("</feed>\r\n"); //$NON-NLS-1$
					 write(ues);

				}
				else
				{
					 if (entryWritten)
					 {
						  atomResponse.Gp(singleEntry);
						  write(ues);
					 }
				}
		  }

	}
}
