using System;
using System.Net.Sockets;
using System.Net.Security;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Management;

namespace QbXmlRequests
{
	/// <summary>
	/// The XML Parser class will allow you to parse XML file contents (or a string that contains the entire file) into a structure that allows you to navigate the XML and get information.
	/// </summary>
	internal sealed class XmlMessageParser : XmlProcessorBase
	{
		internal static char[] XmlDelimiters;

		public XmlMessageParser() : base(null, new object())
		{
		}

		/// <summary>
		/// Convert a string that is a valid XML encoded string into its unencoded equivalent.  This function will take a string that has had all special characters in it marked with a specific escape string to indicate the real character.
		/// </summary>
		public static string UnescapeXml(string text)
		{ 
			string result = "";
			int index = 0;
			while (index < text.Length)
			{
				if (text[index] == '&')
				{
					if (StringUtil.V(text,index,index+4).Equals("&lt;"))
					{
						result = result + '<';
						index += 3;
					}
					else if (StringUtil.V(text,index,index+4).Equals("&gt;"))
					{
						result = result + '>';
						index += 3;
					}
					else if (StringUtil.V(text,index,index+5).Equals("&amp;"))
					{
						result = result + '&';
						index += 4;
					}
					else if (StringUtil.V(text,index,index+6).Equals("&apos;"))
					{
						result = result + '\'';
						index += 5;
					}
					else if (StringUtil.V(text,index,index+6).Equals("&quot;"))
					{
						result = result + '"';
						index += 5;
					}
					else if (StringUtil.V(text,index,index+3).ToLower().Equals("&#x"))
					{
						result = result + '&';
					}
					else if (index+1 < text.Length && text[index+1] == '#')
					{
						// A malformed "&#" with no digits, no ';', or nothing after it is dropped
						// one character at a time. The '&' is lost and the characters after it are
						// copied unchanged.
						if (index+2 >= text.Length) {index++; continue;}  // error in encoding - end of string
						int end = text.IndexOf(';',index+2);
						if (end==-1) {index++; continue;}  // error in encoding - no ';'
						int charCode;
						try
						{
							string digits = StringUtil.V(text,index+2,end);
							if (digits.Length==0) {index++; continue;}  // error in encoding.  Escape code is '&#;'
							// Non-numeric digits make int.Parse throw. The exception is swallowed
							// and index still jumps to the ';', so the whole reference is silently
							// dropped. Example: "&#65;" yields 'A'.
							charCode = int.Parse(digits);
							// The cast to char keeps only the low 16 bits, so codes above 65535
							// wrap around instead of producing a surrogate pair.
							result = result + ((char)charCode);
						}
						catch (Exception)
						{
						}
						index = end;
					}
					else
					{
						result = result + '&';
					}
				}
				else
				{
					result += text[index];
				}
				index++;
			}
			return result;
		}

		/// <summary>Takes a string that contains some XML or text that will be presented inside an XML packet, and encodes it as an XML valid string.  This means that any characters that would be misread when the XML is parsed are encoded to be textual equivalents.  Current characters that are encoded are '&amp;', '&lt;', '&gt;', single and double quotes, and any character to the value of 128 or higher (which will be written as '&amp;#' followed by the character value and ended with ';').  Control characters other than tab, line feed and carriage return are dropped.</summary>
		/// <param name="text">The string to be encoded as an XML escaped string.</param>
		/// <returns>The encoded XML string.</returns>
		public static string EscapeXml(string text)
		{
			string result = "";
			int index = 0;
			while (index < text.Length)
			{
				char current = text[index];
				// Every character above 127 becomes a decimal reference; for example 'é' (233)
				// becomes "&#233;". UnescapeXml reverses this.
				if (current > 127)
				{
					result = result + "&#" + (int)current + ";";
				}
				else if (current < ' ')
				{
					if (current == '\t' || current == '\n' || current == '\r')
					{
						result = result + current;
					}
				}
				else
				{
					switch (text[index])
					{
					case '<':
						result += "&lt;";
						break;
					case '>':
						result += "&gt;";
						break;
					case '\'':
						result += "&apos;";
						break;
					case '"':
						result += "&quot;";
						break;
					case '&':
						// "&#x" or "&#X" is passed through unescaped so existing hex references
						// survive. Any other '&', including "&#" followed by decimal digits,
						// becomes "&amp;".
						if (index+2 < text.Length && text[index+1] == '#' && (text[index+2] == 'x' || text[index+2] == 'X'))
						{
							result = result + '&';
						}
						else
						{
							result += "&amp;";
						}
						break;
					default:
						result = result + text[index];
						break;
					}
				}
				index++;
			}
			return result;
		}

		public static void ValidateXmlText(string text)
		{
			string escaped = EscapeXml(text);
		}

		/// <summary>Get the element data for the opening tag.  If the element is &lt;type&gt;data&lt;/type&gt; then the string 'data' would be returned.  If the currently selected element is a span element, then the sum of all the tags inside of the span would be returned (all opening tags inside the span).</summary>
		/// <returns>The intrinsic data inside the element or a sum of all of the elements inside the current element.</returns>
		public string GetBillAddress(XmlNode node)
		{
			string result;
			if (node==null || asb==null)  // If they don't want an element
			{
				result = "";
			}
			else
			{
				result = m(node.bom,node.bon);
			}
			return result;
		}
		/// <summary>Get the element data for the closing tag.  If the element is &lt;type&gt;data&lt;/type&gt; then the string 'data' would be returned.  If the currently selected element is a span element, then the sum of all the tags inside of the span would be returned (all closing tags inside the span).</summary>
		/// <returns>The intrinsic data inside the element or a sum of all of the elements inside the current element.</returns>
		public string GetShipAddress(XmlNode node)
		{
			string result;
			if (node==null || asb==null)  // If they don't want an element
			{
				result = "";
			}
			else
			{
				result = m(node.boo,node.e);
			}
			return result;
		}

		/// <summary>Get the value of the named attribute.  If the attribute named is not in the element, a no length string will be returned.</summary>
		/// <param name="name">The name of the attribute to fetch the value for.  This is case-sensitive.  The first instance of the attribute will be returned.</param>
		/// <returns>The value of the selected attribute.</returns>
		public string FindValueByName(XmlNode node, string name)
		{
			string result;
			if (node == null || node.v==null)
			{
				result = "";
			}
			else
			{
				result = "";
				for (int j = 0; j < node.v.m(); j++)
				{
					XmlElement attribute = (XmlElement)node.v.A(j);
					if (attribute.f().Equals(name))
					{
						result = attribute.t();
						break;
					}
				}
			}
			return result;
		}
	}


	internal sealed class IndexRange
	{
		public IndexRange(int start, int end)
		{
			Start = start;
			End = end;
		}
		public int Start;
		public int End;
	}


	/// <summary>Container for CreditCardInfo - its fields are added to the request.</summary>
	internal sealed class CreditCardInfo : ValueField, System.ICloneable
	{
		StringField cardNumber;
		IntField expirationMonth;
		IntField expirationYear;
		StringField nameOnCard;
		StringField cardAddress;
		StringField postalCode;
		#region C#
		/// <summary>Default Constructor for the CreditCardInfo class.</summary>
		public CreditCardInfo()
		{
			// The six card fields are created in OnInitialize. The field array order there, 0-5,
			// is the order they are written to the request.
			Configure("CreditCardInfo", 1, 1, 2);
		}
		/// <summary>
		/// Internal method for use only by the project.  Returns a copy of this class.
		/// </summary>
		/// <returns>A copy of the object.</returns>
		public object Clone()
		{
			// This is a shallow copy, so the clone shares the same field objects and setting a
			// value on one changes the other.
			object copy = MemberwiseClone();
			return copy;
		}
		#endregion
		protected internal override void OnInitialize()
		{
			cardNumber = new StringField(null, "", "CreditCardNumber", "CreditCardNumber", 1, 1, 2);
			expirationMonth = new IntField(null, 0, "ExpirationMonth", "ExpirationMonth", 1, 1, 2);
			expirationYear = new IntField(null, 0, "ExpirationYear", "ExpirationYear", 1, 1, 2);
			nameOnCard = new StringField(null, "", "NameOnCard", "NameOnCard", 1, 1, 2);
			cardAddress = new StringField(null, "", "CreditCardAddress", "CreditCardAddress", 1, 1, 2);
			postalCode = new StringField(null, "", "CreditCardPostalCode", "CreditCardPostalCode", 1, 1, 2);
			base.Fields = new RequestField[6];
			base.FieldCount = 6;
			base.Fields[0] = cardNumber;
			base.Fields[1] = expirationMonth;
			base.Fields[2] = expirationYear;
			base.Fields[3] = nameOnCard;
			base.Fields[4] = cardAddress;
			base.Fields[5] = postalCode;
			// The card aggregate requires qbXML 3.0 or later.
			SetMinVersion("3.0");
			MarkValidated();
		}
		/// <summary>The street address printed on the customers billing statement.</summary>
		public string GetCardAddress()
		{
			string value = cardAddress.t();
			return value;
		}
		/// <summary>The month in which the credit card expires which is printed on the customers statement(0-12).</summary>
		public int IsValidated()
		{
			int value = expirationMonth.m();
			return value;
		}
		/// <summary>The year in which the credit card expires which is printed on the customers statement (0-9999).</summary>
		public int IsOwnerPresent()
		{
			int value = expirationYear.m();
			return value;
		}
		/// <summary>Name of the credit card.</summary>
		public string GetNameOnCard()
		{
			string value = nameOnCard.t();
			return value;
		}
		/// <summary>The number of the credit card.</summary>
		public string GetCardNumber()
		{
			string value = cardNumber.t();
			return value;
		}
		/// <summary>The postal code printed on the customers billing statement.</summary>
		public string MarkDirty()
		{
			string value = postalCode.t();
			return value;
		}
		/// <summary>The street address printed on the customers billing statement.</summary>
		public void SetSupportedVersion(string value)
		{ 
			cardAddress.U(value);
		}
		/// <summary>The month in which the credit card expires which is printed on the customers statement(0-12).</summary>
		public void SetExpirationMonth(int value)
		{
			expirationMonth.Iz(value);
		}
		/// <summary>The year in which the credit card expires which is printed on the customers statement (0-9999).</summary>
		public void BuildValueFor(int value)
		{
			expirationYear.Iz(value);
		}
		/// <summary>Name of the credit card.</summary>
		public void SetNameOnCard(string value)
		{ 
			nameOnCard.U(value);
		}
		/// <summary>The number of the credit card.</summary>
		public void SetCardNumber(string value)
		{ 
			cardNumber.U(value);
		}
		/// <summary>The postal code printed on the customers billing statement.</summary>
		public void SetPostalCode(string value)
		{ 
			postalCode.U(value);
		}
	}

	internal sealed class QbRequestMessage : FieldTableBase
	{
		ObjectList parameterNames;
		ObjectList parameterValues;
		internal override string GetRequestPrefix()
		{
			string prefix = requestPrefix;
			return prefix;
		}
		internal override string BuildQueryOpen()
		{
			// For example, a prefix of "Customer" with listType "List" gives
			// "<CustomerQueryRq><ListID>"; the matching close is produced by BuildQueryClose.
			string xml = "<" + requestPrefix + "QueryRq><" + listType + "ID>";
			return xml;
		}
		internal override string BuildQueryClose()
		{
			string xml = "</"+listType+"ID>";
			// IncludeLineItems and IncludeLinkedTxns are emitted only for the "Txn" list type. For
			// any other type these flags are ignored.
			if (listType.Equals("Txn"))
			{
				if (includeLineItems)
				{
					xml += "<IncludeLineItems>true</IncludeLineItems>";
				}
				if (includeLinkedTxns)
				{
					xml += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
				}
			}
			string result = xml + "</" + requestPrefix + "QueryRq>";
			return result;
		}
		internal override string BuildDeleteOpen()
		{
			string xml = "<"+listType+"DelRq><"+listType+"DelType>" + requestPrefix + "</"+listType+"DelType>";
			return xml;
		}
		internal override string BuildDeleteClose()
		{
			string xml = "</"+listType+"DelRq>";
			return xml;
		}
		#region C#
		string requestPrefix="";
		string listType="List";
		ObjectList resultList = new ObjectList();
		bool parseResponse=true;
		bool includeLineItems=false;
		bool includeLinkedTxns=false;
		internal TextBuffer outputBuffer = new TextBuffer();

		/// <summary>General function for adding any XML directly to the request.</summary>
		/// <param name="xml">XML intended to be added into the request.</param>
		/// <exception cref="QbRequestException">201 - XML is empty.</exception>
		public string SendRawXml(string xml)
		{
			if (xml.Length == 0)
			{
				throw new QbRequestException(201,"You cannot send an empty request with the SendRawXML method.");
			}
			afe = "";
			afe = F(xml,0);
			if (parseResponse)
			{
				P.G();
				P.UU(true);
				P.UI(afe);
				ParseResults();
			}
			string result = afe;
			return result;
		}

		/// <summary>Default Constructor for the Query class.</summary>
		public QbRequestMessage(object context, object owner) : base(owner)
		{
			if (context is MessageContext)
			{
				((QbxmlMessage)this).G = (MessageContext)context;
			}
			InitializeLists();
		}

		/// <summary>
		/// The results parsed from the last response.
		/// </summary>
		public ObjectList GetResultList()
		{
			ObjectList results = resultList;
			return results;
		}
		/// <summary>Type of AggregateRq to run.  Options are Txn, List, Report, or XMLQuery.</summary>
		public void SetRequestPrefix(string prefix)
		{
			requestPrefix = prefix;
		}
		/// <summary>Type of EntityQuery, DeleteQuery, or ListQuery to run.  This value should contain the exact name of the request like 'Customer', 'SalesOrder', etc.</summary>
		public void SetListType(string type)
		{
			listType = type;
		}
		#endregion
		protected internal override void InitializeLists()
		{
			parameterNames = new ObjectList();
			parameterValues = new ObjectList();
			resultList = new ObjectList();
		}
		/// <summary>Use this function to add the given QueryField and Value to the request.</summary>
		public void AddParameter(string name, string value)
		{
			parameterNames.Add(name);
			parameterValues.Add(value);
		}
		/// <summary>Gets a QueryField value (RefNumber, ListID, etc.) defined in the request.  The value is empty if it cannot be found.</summary>
		public string GetParameter(string name)
		{
			int index = parameterNames.IndexOf(name);
			string value;
			if (index == -1)
			{
				value = "";
			}
			else
			{
				value = (string)parameterValues.A(index);
			}
			return value;
		}
		/// <summary>A request was succesfully being sent.  Now do something with the response by parsing it into the Valuescollections.</summary>
		protected internal override void ProcessResponse(string response, bool isTest)
		{
			try
			{
				resultList = new ObjectList();
				P.G();
				P.UU(true);
				P.UI(response);
				P.UD("/[1]");
				ObjectList nodes = P.N();
				for (int nodeIndex = 0; nodeIndex < nodes.m(); nodeIndex++)
				{
					XmlNode node = (XmlNode)nodes.k(nodeIndex);
					string name = node.U();
					string value = "";
					if (node.G() == 0)  // If it is a non leaf
					{
						value = node.p();
					}
					else						// If it is a  leaf
					{
						value = P.GetShipAddress(node);
					}
					parameterNames.R(name);
					parameterValues.R(value);
				}
				ParseResults();
			}
			catch (QbSdkException error)
			{
				throw new QbRequestException(901, "Error in XML Parser:" + error.GetMessage(), response);
			}
		}
		protected internal override string BuildRequestXml(int mode, string prefix, string suffix)
		{
			string xml = y(mode) + prefix + BuildItemXml(mode) + suffix + X();
			return xml;
		}
		/// <summary>
		/// Writes each parameter as &lt;name&gt;value&lt;/name&gt; in the order added. In mode 5
		/// the loop stops after the first pair, so only a single aggregate is sent.
		/// </summary>
		protected internal override string BuildItemXml(int mode)
		{
			// Add aggregates (if any)
			TextBuffer builder = new TextBuffer();
			for (int ii = 0; ii < parameterNames.m(); ii++)
			{
				builder.En( "<" + ((string)parameterNames.A(ii)) + ">");
				builder.En( ((string)parameterValues.A(ii)));
				builder.En( "</" + ((string)parameterNames.A(ii)) + ">");
				if (mode == 5)  // if it is a single aggregate
				{
					ii = parameterNames.m();
				}
			}
			string xml = builder.k();
			return xml;
		}
		public override void ResetLists()
		{
			resultList = new ObjectList();
			outputBuffer = new TextBuffer();
			P.G();
			base.ResetLists();
		}
		internal string BuildRequest()
		{
			string request = A() + outputBuffer.k() + X();
			return request;
		}
		/// <summary>
		/// A sign-on ticket error is checked only when aep is non-empty. A messageSetStatusCode
		/// child means the request id was reused, and raises 511. Results are then parsed without
		/// raising per-response errors.
		/// </summary>
		void ParseForReturnedObject(string xml)
		{
			QbSdkException error;
			try
			{
				P.G();
				P.UU(true);
				P.UI(xml);
			}
			catch (QbSdkException parseError)
			{
				error = parseError;
				throw new QbRequestException(901,"Internal error in XML Parser (ParseForReturnedObject)");
			}
			if (!aep.Equals(""))
			{
				error = e(P, -1, "/" + U() + "/SignonMsgsRs/SignonTicketRs");
				if (error != null)
				{
					throw error;
				}
			}
			try
			{
				P.UD("/" + U() + "/" + U() + "MsgsRs");
			}
			catch (QbSdkException parseError)
			{
				error = parseError;
				throw new QbRequestException(901,"Internal error in XML Parser (ParseForReturnedObject)");
			}
			int count = P.k();
			for (int i = 0 ; i < count ; i++)
			{
				if (P.D(i).Equals("messageSetStatusCode"))
				{
					throw new QbRequestException(511,"The QBRequestId has been used previously for another request. Please use a different Id.");
				}
			}
			ParseResults(false);
		}
		/// <summary>
		/// The order of these checks matters: names starting with Item or CreditCard are matched
		/// before suffix stripping. For example, "CustomerQueryRs" gives "Customer" and
		/// "InvoiceAddRs" gives "Invoice".
		/// </summary>
		string GetObjectType(string name)
		{
			string objectType;
			if (name.StartsWith("Item"))
			{
				objectType = "Item";
			}
			else if (name.StartsWith("CreditCardCharge"))
			{
				objectType = "CCCharge";
			}
			else if (name.StartsWith("CreditCardCredit"))
			{
				objectType = "CCCredit";
			}
			else if (name.StartsWith("Class") || name.StartsWith("CustomerType") || name.StartsWith("JobType") || name.StartsWith("PaymentMethod") || name.StartsWith("PayrollItemWage") || name.StartsWith("SalesTaxCode") || name.StartsWith("ShipMethod") || name.StartsWith("SalesRep") || name.StartsWith("VendorType"))
			{
				objectType = "QBLists";
			}
			else if (name.StartsWith("BillToPay") || name.StartsWith("ItemAssembliesCanBuild") || name.StartsWith("ListDeleted") || name.StartsWith("ReceivePaymentToDeposit") || name.StartsWith("Preferences") || name.StartsWith("SalesTaxPaymentCheck") || name.StartsWith("TxnDeleted"))
			{
				objectType = "QBObject";
			}
			else if (name.EndsWith("QueryRs"))
			{
				objectType = StringUtil.V(name,0,name.Length - "QueryRs".Length);
			}
			else if (name.EndsWith("AddRs") || name.EndsWith("ModRs"))
			{
				objectType = StringUtil.V(name,0,name.Length - 5);
			}
			else if (name.EndsWith("Ret"))
			{
				objectType = StringUtil.V(name,0,name.Length - 3);
			}
			else
			{
				objectType = name;
			}
			return objectType;
		}
		void ParseResults()
		{
			ParseResults(true);
		}
		/// <summary>
		/// When the MsgsRs path is missing, the root alone is taken as a single result if it ends
		/// in "Ret". Otherwise every response needs a statusCode made only of digits, or error 901
		/// is raised.
		/// </summary>
		void ParseResults(bool raiseErrors)
		{
			resultList = new ObjectList();
			string path = "/" + U() + "/" + U() + "MsgsRs/";
			if (!P.Uy(path))
			{
				P.UD("/");
				if (P.t().EndsWith("Ret"))
				{
					resultList.R(new ResponseItem(GetObjectType(P.t()),P.q()));
				}
			}
			else
			{
				ObjectList nodes = P.N();
				for (int ii = 0; ii < nodes.m(); ii++)
				{
					XmlNode node = (XmlNode)nodes.k(ii);
					string objectType = GetObjectType(node.U());
					string statusCode = P.FindValueByName(node,"statusCode");
					if (statusCode.Length == 0)
					{
						throw new QbRequestException(901,"Failure to parse error code");
					}
					for (int kk = 0; kk < statusCode.Length; kk++)
					{
						if (statusCode[kk] < '0' || statusCode[kk] > '9')
						{
							throw new QbRequestException(901,"Failure to parse error code");
						}
					}
					int code = int.Parse(statusCode);
					string statusMessage = P.FindValueByName(node,"statusMessage");
					QbSdkException error = L(code,statusMessage,-1);
					string responseXml = P.GetShipAddress(node);
					// When errors are not raised, a failed response is still stored, rebuilt as a
					// minimal wrapper around its opening span so the result count matches the
					// response count.
					if (error != null && error.GetCode() != 0)
					{
						if (raiseErrors)
						{
							// Codes accepted by Lv are passed to T instead of throwing, so those
							// statuses do not stop parsing of the remaining responses.
							if (Lv(code))
							{
								T(code,error.GetMessage());
							}
							else
							{
								throw error;
							}
						}
						responseXml = "<" + U() + "><" + U() + "MsgsRs>" + P.GetBillAddress(node) + "</"+U()+"MsgsRs></"+U()+">";
					}
					try
					{
						resultList.R(new ResponseItem(objectType,responseXml));
					}
					catch (QbSdkException)
					{
						throw new QbRequestException(901,"Internal error in XML Parser (ParseResults).");
					}
				}
			}
		}
		/// <summary>
		/// A string containing the root tag is treated as a full reply. Any other non-empty string
		/// goes to ProcessResponse, and an empty string only resets the lists.
		/// </summary>
		public override void ProcessRequest(string request)
		{
			ResetLists();
			afe = request;
			if (request.IndexOf("<" + U() + ">") != -1)
			{
				ParseForReturnedObject(request);
			}
			else if (!request.Equals(""))
			{
				ProcessResponse(request,false);
			}
		}
		/// <summary>
		/// Each option here is read when y() is true and set from j() otherwise. A set returns an
		/// empty string.
		/// </summary>
		protected internal override string GetRequestValue(ConfigReader context)
		{
			string value;
			if (context.L("QueueAggregate"))
			{
				if (context.y())
				{
					value = BuildRequest();
				}
				else
				{
					value = base.GetRequestValue(context);
				}
			}
			else if (context.L("ParseResponse"))
			{
				if (context.y())
				{
					value = parseResponse.ToString();
				}
				else
				{
					parseResponse = context.j();
					value = "";
				}
			}
			else if (context.L("IncludeLineItems"))
			{
				if (context.y())
				{
					value = includeLineItems.ToString();
				}
				else
				{
					includeLineItems = context.j();
					value = "";
				}
			}
			else if (context.L("IncludeLinkedTxns"))
			{
				if (context.y())
				{
					value = includeLinkedTxns.ToString();
				}
				else
				{
					includeLinkedTxns = context.j();
					value = "";
				}
			}
			else
			{
				value = base.GetRequestValue(context);
			}
			return value;
		}
		protected internal override void OnValidate()
		{
		}
	}

	/// <summary>Use this class to hold info from the ResultCollection property</summary>
	internal sealed class ResponseItem : System.ICloneable
	{
		public object Clone()
		{
			object copy = MemberwiseClone();
			return copy;
		}
		public ResponseItem() : this("", "")
		{
		}
		string responseXml = "";
		string objectName = "";
		/// <summary>Use this general constructor if you wish to create the values to be stored in the response of a Query.</summary>
		/// <param name="name">Internal value to be used by the Query adapter.  You do not need to set this for any functions you would use.</param>
		/// <param name="value">The resulting value which could be an XML file of returned values.</param>
		public ResponseItem(string name, string value)
		{
			responseXml = value;
			objectName = name;
		}
		/// <summary>The resulting value which could be an XML file of returned values.</summary>
		public string GetResponseXml()
		{
			string value = responseXml;
			return value;
		}
	}

	internal sealed class LogSink : ILogSink
	{
		#region C#
		public void WriteLogMessage(string message)
		{
		}
		public void WriteLogEntry(byte[] data, string source, string category, string message, bool[] flags)
		{
		}
		#endregion
	}

	/// <summary>Manage a ReceivePayment from your customer.</summary>
	internal sealed class ReceivePaymentRequest : TransactionBase2
	{
		internal StringField transactionId;
		internal IntField transactionNumber;
		internal StringField timeCreated;
		internal StringField timeModified;
		internal StringField editSequence;
		internal ReferenceField customerRef;
		internal ReferenceField arAccountRef;
		internal DateField transactionDate;
		internal StringField refNumber;
		internal AmountField amount;
		internal ReferenceField paymentMethodRef;
		internal StringField memo;
		internal ReferenceField depositToAccountRef;
		internal AmountField unusedPayment;
		internal AmountField unusedCredits;
		internal AutoApplyBehavior autoApplyBehavior;
		internal DateItemList appliedToTxns;
		internal CreditCardTxnInfo creditCardTxnInfo;
		internal ReferenceField currencyRef;
		internal int autoApplyMode;
		internal override string GetTypeName()
		{
			string name = "ReceivePayment";
			return name;
		}
		internal override int PrimaryChildIndex()
		{
			int index = -1;
			return index;
		}
		internal override int LineGroupIndex()
		{
			int index = -1;
			return index;
		}
		protected internal override void InitializeFields()
		{
			base.j = new RequestField[20];
			afg = 20;
			transactionId = new StringField(this, "", "Id", "TxnID", 2, 0, 0);
			transactionNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			refNumber = new StringField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
			transactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			timeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			timeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			editSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 0, 16);
			customerRef = new ReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
			arAccountRef = new ReferenceField(this, "", "ARAccount", "ARAccountRef", 1, 1, 2);
			paymentMethodRef = new ReferenceField(this, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
			memo = new StringField(this, "", "Memo", "Memo", 1, 1, 2, 4095);
			depositToAccountRef = new ReferenceField(this, "", "DepositToAccount", "DepositToAccountRef", 1, 1, 2);
			amount = new AmountField(this, "", "Amount", "TotalAmount", 1, 1, 2);
			unusedPayment = new AmountField(this, "", "UnusedPayment", "UnusedPayment", 2, 2, 0);
			unusedCredits = new AmountField(this, "", "UnusedCredits", "UnusedCredits", 2, 2, 0);
			creditCardTxnInfo = new CreditCardTxnInfo(this, "CreditCardTxnInfo", "CreditCardTxnInfo", 1, 2, 2);
			appliedToTxns = new DateItemList(this, "AppliedToTxn", "", "AppliedToTxnRet", "", 1, 1, 2);
			currencyRef = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
			ExchangeRateDecimal = new RateField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			// The credit card aggregate requires version 4.1, and currency and exchange rate
			// require 8.0. These limits are set on the fields themselves so the version check can
			// skip or reject them.
			creditCardTxnInfo.SetMinVersion("4.1");
			creditCardTxnInfo.MarkValidated();
			creditCardTxnInfo.SetFilterMode("EXCLUDE");
			autoApplyBehavior = new AutoApplyBehavior(this);
			currencyRef.SetMinVersion("8.0");
			currencyRef.MarkValidated();
			ExchangeRateDecimal.SetMinVersion("8.0");
			// The default mode is 2, so BuildXml writes IsAutoApply 1 unless SetAutoApply changes
			// it.
			autoApplyMode = 2;
			// Slots are filled out of source order on purpose; the array index fixes the element
			// order, so 0-19 must each hold exactly one field. afg must match the array length of
			// 20.
			base.j[ 0] = transactionId;
			base.j[ 1] = timeCreated;
			base.j[ 2] = timeModified;
			base.j[ 3] = editSequence;
			base.j[ 4] = transactionNumber;
			base.j[ 8] = refNumber;
			base.j[ 7] = transactionDate;
			base.j[ 9] = amount;
			base.j[10] = currencyRef;
			base.j[15] = unusedPayment;
			base.j[16] = unusedCredits;
			base.j[14] = depositToAccountRef;
			base.j[ 6] = arAccountRef;
			base.j[12] = paymentMethodRef;
			base.j[ 5] = customerRef;
			base.j[11] = ExchangeRateDecimal;
			base.j[13] = memo;
			base.j[18] = autoApplyBehavior;
			base.j[19] = appliedToTxns;
			base.j[17] = creditCardTxnInfo;
		}
		#region C#
		/// <summary>Default constructor for a ReceivePayment object.</summary>
		public ReceivePaymentRequest(object context, object owner) : base(owner)
		{
			if (context is SessionContext2)
			{
				((QbxmlMessage)this).G = (SessionContext2)context;
			}
			InitializeFields();
		}
		/// <summary>Whether this receivepayment is set to Automatically apply to the oldest open invoice as it makes the payment.</summary>
		public int GetAutoApply()
		{
			int mode = autoApplyMode;
			return mode;
		}
		/// <summary>Whether this receivepayment is set to Automatically apply to the oldest open invoice as it makes the payment.</summary>
		/// <exception cref="QbRequestException">104 - Value out of range for enumeration set.</exception>
		public void SetAutoApply(int mode)
		{
			int value = mode;
			switch (value)
			{
				case 0:
				case 1:
				case 2:
				case 3:
					autoApplyMode = mode;
					break;
				default:
					throw new QbRequestException(104,"Bad value for enumerated field AutoApply.");
			}
		}
		/// <summary>Unique identifier for a received payment.</summary>
		public string GetTransactionId()
		{
			string value = transactionId.t();
			return value;
		}
		/// <summary>An alpha-numeric identifier of the reciept transaction associated with this payment in your back-office product.</summary>
		public string GetRefNumber()
		{
			string value = refNumber.t();
			return value;
		}
		/// <summary>The date on which the check was received.</summary>
		public string IsIncludeLineItems()
		{
			string value = transactionDate.t();
			return value;
		}
		/// <summary>The name of the Customer who provided the payment for goods or services that were sold to your customer and on which payment was received.  This customer will appear in the upper left corner of the receive payment form.</summary>
		public string GetCustomerName()
		{
			string value = customerRef.X();
			return value;
		}
		/// <summary>The &lt;ListID&gt; value of the Customer associated with the payment.</summary>
		public string GetCustomerId()
		{
			string value = customerRef.h();
			return value;
		}
		/// <summary>The name of the Accounts Receivable account associated with the Reveive Payment transaction.  This account should be type &quot;Accounts Receivable&quot;.</summary>
		public string GetArAccountName()
		{
			string value = arAccountRef.X();
			return value;
		}
		/// <summary>The &lt;ListID&gt; value of the Accounts Receivable account associated with the Reveive Payment transaction.</summary>
		public string GetArAccountId()
		{
			string value = arAccountRef.h();
			return value;
		}
		/// <summary>Memo of the payment.</summary>
		public string IsIncludeLinkedTxns()
		{
			string value = memo.t();
			return value;
		}
		/// <summary>Total amount of the payment.</summary>
		public string GetAmount()
		{
			string value = amount.m();
			return value;
		}
		/// <summary>Internal name for the for the bank account in which the check will be deposited.</summary>
		public string GetDepositToAccountName()
		{
			string value = depositToAccountRef.X();
			return value;
		}
		/// <summary>&lt;ListID&gt; for the for the bank account in which the check will be deposited.</summary>
		public string GetDepositToAccountId()
		{
			string value = depositToAccountRef.h();
			return value;
		}
		/// <summary>Payment method as tracked in your back-office product.</summary>
		public string GetPaymentMethodName()
		{
			string value = paymentMethodRef.X();
			return value;
		}
		/// <summary>&lt;ListID&gt; value of PaymentMethod.</summary>
		public string GetPaymentMethodId()
		{
			string value = paymentMethodRef.h();
			return value;
		}
		/// <summary>Amount of the payment that remains after allocation.</summary>
		public string GetUnusedPayment()
		{
			string value = unusedPayment.m();
			return value;
		}
		/// <summary>Credit Card payment information if applicable.</summary>
		public string GetCreditCardTxnInfo()
		{
			string value = creditCardTxnInfo.GetSafeXml();
			return value;
		}
		/// <summary>List of transactions to which this received payment will be added.</summary>
		public ObjectList GetAppliedToTxns()
		{
			ObjectList value = appliedToTxns.GetAdditionalNoteCount();
			return value;
		}
		/// <summary>Reference number for this received payment.</summary>
		public void SetRefNumber(string value)
		{
			refNumber.IK(value);
		}
		/// <summary>The date on which the check was received.</summary>
		public void SetTransactionDate(string value)
		{
			transactionDate.IK(value);
		}
		/// <summary>The name of the Customer who provided the payment for goods or services that were sold to your customer and on which payment was received.  This customer will appear in the upper left corner of the receive payment form.</summary>
		public void SetCustomerName(string value)
		{
			customerRef.i(value);
		}
		/// <summary>The &lt;ListID&gt; value of the Customer associated with the payment.</summary>
		public void SetCustomerId(string value)
		{
			customerRef.X(value);
		}
		/// <summary>The name of the Accounts Receivable account associated with the Reveive Payment transaction.  This account should be type &quot;Accounts Receivable&quot;.</summary>
		public void SetArAccountName(string value)
		{
			arAccountRef.i(value);
		}
		/// <summary>The &lt;ListID&gt; value of the Accounts Receivable account associated with the Reveive Payment transaction.</summary>
		public void SetArAccountId(string value)
		{
			arAccountRef.X(value);
		}
		/// <summary>Memo of the payment.</summary>
		public void SetMemo(string value)
		{
			memo.U(value);
		}
		/// <summary>Total amount of the payment.</summary>
		public void SetAmount(string value)
		{
			amount.S(value);
		}
		/// <summary>Internal name for the for the bank account in which the check will be deposited.</summary>
		public void SetDepositToAccountName(string value)
		{
			depositToAccountRef.i(value);
		}
		/// <summary>&lt;ListID&gt; for the for the bank account in which the check will be deposited.</summary>
		public void SetDepositToAccountId(string value)
		{
			depositToAccountRef.X(value);
		}
		/// <summary>Payment method as tracked in your back-office product.</summary>
		public void SetPaymentMethodName(string value)
		{
			paymentMethodRef.i(value);
		}
		/// <summary>&lt;ListID&gt; value of PaymentMethod.</summary>
		public void SetPaymentMethodId(string value)
		{
			paymentMethodRef.X(value);
		}
		/// <summary>Credit Card payment information if applicable.</summary>
		public void SetCreditCardTxnInfo(string value)
		{
			creditCardTxnInfo.ParseResponse(value);
		}
		#endregion
		protected internal override string ResolveQueryValue(ConfigReader context)
		{
			string value;
			if (context.L("CreditCardTxnInfo") || context.L("CCAggregate"))
			{
				if (context.y())
				{
					value = GetCreditCardTxnInfo();
				}
				else
				{
					SetCreditCardTxnInfo(context.o());
					value = "";
				}
			}
			else if (context.D().StartsWith("CreditCardTxnInfo/CreditCardTxnInputInfo/"))
			{
				if (context.y())
				{
					value = creditCardTxnInfo.SetExtraVersion(StringUtil.Z(context.D(),41));
				}
				else
				{
					creditCardTxnInfo.SetValueByName(StringUtil.Z(context.D(),41), context.o());
					value = "";
				}
			}
			else if (context.D().StartsWith("CreditCardTxnInfo/CreditCardTxnResultInfo/"))
			{
				if (context.y())
				{
					value = creditCardTxnInfo.SetExtraVersion(StringUtil.Z(context.D(),42));
				}
				else
				{
					creditCardTxnInfo.SetValueByName(StringUtil.Z(context.D(),42), context.o());
					value = "";
				}
			}
			else if (context.L("TotalAmountInHomeCurrency")&&context.y())
			{
				int index = base.o.IndexOf(context.D());
				if (index == -1)
				{
					value = "";
				}
				else
				{
					value = (string)base.w.A(index);
				}
			}
			else
			{
				value = base.ResolveQueryValue(context);
			}
			return value;
		}
		/// <summary>
		/// The applied-to list reads its lines from the parser before the base class consumes the
		/// rest of the reply.
		/// </summary>
		protected internal override void PropagateRequest(XmlMessageParser parser)
		{
			appliedToTxns.ReadXml(parser);
			base.PropagateRequest(parser);
		}
		/// <summary>
		/// Any change to a received payment needs qbXML 6.0 or later. Older versions are rejected
		/// with error 752.
		/// </summary>
		protected internal override void ValidateVersion()
		{
			bool supported = base.w("6.0");
			if (!supported) {throw new QbRequestException(752,"QBXMLVersion must be 6.0 or higher to modify Received Payments.");}
		}

		/// <summary>
		/// On an Add (mode 0), a payment with AutoApply left at 0 and an empty AppliedTo list
		/// cannot be built, so error 201 is raised before the base class writes the apply-to XML.
		/// </summary>
		protected internal override string BuildApplyToXml(int mode)
		{
			string xml;
			if (mode == 0 && GetAutoApply() == 0 && this.GetAppliedToTxns().m() == 0)
			{
				throw new QbRequestException(201,"You must specify either the AutoApply property, or individual transactions in the ApplyTo array properties.");
			}
			xml = base.BuildApplyToXml(mode);
			return xml;
		}
	}

    internal sealed class AutoApplyBehavior : RequestField
    {
        private ReceivePaymentRequest payment;

        public AutoApplyBehavior(ReceivePaymentRequest owner)
        {
            payment = owner;
            base.isDefaultSet = true;
            category = 1;
            valueCode = 0;
            alternateCode = 2;
            requestName = "bar";
        }

        internal override int ResolveRequirement(int mode)
        {
            int requirement;
            if (mode == 0)
            {
                requirement = 0;
            }
            else
            {
                requirement = 2;
            }
            return requirement;
        }

        /// <summary>
        /// Incoming values are ignored here, because the state lives in the owner's autoApplyMode
        /// field and is changed through SetAutoApply.
        /// </summary>
        internal override void SetValue(string value)
        {
        }

        internal override string GetSafeXml()
        {
            string xml = "";
            return xml;
        }

        /// <summary>
        /// Always reports a value, so the field is never skipped as empty. Whether it is written is
        /// decided by IsSerializable and BuildXml instead.
        /// </summary>
        internal override bool HasAnyValue()
        {
            bool hasValue = true;
            return hasValue;
        }

        /// <summary>
        /// The auto-apply element is written only for mode 0. For every other mode
        /// ResolveRequirement returns 2 and this field produces no XML.
        /// </summary>
        internal override bool IsSerializable(int mode)
        {
            bool serializable = mode == 0;
            return serializable;
        }

        /// <summary>
        /// Emits the IsAutoApply element from the owning payment's autoApplyMode: 1 writes 0, 2
        /// writes 1, and 3 writes nothing so the AppliedTo lines carry the allocation. Mode 0
        /// throws 201, and any value outside 0-3 throws 999.
        /// </summary>
        internal override string BuildXml()
        {
            string xml;
            int mode = payment.autoApplyMode;
            switch (mode)
            {
                case 0:
                    throw new QbRequestException(201, "You must set the AutoApply property before attempting an Add.");
                case 1:
                    xml = "<IsAutoApply>0</IsAutoApply>";
                    break;
                case 2:
                    xml = "<IsAutoApply>1</IsAutoApply>";
                    break;
                case 3:
                    // Custom mode (3) is only valid with at least one applied-to transaction,
                    // otherwise error 141 is raised before any XML is produced.
                    bool hasTxns = payment.appliedToTxns.HasAnyValue();
                    if (!hasTxns)
                    {
                        throw new QbRequestException(141, "You must set the AppliedTo collection to do a custom ReceivePayment.");
                    }
                    xml = "";
                    break;
                default:
                    throw new QbRequestException(999, "Bad value for AutoApply.");
            }
            return xml;
        }
    }

    /// <summary>A &lt;ListQuery&gt; request with a &lt;Name&gt; tag.</summary>
    internal sealed class ItemCollection : InvoiceLineListBase
    {
        internal ItemCollection(object owner, string listName, string filterName, string returnName, string extraName, int requirement, int addRequirement, int modRequirement) : base(owner, listName, filterName, returnName, extraName, requirement, addRequirement, modRequirement)
        {
        }
        /// <summary>Set the &lt;Name&gt; value using this method.</summary>
        public override void AddLine(string name)
        {
            Lines.Add(new SalesOrderLine(name));
        }
    }
}
