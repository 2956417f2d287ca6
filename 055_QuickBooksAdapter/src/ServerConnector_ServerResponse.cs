/*
 * Models several pieces of a request and response message as field containers that serialise to
 * XML and read back from it. A credit-card transaction holds nineteen string fields in its
 * inherited `apb` array and splits them at `resultInfoStart` into an input element and a result
 * element, both when writing and when parsing. Contact and contacts-return items sit in list
 * classes whose `AddItem` turns an XML fragment into a typed item. Other lists keep `LinkToTxnID`
 * string fields or reference fields and grow on demand when a setter indexes past the end. A name
 * block fills its name parts from one full-name string. Every list keeps its entries in `Items`,
 * and each field container drives its loops from the shared `apb` array and `apc` count.
 */
using System;

namespace QuickBooksAdapter
{
	/// <summary>
	/// The nineteen fields form one flat array: indexes 0 to 6 go inside CreditCardTxnInputInfo and
	/// indexes 7 to 18 inside CreditCardTxnResultInfo.
	/// </summary>
	internal sealed class CreditCardTxn : LineItemBase
	{
		private StringField creditCardNumber;
		private StringField expirationMonth;
		private StringField expirationYear;
		private StringField nameOnCard;
		private StringField creditCardAddress;
		private StringField creditCardPostalCode;
		private StringField commercialCardCode;
		private StringField resultCode;
		private StringField resultMessage;
		private StringField creditCardTransId;
		private StringField merchantAccountNumber;
		private StringField authorizationCode;
		private StringField avsStreet;
		private StringField avsZip;
		private StringField reconBatchId;
		private StringField paymentGroupingCode;
		private StringField paymentStatus;
		private StringField txnAuthorizationTime;
		private StringField txnAuthorizationStamp;

		/// <summary>
		/// Index in `apb` of the first result field; `ToXml` switches elements there and `ParseXml`
		/// splits its two loops there, so it must match the array layout built in the constructor.
		/// </summary>
		int resultInfoStart = 0;

		internal CreditCardTxn(
			System.Object oParent, 
			System.String sParentTag,
			System.String sTagName,
			System.Int32 iSequence,
			System.Int32 iCardinality0n2,
			System.Int32 Required0n1n2) : base(oParent, sParentTag, sTagName, iSequence, iCardinality0n2, Required0n1n2)
			// CreditCardTxnInfo object
		{
			// Every field gets the same `oParent`; CreditCardAddress and CommercialCardCode pass 1
			// as the fifth argument where the others pass 0.
			creditCardNumber = new StringField(oParent, "", "CreditCardNumber", "CreditCardNumber", 0, 2, 2, 0);
			
			expirationMonth = new StringField(oParent, "", "ExpirationMonth", "ExpirationMonth", 0, 2, 2, 0);
			
			expirationYear = new StringField(oParent, "", "ExpirationYear", "ExpirationYear", 0, 2, 2, 0);
			
			nameOnCard = new StringField(oParent, "", "NameOnCard", "NameOnCard", 0, 2, 2, 0);
			
			creditCardAddress = new StringField(oParent, "", "CreditCardAddress", "CreditCardAddress", 1, 2, 2, 0);
			
			creditCardPostalCode = new StringField(oParent, "", "CreditCardPostalCode", "CreditCardPostalCode", 0, 2, 2, 0);
			
			commercialCardCode = new StringField(oParent, "", "CommercialCardCode", "CommercialCardCode", 1, 2, 2, 0);
			

			resultCode = new StringField(oParent, "", "ResultCode", "ResultCode", 0, 2, 2, 0);
			
			resultMessage = new StringField(oParent, "", "ResultMessage", "ResultMessage", 0, 2, 2, 0);
			
			creditCardTransId = new StringField(oParent, "", "CreditCardTransID", "CreditCardTransID", 0, 2, 2, 0);
			
			merchantAccountNumber = new StringField(oParent, "", "MerchantAccountNumber", "MerchantAccountNumber", 0, 2, 2, 0);
			
			authorizationCode = new StringField(oParent, "", "AuthorizationCode", "AuthorizationCode", 0, 2, 2, 0);
			
			avsStreet = new StringField(oParent, "", "AVSStreet", "AVSStreet", 0, 2, 2, 0);
			
			avsZip = new StringField(oParent, "", "AVSZip", "AVSZip", 0, 2, 2, 0);
			
			reconBatchId = new StringField(oParent, "", "ReconBatchID", "ReconBatchID", 0, 2, 2, 0);
			
			paymentGroupingCode = new StringField(oParent, "", "PaymentGroupingCode", "PaymentGroupingCode", 0, 2, 2, 0);
			
			paymentStatus = new StringField(oParent, "", "PaymentStatus", "PaymentStatus", 0, 2, 2, 0);
			
			txnAuthorizationTime = new StringField(oParent, "", "TxnAuthorizationTime", "TxnAuthorizationTime", 0, 2, 2, 0);
			
			txnAuthorizationStamp = new StringField(oParent, "", "TxnAuthorizationStamp", "TxnAuthorizationStamp", 0, 2, 2, 0);

			// The position in this array fixes both the order of elements written by `ToXml` and
			// the parent element a field is read from by `ParseXml`; moving a field across index 7
			// moves it between the input and result elements.
			this.apb = new FieldDescriptor[19];
			this.apb[0] = creditCardNumber;
			this.apb[1] = expirationMonth;
			this.apb[2] = expirationYear;
			this.apb[3] = nameOnCard;
			this.apb[4] = creditCardAddress;
			this.apb[5] = creditCardPostalCode;
			this.apb[6] = commercialCardCode;
			// Set before the result fields are stored so it names `resultCode`, the first of them.
			this.resultInfoStart = 7;
			this.apb[7] = resultCode;
			this.apb[8] = resultMessage;
			this.apb[9] = creditCardTransId;
			this.apb[10] = merchantAccountNumber;
			this.apb[11] = authorizationCode;
			this.apb[12] = avsStreet;
			this.apb[13] = avsZip;
			this.apb[14] = reconBatchId;
			this.apb[15] = paymentGroupingCode;
			this.apb[16] = paymentStatus;
			this.apb[17] = txnAuthorizationTime;
			this.apb[18] = txnAuthorizationStamp;
			
			// Bounds the write loop and the result-parse loop; the empty-input branch of
			// `ParseXml` uses a literal 19 instead, so both must change together.
			this.apc = 19;

			this.W("4.1");

			c();
		}
		


		/// <summary>
		/// Writes the root element named by `MX()`, opens the input element, and on reaching index
		/// `resultInfoStart` (7) closes it and opens the result element before writing `apb[7]`.
		/// Each field is checked first: if `MM()` is false and `kI(K)` gives 0, a RequestException
		/// 201 naming the field is thrown and nothing is returned. Otherwise only fields with
		/// `MM()` true add their `MG()` text.
		/// </summary>
		internal override System.String ToXml()
		{
			ConnectionStringBuilder oSB = new ConnectionStringBuilder();
			oSB.aN("<" + MX() + ">");
			oSB.aN("<CreditCardTxnInputInfo>");

			for(int i = 0; i < this.apc; ++i)
			{
				if(i == resultInfoStart)
				{
					oSB.aN("</CreditCardTxnInputInfo>");
					oSB.aN("<CreditCardTxnResultInfo>");
				}
				// The check runs before anything is appended for this field, so one missing
				// required field aborts the whole string rather than producing a partial element.
				if(!apb[i].MM() && apb[i].kI(K) == 0)
				{
					throw new RequestException(201, "Required property '" + apb[i].mm() + "' missing.");
				}


				if(apb[i].MM()) oSB.aN(apb[i].MG());
			}
			oSB.aN("</CreditCardTxnResultInfo>");
			oSB.aN("</" + MX() + ">");
			return oSB.g();
		}


		
		/// <summary>
		/// Wraps the fragment in a CreditCardTxnInfo root so the absolute paths in `ParseXml`
		/// resolve. Even an empty `sValue` becomes a non-empty string here, so the clearing branch
		/// in `ParseXml` is not reached through this method.
		/// </summary>
		internal override void LoadXml(System.String sValue)
		{
			ParseXml("<CreditCardTxnInfo>" + sValue + "</CreditCardTxnInfo>");
			f(false);
		}


		/// <summary>
		/// Expects a document rooted at CreditCardTxnInfo. Null or empty input sets all nineteen
		/// fields to "". Otherwise each field is looked up by its `MX()` tag under the input or
		/// result node, and any field whose node or element is not found is set to "" rather than
		/// kept, so parsing replaces every field.
		/// </summary>
		public void ParseXml(System.String sValue)
		{
			if(sValue == null || sValue.Length == 0) for(int i = 0; i < 19; ++i) this.apb[i].kr("");
			else
			{
				QbXmlParser oXmlParser = new QbXmlParser();
				oXmlParser.uA();
				// Any exception from the parser is replaced by RequestException 901; the original
				// exception is not kept.
				try
				{
					oXmlParser.Sy(true);
					oXmlParser.SI(sValue);
				}
				catch(System.Exception) {throw new RequestException(901, "Unable to parse CreditCardTxnInfo. (Invalid XML)");}

				// Fields 0 to 6 are read only from this input node, so a value placed under the
				// result element is ignored for them.
				XmlNode oInputInfoNode = oXmlParser.Sa("/CreditCardTxnInfo/CreditCardTxnInputInfo"); 
				for(int i = 0; i < this.resultInfoStart; ++i) 
				{
					XmlNode oElement = null;
					if(oInputInfoNode != null)
						oElement = oInputInfoNode.wS(apb[i].MX());
					if(oElement != null)
						apb[i].kr(oElement.J());
					else
						apb[i].kr("");
				}

				// Fields 7 to 18 are read only from the result node, mirroring the split used by
				// `ToXml`.
				XmlNode oResultInfoNode = oXmlParser.Sa("/CreditCardTxnInfo/CreditCardTxnResultInfo"); 
				for(int i = this.resultInfoStart; i < this.apc; ++i) 
				{
					XmlNode oElement = null;
					if(oResultInfoNode != null)
						oElement = oResultInfoNode.wS(apb[i].MX());
					if(oElement != null)
						apb[i].kr(oElement.J());
					else
						apb[i].kr("");
				}

			}
		}
	}


	/// <summary>
	/// Holds two fields, ContactName at index 0 and ContactValue at index 1, under the element
	/// AdditionalContactRef.
	/// </summary>
	internal sealed class AdditionalContact : LineBase, ICloneable
	{
		private StringField contactName;
		private StringField contactValue;

		public AdditionalContact()
		{
			g("AdditionalContactRef", 1, 1, 2);
		}

		/// <summary>
		/// `MemberwiseClone` makes a shallow copy, so the clone shares the same StringField objects
		/// and a change through one shows in the other.
		/// </summary>
		public object Clone()
		{
			object clone = MemberwiseClone();
			return clone;
		}

        
		public override string ElementName()
		{
			string result = "AdditionalContactRef";
			return result;
		}

		/// <summary>
		/// `apc` is reset and used as the insert position, so it ends at 2 and ContactName lands at
		/// index 0 and ContactValue at index 1, the index `BuildXmlFields` treats specially.
		/// </summary>
		protected internal override void InitializeFields()
		{
			contactName = new StringField(null, "", "ContactName", "ContactName", 0, 0, 2);
			contactValue = new StringField(null, "", "ContactValue", "ContactValue", 0, 1, 2);
			apc = 0;
			apb = new FieldDescriptor[2];
			apb[apc++] = contactName;
			apb[apc++] = contactValue;
		}

		public string GetContactName()
		{
			string result = contactName.GetValue();
			return result;
		}

		public void SetContactName(string value)
		{
			contactName.Assign(value);
		}

		public string GetContactValue()
		{
			string result = contactValue.GetValue();
			return result;
		}

		public void SetContactValue(string value)
		{
			contactValue.Assign(value);
		}

		/// <summary>
		/// Walks the non-null fields in array order. A field for which `kI(K)` gives 0 and `MM()`
		/// is false raises RequestException 201. A field for which `kI(K)` gives 0 or 1 is appended
		/// through `h(K)` when `kN(K)` holds, or, for index 1 only, when `Mo()` holds; so
		/// ContactValue can be written in a case where ContactName cannot.
		/// </summary>
		protected internal override string BuildXmlFields()
		{
			string text = "";
			for (int i = 0; i < apc; i++)
			{
				if (apb[i] != null)
				{
					int num = apb[i].kI(K);
					if (num == 0 && !apb[i].MM())
					{
						throw new RequestException(201, "Required field " + apb[i].mm() + " not specified.");
					}
					if ((num == 1 || num == 0) && (apb[i].kN(K) || (i == 1 && apb[i].Mo())))
					{
						text += apb[i].h(K);
					}
				}
			}
			string result = text;
			return result;
		}

		/// <summary>
		/// Returns the stored `S` when it is non-empty and `Mo()` is false. Otherwise it clears `S`
		/// and wraps the base output in AdditionalContactRef tags; the built string is not written
		/// back to `S` here, so `S` stays empty after this branch.
		/// </summary>
		internal override string ToXml()
		{
			string result;
			if (S.Length > 0 && !Mo())
			{
				result = S;
			}
			else
			{
				S = "";
				string[] array = new string[7];
				array[0] = "<";
				array[1] = ElementName();
				array[2] = ">";
				array[3] = base.ToXml();
				array[4] = "</";
				array[5] = ElementName();
				array[6] = ">";
				result = string.Concat(array);
			}
			return result;
		}
	}

	/// <summary>
	/// List of AdditionalContact items; `Items` is created lazily by `AddItem`, while `Count`,
	/// `Resize` and `GetItem` call into it directly and so need it to exist.
	/// </summary>
	internal sealed class AdditionalContactList : LineList
	{
		internal AdditionalContactList(object parent, string parentTag, string name, string itemName, string itemTag, int sequence, int cardinality, int required)

			: base(parent, parentTag, name, itemName, itemTag, sequence, cardinality, required)
		{
		}

		/// <summary>
		/// Each new contact gets the same `W("12.0")` and `u("12.0")` calls as in `Resize` before
		/// `A(value)` loads the fragment, so added and padded contacts are set up alike.
		/// </summary>
		public override void AddItem(string value)
		{
			if (Items == null)
			{
				Items = new ItemList();
			}
			AdditionalContact contact = new AdditionalContact();
			contact.W("12.0");
			contact.u("12.0");
			((LineAggregate)contact).A(value);
			Items.Add(contact);
		}

		/// <summary>
		/// Only contacts whose `MM()` is true are written; the others are skipped rather than
		/// rejected.
		/// </summary>
		internal override string BuildXml()
		{
			string result;
			if (Items == null)
			{
				result = "";
			}
			else
			{
				string text = "";
				for (int i = 0; i < Items.v(); i++)
				{
					AdditionalContact contact = (AdditionalContact)Items.q(i);
					if (contact.MM())
					{
						text += contact.ToXml();
					}
				}
				result = text;
			}
			return result;
		}

		public int Count()
		{
			int result = Items.v();
			return result;
		}

		/// <summary>
		/// Growing appends one blank contact per missing slot, for example count 5 with 3 items
		/// gives `num` 2 and two new contacts; shrinking hands the new count to `Items.i`.
		/// </summary>
		public void Resize(int count)
		{
			int num = count - Count();
			if (num < 0)
			{
				Items.i(count);
			}
			else
			{
				while (num > 0)
				{
					AdditionalContact contact = new AdditionalContact();
					contact.W("12.0");
					contact.u("12.0");
					Items.Add(contact);
					num--;
				}
			}
		}

		public AdditionalContact GetItem(int i)
		{
			AdditionalContact result;
			// An index outside the list gives null.
			if (i < 0 || i >= Count())
			{
				result = null;
			}
			else
			{
				result = (AdditionalContact)Items.q(i);
			}
			return result;
		}

		/// <summary>
		/// Gives "" both for an index outside the list and for a contact with an empty name, so
		/// callers cannot tell the two apart.
		/// </summary>
		public string GetNameAt(int index)
		{
			AdditionalContact contact = GetItem(index);
			string result;
			if (contact == null)
			{
				result = "";
			}
			else
			{
				result = contact.GetContactName();
			}
			return result;
		}

		public string GetValueAt(int i)
		{
			AdditionalContact contact = GetItem(i);
			string result;
			if (contact == null)
			{
				result = "";
			}
			else
			{
				result = contact.GetContactValue();
			}
			return result;
		}

		/// <summary>
		/// An index outside the list is ignored without growing the list, unlike
		/// `LinkToTxnIdList.SetValueAt`.
		/// </summary>
		public void SetNameAt(int i, string value)
		{
			AdditionalContact contact = GetItem(i);
			if (contact != null)
			{
				contact.SetContactName(value);
			}
		}

		public void SetValueAt(int i, string value)
		{
			AdditionalContact contact = GetItem(i);
			if (contact != null)
			{
				contact.SetContactValue(value);
			}
		}
	}

	/// <summary>
	/// Carries its content only in the inherited `S` string, which the list's `GetValueAt` and
	/// `SetValueAt` read and write directly.
	/// </summary>
	internal sealed class ContactsResult : LineBase, ICloneable
	{
        
		public ContactsResult()
		{
			g("ContactsRet", 1, 1, 2);
		}

		public object Clone()
		{
			object clone = MemberwiseClone();
			return clone;
		}

		public override string ElementName()
		{
			string result = "ContactsRet";
			return result;
		}

		/// <summary>
		/// Never builds XML from fields: it returns `S` when `S` is non-empty and `Mo()` is false,
		/// and "" otherwise.
		/// </summary>
		internal override string ToXml()
		{
			string result;
			if (S.Length > 0 && !Mo())
			{
				result = S;
			}
			else
			{
				result = "";
			}
			return result;
		}
	}

	internal sealed class ContactsResultList : LineList
	{
        
		internal ContactsResultList(object parent, string parentTag, string name, string itemName, string itemTag, int sequence, int cardinality, int required)

			: base(parent, parentTag, name, itemName, itemTag, sequence, cardinality, required)
		{
		}

		/// <summary>
		/// Same pattern as `AdditionalContactList.AddItem`, but with "13.0" passed to `W` and `u`.
		/// </summary>
		public override void AddItem(string value)
		{
			if (Items == null)
			{
				Items = new ItemList();
			}
			ContactsResult contactsResult = new ContactsResult();
			contactsResult.W("13.0");
			contactsResult.u("13.0");
			((LineAggregate)contactsResult).A(value);
			Items.Add(contactsResult);
		}

		/// <summary>
		/// Unlike the contact list, every item is written with no `MM()` filter, each adding
		/// whatever its `ToXml` gives.
		/// </summary>
		internal override string BuildXml()
		{
			string result;
			if (Items == null)
			{
				result = "";
			}
			else
			{
				string text = "";
				for (int i = 0; i < Items.v(); i++)
				{
					ContactsResult contactsResult = (ContactsResult)Items.q(i);
					text += contactsResult.ToXml();
				}
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Always reports false, whatever `Items` holds.
		/// </summary>
		internal override bool IsEmptyList()
		{
			bool result = false;
			return result;
		}
        
		public int GetLines()
		{
			int result = Items.v();
			return result;
		}

		/// <summary>
		/// Padding items get the same "13.0" calls as `AddItem`; shrinking hands the new count to
		/// `Items.i`.
		/// </summary>
		public void Resize(int count)
		{
			int num = count - this.GetLines();
			if (num < 0)
			{
				Items.i(count);
			}
			else
			{
				while (num > 0)
				{
					ContactsResult contactsResult = new ContactsResult();
					contactsResult.W("13.0");
					contactsResult.u("13.0");
					Items.Add(contactsResult);
					num--;
				}
			}
		}
        
		public ContactsResult GetItem(int i)
		{
			ContactsResult result;
			if (i < 0 || i >= this.GetLines())
			{
				result = null;
			}
			else
			{
				result = (ContactsResult)Items.q(i);
			}
			return result;
		}

		public string GetValueAt(int i)
		{
			ContactsResult contactsResult = GetItem(i);
			string result;
			if (contactsResult == null)
			{
				result = "";
			}
			else
			{
				result = contactsResult.S;
			}
			return result;
		}

		public void SetValueAt(int i, string value)
		{
			ContactsResult contactsResult = GetItem(i);
			if (contactsResult != null)
			{
				contactsResult.S = value;
			}
		}
	}

	internal sealed class TextItemList : LineList
	{
		internal TextItemList(object parent, string parentTag, string name, string itemName, string itemTag, int sequence, int cardinality, int required)

			: base(parent, parentTag, name, itemName, itemTag, sequence, cardinality, required)
		{
		}

		/// <summary>
		/// Wraps each fragment in a LinkedTransaction, creating `Items` first if needed.
		/// </summary>
		public override void AddItem(string value)
		{
			if (Items == null)
			{
				Items = new ItemList();
			}
			LinkedTransaction transaction = new LinkedTransaction(value);
			Items.Add(transaction);
		}
	}

	/// <summary>
	/// Always writes its two fields under LinkToTxn tags, whatever `sTagName` the constructor
	/// received.
	/// </summary>
	internal sealed class LinkToTxnRef : LineItemBase
	{
		private StringField txnId;
		private StringField txnLineId;

		public LinkToTxnRef(object oParent, string sParentTag, string sTagName, int iSequence, int iCardinality, int iRequired)
			: base(oParent, sParentTag, sTagName, iSequence, iCardinality, iRequired)
		{
			this.txnId = new StringField(oParent, "", "TxnId", "TxnID", 0, 2, 1);
			this.txnLineId = new StringField(oParent, "", "TxnLineId", "TxnLineID", 0, 2, 1);
			this.apc = 2;
			this.apb = new FieldDescriptor[2];
			this.apb[0] = txnId;
			this.apb[1] = txnLineId;
		}
		
		/// <summary>
		/// True when either field reports `IsModified`, so one of the two set is enough.
		/// </summary>
		internal override bool HasAnyValue()
		{
			bool result = this.txnId.IsModified() || this.txnLineId.IsModified();
			return result;
		}
		
		public override string OpenTag()
		{
			string result = "<LinkToTxn>";
			return result;
		}
        
		public override string CloseTag()
		{
			string result = "</LinkToTxn>";
			return result;
		}
        
		public string GetTxnId()
		{
			string result = this.txnId.GetValue();
			return result;
		}

		public string GetTxnLineId()
		{
			string result = this.txnLineId.GetValue();
			return result;
		}

		public void SetTxnId(string value)
		{
			this.txnId.Assign(value);
		}

		public void SetTxnLineId(string value)
		{
			this.txnLineId.Assign(value);
		}
	}

	/// <summary>
	/// Wraps each fragment in an ItemLine, creating `Items` first if needed.
	/// </summary>
	internal sealed class ValueItemList : LineList
	{
		internal ValueItemList(object parent, string parentTag, string name, string itemName, string itemTag, int sequence, int cardinality, int required)

			: base(parent, parentTag, name, itemName, itemTag, sequence, cardinality, required)
		{
		}

		public override void AddItem(string value)
		{
			if (Items == null)
			{
				Items = new ItemList();
			}

			ItemLine itemLine = new ItemLine(value);
			Items.Add(itemLine);
		}
	}

	/// <summary>
	/// Wraps each fragment in an AppliedToTransaction, creating `Items` first if needed.
	/// </summary>
	internal sealed class RefItemList : LineList
	{
		public RefItemList(object parent, string parentTag, string name, string itemName, string itemTag, int sequence, int cardinality, int required)

			: base(parent, parentTag, name, itemName, itemTag, sequence, cardinality, required)
		{
		}

		public override void AddItem(string value)
		{
			if (Items == null)
			{
				Items = new ItemList();
			}
			AppliedToTransaction applied = new AppliedToTransaction(value);
			Items.Add(applied);
		}
	}

	/// <summary>
	/// Keeps `LinkToTxnID` string fields, plus a cursor `currentIndex` used by `GetCurrentValue`
	/// and `SetCurrentValue`; `Items` is created in the constructor.
	/// </summary>
	internal sealed class LinkToTxnIdList : LineList
	{
		private int currentIndex = 0;
        
		public LinkToTxnIdList(object parent, string parentTag, string name, string itemName, string itemTag, int sequence, int cardinality, int required)

			: base(parent, parentTag, name, itemName, itemTag, sequence, cardinality, required)
		{
			this.currentIndex = 0;
			this.Items = new ItemList();
		}
        
		/// <summary>
		/// Writes only fields that report `IsModified`, and copies this list's `K` into each one
		/// first so that the list's setting applies to every element it writes.
		/// </summary>
		internal override string BuildXml()
		{
			string result;
			if (this.Items == null)
			{
				result = "";
			}
			else
			{
				string text = "";
				for (int i = 0; i < this.Items.v(); i++)
				{
					StringField field = (StringField)this.Items.q(i);
					if (field.IsModified())
					{
						field.K = this.K;
						text += field.ToXmlElement();
					}
				}
				result = text;
			}
			return result;
		}
        
		/// <summary>
		/// Takes the text between `&lt;LinkToTxnID&gt;` and `&lt;/LinkToTxnID&gt;`: for
		/// "&lt;LinkToTxnID&gt;42&lt;/LinkToTxnID&gt;" the opening tag is at 0 and is 13 characters
		/// long, so `num` is 13, and the closing tag is at 15, so `num2` is 15; those indexes go to
		/// `StringUtil.g` and the result to `ParseValue`.
		/// </summary>
		public override void AddItem(string value)
		{
			// Each call appends the field, creating the list first if it is absent.
			if (this.Items == null)
			{
				this.Items = new ItemList();
			}
			StringField field = new StringField(base.s(), "", "LinkToTxnID", "LinkToTxnID", this.B(), this.E(), this.i());
			string text = "<" + field.MX() + ">";
			string text2 = "</" + field.MX() + ">";
			int num = value.IndexOf(text) + text.Length;
			int num2 = value.IndexOf(text2);
			field.ParseValue(StringUtil.g(value, num, num2));
			this.Items.Add(field);
		}
        
		public string GetCurrentValue()
		{
			string result = this.GetValueAt(this.currentIndex);
			return result;
		}
        
		/// <summary>
		/// An index at or past the end gives "" rather than throwing.
		/// </summary>
		public string GetValueAt(int i)
		{
			string result;
			if (i >= this.Items.v())
			{
				result = "";
			}
			else
			{
				result = ((StringField)this.Items.v(i)).GetValue();
			}
			return result;
		}
        
		public void SetCurrentValue(string value)
		{
			this.SetValueAt(this.currentIndex, value);
		}
        
		/// <summary>
		/// Grows the list so the index exists, then assigns. With 2 items, `SetValueAt(4, "x")`
		/// calls `EnsureCount(5)`, adding three fields; index 4 gets "x", and indexes 2 and 3 are
		/// written by `BuildXml` only if `IsModified` reports them.
		/// </summary>
		public void SetValueAt(int i, string value)
		{
			if (i >= this.Items.v())
			{
				this.EnsureCount(i + 1);
			}
			((StringField)this.Items.v(i)).Assign(value);
		}
        
		/// <summary>
		/// New fields are built exactly as in `AddItem`; a count below the current size hands that
		/// count to `Items.i`.
		/// </summary>
		public void EnsureCount(int count)
		{
			int num = count - this.Items.v();
			if (num < 0)
			{
				this.Items.i(count);
			}
			else
			{
				while (this.Items.v() < count)
				{
					StringField field = new StringField(base.s(), "", "LinkToTxnID", "LinkToTxnID", this.B(), this.E(), this.i());
					this.Items.Add(field);
				}
			}
		}
        
		public int GetIndex()
		{
			int result = this.currentIndex;
			return result;
		}
        
		/// <summary>
		/// The value is stored without a range check; a later `SetCurrentValue` past the end grows
		/// the list through `SetValueAt`.
		/// </summary>
		public void SetIndex(int value)
		{
			this.currentIndex = value;
		}
        
		public int Count()
		{
			int result = this.Items.v();
			return result;
		}
	}

	/// <summary>
	/// Keeps ReferenceField entries and stores `listTag` in `pelbedor`. `AddItem` names new fields
	/// by `ListItemTag` while `EnsureCount` names them by `ListItemName`, so fields padded in by
	/// the setters can carry a different name from parsed ones.
	/// </summary>
	internal sealed class LineItemList2 : LineList
	{
		public LineItemList2(object parent, string listTag, string parentTag, string name, string itemName, string itemTag, int sequence, int cardinality, int required)

			: base(parent, parentTag, name, itemName, itemTag, sequence, cardinality, required)
		{
			this.pelbedor = listTag;
			this.Items = new ItemList();
		}
        
		/// <summary>
		/// Writes only fields that report `IsModified`, copying this list's `K` into each first.
		/// </summary>
		internal override string BuildXml()
		{
			string result;
			if (this.Items == null)
			{
				result = "";
			}
			else
			{
				string text = "";
				for (int i = 0; i < this.Items.v(); i++)
				{
					ReferenceField field = (ReferenceField)this.Items.q(i);
					if (field.IsModified())
					{
						field.K = this.K;
						text += field.ToXmlElement();
					}
				}
				result = text;
			}
			return result;
		}
        
		public override void AddItem(string value)
		{
			ReferenceField field = new ReferenceField(this.s(), "", this.ListItemTag, this.ListItemTag, this.B(), this.E(), base.i());
			field.ParseValue(value);
			this.Items.Add(field);
		}
        
		/// <summary>
		/// Returns the field's list id; `GetDescriptionAt` returns its full name instead, and both
		/// give "" at or past the end.
		/// </summary>
		public string GetValueAt(int i)
		{
			string result;
			if (i >= this.Items.v())
			{
				result = "";
			}
			else
			{
				result = ((ReferenceField)this.Items.v(i)).GetListId();
			}
			return result;
		}
        
		public string GetDescriptionAt(int i)
		{
			string result;
			if (i >= this.Items.v())
			{
				result = "";
			}
			else
			{
				result = ((ReferenceField)this.Items.v(i)).GetFullName();
			}
			return result;
		}
        
		/// <summary>
		/// Grows the list through `EnsureCount(i + 1)` before setting the list id, as
		/// `SetDescriptionAt` does for the full name.
		/// </summary>
		public void SetValueAt(int i, string value)
		{
			if (i >= this.Items.v())
			{
				this.EnsureCount(i + 1);
			}
			((ReferenceField)this.Items.v(i)).SetListId(value);
		}
        
		public void SetDescriptionAt(int i, string value)
		{
			if (i >= this.Items.v())
			{
				this.EnsureCount(i + 1);
			}
			((ReferenceField)this.Items.v(i)).SetFullName(value);
		}
        
		public void EnsureCount(int count)
		{
			int num = count - this.Items.v();
			if (num < 0)
			{
				this.Items.i(count);
			}
			else
			{
				while (this.Items.v() < count)
				{
					ReferenceField field = new ReferenceField(this.s(), "", this.ListItemName, this.ListItemName, this.B(), this.E(), base.i());
					this.Items.Add(field);
				}
			}
		}
        
		public int Count()
		{
			int result = this.Items.v();
			return result;
		}
	}

	/// <summary>
	/// Works on five StringField objects handed in by its owner, so every value it sets is seen
	/// through those same objects.
	/// </summary>
	internal sealed class AddressBlock : AddressBase
	{
		internal StringField FullName;
		internal StringField FirstName;
		internal StringField MiddleName;
		internal StringField LastName;
		internal StringField Prefix;

		internal AddressBlock(StringField fullName, StringField prefix, StringField firstName, StringField middleName, StringField lastName)
		{
			this.FullName = fullName;
			this.FirstName = firstName;
			this.MiddleName = middleName;
			this.LastName = lastName;
			this.Prefix = prefix;
		}

		/// <summary>
		/// Uses FullName when it is non-empty; otherwise joins Prefix, FirstName and MiddleName,
		/// each followed by a space when non-empty, then LastName. With "Dr", "Ann", "" and "Lee"
		/// this gives "Dr Ann Lee"; an empty LastName leaves a trailing space.
		/// </summary>
		internal string GetFullName()
		{
			string result;
			if (!this.FullName.GetValue().Equals(""))
			{
				result = this.FullName.GetValue();
			}
			else
			{
				string text = "";
				if (!this.Prefix.GetValue().Equals(""))
				{
					text = text + this.Prefix.GetValue() + " ";
				}
				if (!this.FirstName.GetValue().Equals(""))
				{
					text = text + this.FirstName.GetValue() + " ";
				}
				if (!this.MiddleName.GetValue().Equals(""))
				{
					text = text + this.MiddleName.GetValue() + " ";
				}
				text += this.LastName.GetValue();
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Non-empty input is split by PersonNameParser and each part stored with
		/// `SetLimitedValue`; empty or null input sets all five to "". Afterwards, if FullName
		/// reports `IsModified` and `FirstName.ms()` is not 0, `RemoveFieldAt(2)` runs and the
		/// method ends; if FullName does not report `IsModified`, `RemoveFieldAt(1)` runs.
		/// </summary>
		internal void ParseFullName(string value)
		{
			PersonNameParser parser = new PersonNameParser();
			if (value != null && value.Length > 0)
			{
				parser.Parse(value);
				this.FullName.SetLimitedValue(parser.GetOriginalInput());
				this.Prefix.SetLimitedValue(parser.GetSalutation());
				this.FirstName.SetLimitedValue(parser.GetFirstName());
				this.MiddleName.SetLimitedValue(parser.GetMiddleName());
				this.LastName.SetLimitedValue(parser.GetLastName());
			}
			else
			{
				this.FullName.SetLimitedValue("");
				this.Prefix.SetLimitedValue("");
				this.FirstName.SetLimitedValue("");
				this.MiddleName.SetLimitedValue("");
				this.LastName.SetLimitedValue("");
			}
			if (this.FullName.IsModified() && this.FirstName.ms() != 0)
			{
				this.RemoveFieldAt(2);
				return;
			}
			if (!this.FullName.IsModified())
			{
				this.RemoveFieldAt(1);
			}
		}
        
		/// <summary>
		/// Calls `f(true)` on all five fields before parsing, so the `IsModified` checks inside
		/// `ParseFullName` see only what this parse sets.
		/// </summary>
		internal void ResetAndParse(string value)
		{
			this.FullName.f(true);
			this.FirstName.f(true);
			this.MiddleName.f(true);
			this.LastName.f(true);
			this.Prefix.f(true);
			this.ParseFullName(value);
		}

		/// <summary>
		/// Passes `count` to `i` on the four part fields but not on FullName; `RemoveAt` adds
		/// FullName.
		/// </summary>
		public void RemoveFieldAt(int count)
		{
			this.FirstName.i(count);
			this.MiddleName.i(count);
			this.LastName.i(count);
			this.Prefix.i(count);
		}

		public void RemoveAt(int count)
		{
			this.RemoveFieldAt(count);
			this.FullName.i(count);
		}
	}
}
