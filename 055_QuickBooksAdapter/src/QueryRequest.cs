/*
 * Builds generic qbXML query and delete requests from an entity name, an ID type and ordered
 * name/value pairs, sends raw XML, and turns responses into ResponseMessage objects in results.
 * GetOpenTag and GetCloseTag give an entityName QueryRq wrapper around an idType ID element, the
 * delete tags give an idType DelRq wrapper, and BuildFieldXml writes the pairs in insertion order.
 * ProcessXmlResponse resets state first. It takes the message-set path when the reply holds the
 * root start tag and the flat path otherwise, and both paths call ParseResponseMessages, which
 * rebuilds results.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class QueryRequest : QbRequestBase
	{
		/// <summary>
		/// The entity name used in every tag. IsVersionSupported sets it and RejectWebExport
		/// returns it.
		/// </summary>
		private string entityName = "";

		/// <summary>
		/// The ID element prefix, "List" by default. SetEntityName sets it and BuildAddRequestClose
		/// returns it, and only "Txn" lets the include flags reach the close tag.
		/// </summary>
		private string idType = "List";

		/// <summary>
		/// Names and values are parallel lists in which a value sits at the same index as its name,
		/// so they must always be added together.
		/// </summary>
		private ItemList elementNames = null;

		private ItemList elementValues = null;

		private ItemList results = new ItemList();

		private bool parseResponse = true;

		private bool includeLineItems = false;

		private bool includeLinkedTxns = false;

		/// <summary>
		/// BuildFullRequest places this buffer between the request header and footer, and
		/// ResetCollections replaces it with an empty one.
		/// </summary>
		internal ConnectionStringBuilder XmlBuffer = new ConnectionStringBuilder();

		internal override string EntityTag()
		{
			return this.entityName;
		}

		internal override string GetOpenTag()
		{
			// With entityName "Customer" and idType "List", this gives
			// "<CustomerQueryRq><ListID>".
			string openTag = "<" + this.entityName + "QueryRq><" + this.idType + "ID>";
			return openTag;
		}

		internal override string GetCloseTag()
		{
			string text = "</" + this.idType + "ID>";
			// With idType "Txn" and both flags set, "</TxnID>" is followed by IncludeLineItems and
			// IncludeLinkedTxns, each true, before the closing QueryRq tag. For any other ID type
			// the flags are ignored.
			if (this.idType.Equals("Txn"))
			{
				if (this.includeLineItems)
				{
					text += "<IncludeLineItems>true</IncludeLineItems>";
				}
				if (this.includeLinkedTxns)
				{
					text += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
				}
			}
			string closeTag = text + "</" + this.entityName + "QueryRq>";
			return closeTag;
		}

		internal override string DeleteOpenTag()
		{
			// With idType "List" and entityName "Customer", this gives
			// "<ListDelRq><ListDelType>Customer</ListDelType>".
			string text = string.Concat(new string[]
			{
				"<",
				this.idType,
				"DelRq><",
				this.idType,
				"DelType>",
				this.entityName,
				"</",
				this.idType,
				"DelType>"
			});
			return text;
		}

		internal override string DeleteCloseTag()
		{
			string text = "</" + this.idType + "DelRq>";
			return text;
		}

		public QueryRequest(object callback, object owner) : base(owner)
		{
			if (callback is jv)
			{
				this.Callback = (jv)callback;
			}
			// OnReset creates the pair lists, which AddNameValue and HasXPathMatch need; until
			// then they are null.
			this.OnReset();
		}

		public ItemList HasSessionTickets()
		{
			return this.results;
		}

		public string RejectWebExport()
		{
			return this.entityName;
		}

		public void IsVersionSupported(string value)
		{
			this.entityName = value;
		}

		public string BuildAddRequestClose()
		{
			return this.idType;
		}

		public void SetEntityName(string value)
		{
			this.idType = value;
		}

		protected internal override void OnReset()
		{
			this.elementNames = new ItemList();
			this.elementValues = new ItemList();
			this.results = new ItemList();
		}

		public void AddNameValue(string name, string value)
		{
			this.elementNames.Add(name);
			this.elementValues.Add(value);
		}

		public string HasXPathMatch(string name)
		{
			int index = this.elementNames.IndexOf(name);
			if (index == -1)
			{
				return "";
			}
			return (string)this.elementValues.q(index);
		}

		/// <summary>
		/// Loads xml into Document. For each node it appends u() as a name, and either J() (when
		/// A() is 0) or GetAlternateName(node) as the value. The pair lists are not cleared here,
		/// so new pairs follow any existing ones. Parser failures surface as RequestException 901
		/// carrying the xml.
		/// </summary>
		protected internal override void ParseXml(string xml, bool unused)
		{
			try
			{
				this.results = new ItemList();
				this.Document.uA();
				this.Document.Sy(true);
				this.Document.SI(xml);
				this.Document.Sn("/[1]");
				ItemList nodes = this.Document.ui();
				for (int index = 0; index < nodes.v(); index++)
				{
					XmlNode node = (XmlNode)nodes.v(index);
					string name = node.u();
					string value = "";
					if (node.A() == 0)
					{
						value = node.J();
					}
					else
					{
						value = this.Document.GetAlternateName(node);
					}
					this.elementNames.Y(name);
					this.elementValues.Y(value);
				}
				this.ParseResponseMessages();
			}
			catch (AccountingException exception)
			{
				throw new RequestException(901, "Error in XML Parser:" + exception.GetErrorMessage(), xml);
			}
		}

		protected internal override string BuildRequestXml(int mode, string prefix, string suffix)
		{
			string result = string.Concat(new string[]
			{
				this.CreateRequestMessage(mode),
				prefix,
				this.BuildFieldXml(mode),
				suffix,
				this.GetMessageFooter()
			});
			return result;
		}

		protected internal override string BuildFieldXml(int mode)
		{
			ConnectionStringBuilder builder = new ConnectionStringBuilder();
			// Values are written as given, with no escaping, so ("MaxReturned", "10") gives
			// "<MaxReturned>10</MaxReturned>", and no pairs gives "".
			for (int index = 0; index < this.elementNames.v(); index++)
			{
				builder.aN("<" + (string)this.elementNames.q(index) + ">");
				builder.aN((string)this.elementValues.q(index));
				builder.aN("</" + (string)this.elementNames.q(index) + ">");
				// In mode 5, setting index to the loop bound ends the loop after the first pair.
				if (mode == 5)
				{
					index = this.elementNames.v();
				}
			}
			string result = builder.g();
			return result;
		}

		public string ParseDataExt(string request)
		{
			if (request.Length == 0)
			{
				throw new RequestException(201, "You cannot send an empty request with the SendRawXML method.");
			}
			// LastResponseXml is cleared first, so if the send throws it stays empty instead of
			// holding the previous reply.
			this.LastResponseXml = "";
			this.LastResponseXml = this.SendToQuickBooks(request, 0);
			// With parseResponse false, the reply is returned unparsed and results keep their
			// earlier contents.
			if (this.parseResponse)
			{
				this.Document.uA();
				this.Document.Sy(true);
				this.Document.SI(this.LastResponseXml);
				this.ParseResponseMessages();
			}
			string result = this.LastResponseXml;
			return result;
		}

		public override void ResetCollections()
		{
			this.results = new ItemList();
			this.XmlBuffer = new ConnectionStringBuilder();
			this.Document.uA();
			base.ResetCollections();
		}

		internal string BuildFullRequest()
		{
			string result = base.CreateRequestXml() + this.XmlBuffer.g() + this.GetMessageFooter();
			return result;
		}

		/// <summary>
		/// For a root name R, it loads xml and checks /R/SignonMsgsRs/SignonTicketRs, but only when
		/// qboeFinalSessionTicket is non-empty. It then moves to /R/RMsgsRs and throws 511 if any
		/// P(index) there equals messageSetStatusCode. Messages are then parsed with throwOnError
		/// false, so per-message errors are stored rather than thrown.
		/// </summary>
		private void ParseMessageSetResponse(string xml)
		{
			try
			{
				this.Document.uA();
				this.Document.Sy(true);
				this.Document.SI(xml);
			}
			catch (AccountingException)
			{
				throw new RequestException(901, "Internal error in XML Parser (ParseForReturnedObject)");
			}
			if (!this.qboeFinalSessionTicket.Equals(""))
			{
				AccountingException error = this.ParseReturnedObject(this.Document, -1, string.Concat(new string[]
				{
					"/",
					this.GetRootElementName(),
					"/SignonMsgsRs/SignonTicketRs"
				}));
				if (error != null)
				{
					throw error;
				}
			}
			try
			{
				QbXmlParser parser = this.Document;
				string[] path = new string[]
				{
					"/",
					this.GetRootElementName(),
					"/",
					this.GetRootElementName(),
					"MsgsRs"
				};
				parser.Sn(string.Concat(path));
			}
			catch (AccountingException)
			{
				throw new RequestException(901, "Internal error in XML Parser (ParseForReturnedObject)");
			}
			int count = this.Document.z();
			for (int index = 0; index < count; index++)
			{
				if (this.Document.P(index).Equals("messageSetStatusCode"))
				{
					throw new RequestException(511, "The QBRequestId has been used previously for another request. Please use a different Id.");
				}
			}
			this.ParseResponseMessages(false);
		}

		/// <summary>
		/// Prefix rules are tested before suffix rules, so "ItemInventoryQueryRs" gives "Item" and
		/// "ClassQueryRs" gives "QBLists". Remaining names ending in QueryRs, AddRs, ModRs or Ret
		/// go to StringUtil.g with the length minus that suffix, and any other name is returned
		/// unchanged.
		/// </summary>
		private string GetObjectName(string name)
		{
			if (name.StartsWith("Item"))
			{
				return "Item";
			}
			if (name.StartsWith("CreditCardCharge"))
			{
				return "CCCharge";
			}
			if (name.StartsWith("CreditCardCredit"))
			{
				return "CCCredit";
			}
			if (name.StartsWith("Class") || name.StartsWith("CustomerType") || name.StartsWith("JobType") || name.StartsWith("PaymentMethod") || name.StartsWith("PayrollItemWage") || name.StartsWith("SalesTaxCode") || name.StartsWith("ShipMethod") || name.StartsWith("SalesRep") || name.StartsWith("VendorType"))
			{
				return "QBLists";
			}
			if (name.StartsWith("BillToPay") || name.StartsWith("ItemAssembliesCanBuild") || name.StartsWith("ListDeleted") || name.StartsWith("ReceivePaymentToDeposit") || name.StartsWith("Preferences") || name.StartsWith("SalesTaxPaymentCheck") || name.StartsWith("TxnDeleted"))
			{
				return "QBObject";
			}
			if (name.EndsWith("QueryRs"))
			{
				return StringUtil.g(name, 0, name.Length - "QueryRs".Length);
			}
			if (name.EndsWith("AddRs") || name.EndsWith("ModRs"))
			{
				return StringUtil.g(name, 0, name.Length - 5);
			}
			if (name.EndsWith("Ret"))
			{
				return StringUtil.g(name, 0, name.Length - 3);
			}
			return name;
		}

		private void ParseResponseMessages()
		{
			this.ParseResponseMessages(true);
		}

		private void ParseResponseMessages(bool throwOnError)
		{
			this.results = new ItemList();
			string[] pathParts = new string[]
			{
				"/",
				this.GetRootElementName(),
				"/",
				this.GetRootElementName(),
				"MsgsRs/"
			};
			string path = string.Concat(pathParts);
			if (this.Document.Su(path))
			{
				ItemList nodes = this.Document.ui();
				for (int index = 0; index < nodes.v(); index++)
				{
					XmlNode node = (XmlNode)nodes.v(index);
					string objectName = this.GetObjectName(node.u());
					string statusCode = this.Document.FindFieldValue(node, "statusCode");
					// statusCode must be non-empty and all ASCII digits, so "0" passes while ""
					// and "-1" throw 901 before int.Parse runs.
					if (statusCode.Length == 0)
					{
						throw new RequestException(901, "Failure to parse error code");
					}
					for (int position = 0; position < statusCode.Length; position++)
					{
						if (statusCode[position] < '0' || statusCode[position] > '9')
						{
							throw new RequestException(901, "Failure to parse error code");
						}
					}
					int code = int.Parse(statusCode);
					string statusMessage = this.Document.FindFieldValue(node, "statusMessage");
					AccountingException error = this.CreateException(code, statusMessage, -1);
					string responseXml = this.Document.GetAlternateName(node);
					// A nonzero error is thrown only when throwOnError is true and
					// IsWarningIgnored(code) is false; an ignored warning goes to NotifyStatus
					// instead. When no exception is raised for such an error, the stored XML is
					// GetDisplayName(node) wrapped in R and RMsgsRs tags, replacing
					// GetAlternateName(node).
					if (error != null && error.GetErrorCode() != 0)
					{
						if (throwOnError)
						{
							if (this.IsWarningIgnored(code))
							{
								this.NotifyStatus(code, error.GetErrorMessage());
							}
							else
							{
								throw error;
							}
						}
						responseXml = string.Concat(new string[]
						{
							"<",
							this.GetRootElementName(),
							"><",
							this.GetRootElementName(),
							"MsgsRs>",
							this.Document.GetDisplayName(node),
							"</",
							this.GetRootElementName(),
							"MsgsRs></",
							this.GetRootElementName(),
							">"
						});
					}
					try
					{
						this.results.Y(new ResponseMessage(objectName, responseXml));
					}
					catch (AccountingException)
					{
						throw new RequestException(901, "Internal error in XML Parser (ParseResults).");
					}
				}
				return;
			}
			// When the MsgsRs path is absent, a single message is added, and only if Document.up()
			// ends in "Ret".
			this.Document.Sn("/");
			if (this.Document.up().EndsWith("Ret"))
			{
				this.results.Y(new ResponseMessage(this.GetObjectName(this.Document.up()), this.Document.um()));
			}
		}

		public override void ProcessXmlResponse(string xml)
		{
			this.ResetCollections();
			this.LastResponseXml = xml;
			// Only an exact "<R>" start tag selects the message-set parse, where R is
			// GetRootElementName(). Empty xml parses nothing, so results stay empty after the
			// reset.
			if (xml.IndexOf("<" + this.GetRootElementName() + ">") != -1)
			{
				this.ParseMessageSetResponse(xml);
			}
			else if (!xml.Equals(""))
			{
				this.ParseXml(xml, false);
			}
		}

		/// <summary>
		/// For ParseResponse, IncludeLineItems and IncludeLinkedTxns, a read (m() true) returns
		/// "True" or "False", and a write sets the flag from n() and returns "". QueueAggregate
		/// only answers reads; a write to it falls through to the base handler, as every unknown
		/// name does.
		/// </summary>
		protected internal override string ReadSpecialField(ConnectionOptions options)
		{
			if (options.i("QueueAggregate"))
			{
				if (options.m())
				{
					return this.BuildFullRequest();
				}
			}
			else if (options.i("ParseResponse"))
			{
				if (options.m())
				{
					return this.parseResponse.ToString();
				}
				this.parseResponse = options.n();
				return "";
			}
			else if (options.i("IncludeLineItems"))
			{
				if (options.m())
				{
					return this.includeLineItems.ToString();
				}
				this.includeLineItems = options.n();
				return "";
			}
			else if (options.i("IncludeLinkedTxns"))
			{
				if (options.m())
				{
					return this.includeLinkedTxns.ToString();
				}
				this.includeLinkedTxns = options.n();
				return "";
			}
			return base.ReadSpecialField(options);
		}

		protected internal override void RejectUpdate()
		{
		}
	}
}
