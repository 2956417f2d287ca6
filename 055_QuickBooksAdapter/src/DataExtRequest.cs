/*
 * Builds and sends a request that sets or deletes one data extension value on a list or
 * transaction object. Callers fill FieldName, Value, ObjectKind, DataExtType (through
 * StripEnvelope) and ObjectId, and BuildFieldXml turns them into the request body. ObjectKind 1
 * produces a list type and list reference, and 2 a transaction type and TxnID. SendAdd uses
 * operation 0, while SendMod sends a modify with operation 1 or, when Value is empty, a delete
 * with operation 5 whose body leaves out the value.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class DataExtRequest : QbRequestBase			// DataExt - Only supports Item and Txn
	{
		internal int ObjectKind = 0;
		internal string DataExtType = "";
		internal string ObjectId = "";
		
		internal DataExtRequest(object _parent) : base(_parent)
		{
		}
		
		internal string FieldName;
		
		public void SetFieldName(string p3)
		{
			FieldName = p3;
		}
		
		internal string Value;
		
		public void SetValue(string p4)
		{
			Value = p4;
		}

		public void SetObjectKind(int x)
		{
			ObjectKind = x;
		}

		public void StripEnvelope(string s)
		{
			DataExtType = s;
		}
		
		public void SetObjectId(string s)
		{
			ObjectId = s;
		}
		
		/// <summary>
		/// Open and close tags are empty, and the delete tags are built from EntityTag instead.
		/// </summary>
		internal override string GetOpenTag()
		{
			string ret = "";
			return ret;
		}

		internal override string GetCloseTag()
		{
			string ret = "";
			return ret;
		}

		internal override string DeleteOpenTag()
		{
			// With EntityTag "DataExt" this gives "<DataExtDelRq><DataExtDel>", and DeleteCloseTag
			// closes both in reverse order.
			string ret = "<" + EntityTag() + "DelRq><" + EntityTag() + "Del>";
			return ret;
		}

		internal override string DeleteCloseTag()
		{
			string ret = "</" + EntityTag() + "Del></" + EntityTag() + "DelRq>";
			return ret;
		}

		protected internal override void OnReset()
		{
		}
		
		internal override string EntityTag()
		{
			string ret = "DataExt";
			return ret;
		}
		
		protected internal override string BuildFieldXml(int i)
		{
			string ret = "";
			ret += "<OwnerID>0</OwnerID>";
			
			// An empty field name stops the build with RequestException 999 before any request is
			// sent.
			if(FieldName.Equals(""))
			{
				throw new RequestException(999, "Field name cannot be empty.");
			}
							
			ret = ret + "<DataExtName>" + QbXmlParser.EscapeXml(FieldName) + "</DataExtName>";

			if(ObjectKind == 1)
			{
				// Any type starting with "Item" is collapsed to "Item", so "ItemInventory" is sent
				// as "Item". Other types pass through escaped.
				ret = ret + "<ListDataExtType>" + QbXmlParser.EscapeXml(DataExtType.StartsWith("Item") ? "Item" : DataExtType) + "</ListDataExtType>";
				ret = ret + "<ListObjRef><ListID>" + QbXmlParser.EscapeXml(ObjectId) + "</ListID></ListObjRef>";
			}
			else if(ObjectKind == 2)
			{
				ret = ret + "<TxnDataExtType>" + QbXmlParser.EscapeXml(DataExtType) + "</TxnDataExtType>";
				ret = ret + "<TxnID>" + QbXmlParser.EscapeXml(ObjectId) + "</TxnID>";
			}

			// Operation 5 is the delete path in SendMod, which carries no value element.
			if(i != 5)
			{
				ret = ret + "<DataExtValue>" + QbXmlParser.EscapeXml(Value) + "</DataExtValue>";
			}

			return ret;
		}
		
		public override void SendAdd()
		{
			string sRqNoFmt = BuildRequestXml(0, CreateRequestXml(), BuildAddRequestClose());
			
			string sRq = FormatRequest(sRqNoFmt);

			string sRespNoFmt = ParseReturnedObject(sRq, 0);
		}
		
		public override void SendMod()
		{
			string requestBody = "";
			// An empty value turns the modify into a delete of the extension.
			if(Value.Equals(""))
			{
				requestBody = BuildRequestXml(5, DeleteOpenTag(), DeleteCloseTag()); // DELETE
			}
			else
			{
				requestBody = BuildRequestXml(1, BuildModRequestOpen(), BuildModRequestClose());
			}

			string sRq = FormatRequest(requestBody);

			string sRespNoFmt = ParseReturnedObject(sRq, 1);
		}
	}
}
