/*
 * Holds two classes built on ServiceClientBase. SimpleDbClient keeps query settings and answers
 * its result and error getters through an ErrorResponseReader. SimpleDbRequest runs one SimpleDB
 * action per method: it calls base q(), adds Action and other named values through akb.y, calls
 * D(), then reads results by giving path strings under the action's response element to ajv.hM and
 * taking values from ajv.oF. Parsed domains, items and attributes are kept in fields and also
 * passed one at a time to an optional event sink taken from the owner. Each action then ends with
 * ReadResponseMetadata.
 */
using System;
namespace App.Connectors.Amazon
{
	/// <summary>
	/// Getters here read from errorReader, and the Report overrides pass events on only when the
	/// owner implements IClientEventSink.
	/// </summary>
	internal sealed class SimpleDbClient : ServiceClientBase
	{
		private ErrorResponseReader errorReader;
		private int firstIndex;
		private int lastIndex;
		private int itemCount;
		private int attributeCount;
		private int domainCount;
		private bool throwOnError;
		private ObjectList items = new ObjectList();
		private TextBuffer domainKey = new TextBuffer();
		private TextBuffer nameKey = new TextBuffer();
		private TextBuffer expression = new TextBuffer();
		private TextBuffer url = new TextBuffer();
		private IClientEventSink eventSink = null;
		public SimpleDbClient(object owner, object settings) : base(owner, settings)
		{
			// Without a sink, the Report overrides skip the sink call, and OnStatusChanged still
			// runs its base handler.
			bool skip = !(owner is IClientEventSink);
			if (!skip)
			{
				eventSink = (IClientEventSink)owner;
			}
			// Reset calls errorReader.W, so the reader must exist before Reset runs.
			errorReader = new ErrorResponseReader(this);
			// Only SdbException is swallowed here; any other exception from Reset still escapes
			// the constructor.
			try
			{
				Reset();
			}
			catch (SdbException)
			{
			}
		}
		public int GetDomainIndex(string name)
		{
			int result = domainKey.u(name);
			return result;
		}
		public int GetNameIndex(string name)
		{
			int result = nameKey.u(name);
			return result;
		}
		/// <summary>
		/// Stores the index with no range check and always returns 0; SetLastIndex below does the
		/// same.
		/// </summary>
		public int SetFirstIndex(int index)
		{
			firstIndex = index;
			int result = 0;
			return result;
		}
		public int SetLastIndex(int index)
		{
			lastIndex = index;
			int result = 0;
			return result;
		}
		/// <summary>
		/// Returns 0 whatever errorReader.hM does with the path.
		/// </summary>
		public int ApplyExpression(string path)
		{
			errorReader.hM(path);
			int result = 0;
			return result;
		}
		/// <summary>
		/// This getter and the ones below keep no state of their own; each returns what the
		/// matching errorReader call gives back.
		/// </summary>
		public ObjectList GetItems()
		{
			ObjectList result = errorReader.n();
			return result;
		}
		public ObjectList GetDomains()
		{
			ObjectList result = errorReader.B();
			return result;
		}
		public string GetNextToken()
		{
			string result = errorReader.oL();
			return result;
		}
		public string GetErrorCode()
		{
			string result = errorReader.oo();
			return result;
		}
		public string GetErrorMessage()
		{
			string result = errorReader.ov();
			return result;
		}
		public string GetBoxUsage()
		{
			string result = errorReader.om();
			return result;
		}
		public string GetRequestId()
		{
			string result = errorReader.oT();
			return result;
		}
		public string GetDomainName()
		{
			string result = errorReader.oa();
			return result;
		}
		public string GetItemName()
		{
			string result = errorReader.oF();
			return result;
		}
		/// <summary>
		/// Puts the client back to its starting state: items cleared, counters and both indexes
		/// zeroed, and throwOnError true again. Always returns 0. The constructor calls it, and it
		/// can be called again between uses.
		/// </summary>
		public int Reset()
		{
			k("2011-08-01");
			x();
			q();
			items.Clear();
			expression.u("");
			nameKey.u("");
			errorReader.W(true);
			itemCount = 0;
			attributeCount = 0;
			domainCount = 0;
			throwOnError = true;
			domainKey.u("");
			firstIndex = 0;
			lastIndex = 0;
			int result = 0;
			return result;
		}
		/// <summary>
		/// Handles four setting names and passes any other name to the base class. When setting.y()
		/// holds, the current value comes back as text. Otherwise a value taken from the setting is
		/// stored and the method returns an empty string.
		/// </summary>
		protected internal override string ResolveProperty(IRequestSettings setting)
		{
			if (setting.B("CacheContent"))
			{
				if (setting.y())
				{
					return string.Concat(errorReader.r());
				}
				errorReader.W(setting.r());
			}
			else if (setting.B("ResolveXPathOnSet"))
			{
				if (setting.y())
				{
					return string.Concat(errorReader.a());
				}
				errorReader.h(setting.r());
			}
			else if (setting.B("ThrowExceptionOnError"))
			{
				if (setting.y())
				{
					// string.Concat formats the bool with bool.ToString, so the text is "True" or
					// "False" with a capital first letter.
					return string.Concat(throwOnError);
				}
				throwOnError = setting.r();
			}
			else if (setting.B("Url"))
			{
				if (setting.y())
				{
					return url.M();
				}
				url.u(setting.D());
			}
			else
			{
				return base.ResolveProperty(setting);
			}
			return "";
		}
		/// <summary>
		/// This forwarder and the ones below do nothing when the owner gave no sink.
		/// </summary>
		public override void ReportProgress(int code, string description)
		{
			bool skip = eventSink == null;
			if (!skip)
			{
				eventSink.H(code, description);
			}
		}
		public override void ReportDomainEvent(string domain, int code, string description, string detail)
		{
			bool skip = eventSink == null;
			if (!skip)
			{
				eventSink.c(domain, code, description);
			}
		}
		public override void OnStatusChanged(int code, string description)
		{
			// The base handler runs first, even when there is no sink.
			base.OnStatusChanged(code, description);
			bool skip = eventSink == null;
			if (!skip)
			{
				eventSink.e(code, description);
			}
		}
		public override void ReportWarning(string code, string description)
		{
			// A warning is also dropped while adr is non-null, not only when there is no sink.
			bool skip = eventSink == null || (adr != null);
			if (!skip)
			{
				eventSink.K(code, description);
			}
		}
		public override void ReportResponse(string name, int code, string description)
		{
			bool skip = eventSink == null;
			if (!skip)
			{
				eventSink.v(name, code, description);
			}
		}
	}
	/// <summary>
	/// domainName, nextToken, attributes and items act as inputs that persist between calls.
	/// GetAttributes refills attributes, Select refills items, ListDomains refills domainNames, and
	/// both paging actions replace nextToken from their replies.
	/// </summary>
	internal sealed class SimpleDbRequest : ServiceClientBase
	{
		private int maxNumberOfDomains;
		private bool useSsl;
		private bool requestPending;
		private ObjectList items = new ObjectList();
		private ObjectList attributes = new ObjectList();
		private string[] domainNames = new string[0];
		private TextBuffer region = new TextBuffer();
		private TextBuffer domainName = new TextBuffer();
		private TextBuffer nextToken = new TextBuffer();
		private IRequestEventSink eventSink = null;
		public SimpleDbRequest(object owner, object settings) : base(owner, settings)
		{
			bool skip = !(owner is IRequestEventSink);
			if (!skip)
			{
				eventSink = (IRequestEventSink)owner;
			}
			// The flags are set before Reset, which runs inside the same SdbException-swallowing
			// try as in the client.
			agr = true;
			requestPending = false;
			try
			{
				Reset();
			}
			catch (SdbException)
			{
			}
		}
		public int SetNextToken(string token)
		{
			// A token set here is sent by the next ListDomains or Select. Those actions then call
			// nextToken.q() and store any NextToken their reply carries.
			int result = nextToken.u(token);
			return result;
		}
		public int SetDomainName(string name)
		{
			int result = domainName.u(name);
			return result;
		}
		public int SetSecure(bool secure)
		{
			useSsl = secure;
			// The endpoint is rebuilt at once, so it always pairs the current scheme with the
			// current region.
			UpdateEndpoint();
			int result = 0;
			return result;
		}
		public string GetNextTokenValue()
		{
			string result = nextToken.M();
			return result;
		}
		public ObjectList GetAttributeList()
		{
			// Returns the field itself, not a copy. Filling it supplies PutAttributes and
			// DeleteAttributes, and GetAttributes clears and refills this same list.
			ObjectList result = attributes;
			return result;
		}
		internal int GetDomainNameCount()
		{
			int result = domainNames.Length;
			return result;
		}
		internal int IsValidIndex(int index)
		{
			// Gives 0 for a usable index and -1 otherwise. With three names, index 2 gives 0 and
			// index 3 or -1 gives -1.
			int result = index < 0 || index >= GetDomainNameCount() ? -1 : 0;
			return result;
		}
		internal int AllocateDomainNames(int count)
		{
			// Replaces the array, so every earlier name is lost. A negative count throws
			// OverflowException.
			domainNames = new string[count];
			int result = 0;
			return result;
		}
		internal int SetDomainNameAt(int index, string name)
		{
			int result;
			// An out-of-range index changes nothing and returns -1.
			bool valid = IsValidIndex(index) == 0;
			if (!valid)
			{
				result = -1;
			}
			else
			{
				domainNames[index] = name;
				result = 0;
			}
			return result;
		}
		public void SetRegion(string name)
		{
			region.u(name);
			// UpdateEndpoint runs here too, so a region change takes effect without touching the
			// scheme.
			UpdateEndpoint();
		}
		public int Reset()
		{
			// region.q() must come before SetSecure(true), because SetSecure rebuilds the endpoint
			// from region's state at that moment.
			region.q();
			SetSecure(true);
			k("2009-04-15");
			D("/Response/Errors/Error/Code");
			P("/Response/Errors/Error/Message");
			base.x();
			base.q();
			attributes.Clear();
			AllocateDomainNames(0);
			items.Clear();
			requestPending = false;
			// Page size sent as MaxNumberOfDomains by every ListDomains call until a setting
			// changes it.
			maxNumberOfDomains = 100;
			int result = 0;
			return result;
		}
		public int ListDomains()
		{
			// One call fetches one page. To get the next page, call again while nextToken still
			// holds the token this reply returned.
			int result = 0;
			base.q();
			akb.y("Action", "ListDomains");
			bool skip = nextToken.a() <= 0;
			if (!skip)
			{
				akb.y("NextToken", nextToken.M());
			}
			TextBuffer maxDomains = new TextBuffer();
			maxDomains.O(maxNumberOfDomains);
			akb.y("MaxNumberOfDomains", maxDomains.M());
			D();
			nextToken.q();
			ajv.hM("/ListDomainsResponse/ListDomainsResult");
			TextBuffer path = new TextBuffer();
			// The array starts empty, so afterwards it holds only the names from this reply.
			AllocateDomainNames(0);
			int count = ajv.oK();
			// Children of ListDomainsResult are visited with 1-based "[i]" paths relative to the
			// result element. After each child, "../" goes back up so the next index resolves from
			// the same place.
			for (int index = 1; index <= count; index++)
			{
				path.u("[");
				path.O(index);
				path.j("]");
				ajv.hM(path.M());
				if (J("NextToken", ajv.oo()) == 0)
				{
					nextToken.u(ajv.oF());
				}
				else if (J("DomainName", ajv.oo()) == 0)
				{
					// Each name grows the array by one, keeping the earlier entries.
					int domainIndex = GetDomainNameCount();
					Array.Resize(ref domainNames, domainIndex + 1);
					SetDomainNameAt(domainIndex, ajv.oF());
					// The sink hears each name as it is stored rather than after the whole page.
					RaiseDomain(ajv.oF());
				}
				ajv.hM("../");
			}
			ReadResponseMetadata("ListDomainsResponse");
			return result;
		}
		public int DeleteDomain()
		{
			int result = 0;
			base.q();
			// When domainName.y("") holds, SdbException 601 is thrown before any parameter is
			// added.
			bool hasDomain = !domainName.y("");
			if (!hasDomain)
			{
				throw new SdbException(601, "You must set the DomainName property before attempting to delete a Domain.");
			}
			akb.y("Action", "DeleteDomain");
			akb.y("DomainName", domainName.M());
			D();
			ReadResponseMetadata("DeleteDomainResponse");
			return result;
		}
		public int CreateDomain()
		{
			int result = 0;
			base.q();
			bool hasDomain = !domainName.y("");
			if (!hasDomain)
			{
				throw new SdbException(601, "You must set the DomainName property before attempting to create a Domain.");
			}
			akb.y("Action", "CreateDomain");
			akb.y("DomainName", domainName.M());
			D();
			ReadResponseMetadata("CreateDomainResponse");
			return result;
		}
		public int PutAttributes(string itemName)
		{
			int result = 0;
			base.q();
			bool hasDomain = !domainName.y("");
			if (!hasDomain)
			{
				throw new SdbException(601, "You must set the DomainName property before attempting to put attributes.");
			}
			akb.y("Action", "PutAttributes");
			akb.y("ItemName", itemName);
			akb.y("DomainName", domainName.M());
			// Attributes are numbered from 0 in the keys, in list order. Replace is added only for
			// attributes whose flag is set, and then always as "true".
			for (int index = 0; index < attributes.B(); index++)
			{
				TextBuffer key = new TextBuffer();
				key.u("Attribute.");
				key.O(index);
				key.j(".Name");
				SdbAttribute attribute = (SdbAttribute)attributes.E(index);
				akb.y(key.M(), attribute.GetName());
				key.u("Attribute.");
				key.O(index);
				key.j(".Value");
				akb.y(key.M(), attribute.GetValue());
				if (attribute.GetReplace())
				{
					key.u("Attribute.");
					key.O(index);
					key.j(".Replace");
					akb.y(key.M(), "true");
				}
			}
			D();
			ReadResponseMetadata("PutAttributesResponse");
			return result;
		}
		public int BatchPutAttributes()
		{
			int result = 0;
			base.q();
			bool hasDomain = !domainName.y("");
			if (!hasDomain)
			{
				throw new SdbException(601, "You must set the DomainName property before attempting to put attributes.");
			}
			akb.y("Action", "BatchPutAttributes");
			akb.y("DomainName", domainName.M());
			// Items and their attributes are both numbered from 0. Each key is built from "Item.",
			// the item index, ".Attribute." and the attribute index, plus ".Name", ".Value" or
			// ".Replace".
			for (int itemIndex = 0; itemIndex < items.B(); itemIndex++)
			{
				SdbItem item = (SdbItem)items.E(itemIndex);
				TextBuffer itemKey = new TextBuffer();
				itemKey.u("Item.");
				itemKey.O(itemIndex);
				itemKey.j(".ItemName");
				akb.y(itemKey.M(), item.GetItemName());
				for (int attributeIndex = 0; attributeIndex < item.GetAttributeCount(); attributeIndex++)
				{
					TextBuffer prefix = new TextBuffer();
					TextBuffer nameKey = new TextBuffer();
					TextBuffer valueKey = new TextBuffer();
					// The Get calls below read the attribute at the item's cursor, so the cursor
					// must be moved first.
					item.SetCursor(attributeIndex);
					prefix.u("Item.");
					prefix.O(itemIndex);
					prefix.j(".Attribute.");
					prefix.O(attributeIndex);
					nameKey.u(prefix.M());
					nameKey.j(".Name");
					akb.y(nameKey.M(), item.GetAttributeName());
					valueKey.u(prefix.M());
					valueKey.j(".Value");
					akb.y(valueKey.M(), item.GetAttributeValue());
					if (item.GetAttributeReplace())
					{
						// The ".Replace" suffix can go straight onto prefix, because a fresh
						// prefix is made for the next attribute.
						prefix.j(".Replace");
						akb.y(prefix.M(), "true");
					}
				}
			}
			D();
			ReadResponseMetadata("BatchPutAttributesResponse");
			return result;
		}
		public int GetAttributes(string itemName)
		{
			int result = 0;
			base.q();
			// This action's check uses domainName.a() > 0, whereas the other actions test
			// domainName.y("").
			bool hasDomain = domainName.a() > 0;
			if (!hasDomain)
			{
				throw new SdbException(601, "You must set the DomainName property before attempting to get attributes.");
			}
			akb.y("Action", "GetAttributes");
			akb.y("DomainName", domainName.M());
			akb.y("ItemName", itemName);
			D();
			ajv.hM("/GetAttributesResponse/GetAttributesResult");
			int count = ajv.oK();
			TextBuffer path = new TextBuffer();
			TextBuffer name = new TextBuffer();
			TextBuffer value = new TextBuffer();
			attributes.Clear();
			// Each attribute's Name and Value are looked up with full paths from the root, so the
			// cursor left by the Name lookup does not shift where Value is found. The attributes
			// built here keep Replace false.
			for (int index = 1; index <= count; index++)
			{
				path.u("/GetAttributesResponse/GetAttributesResult/[");
				path.O(index);
				path.j("]/Name");
				ajv.hM(path.M());
				name.u(ajv.oF());
				path.u("/GetAttributesResponse/GetAttributesResult/[");
				path.O(index);
				path.j("]/Value");
				ajv.hM(path.M());
				value.u(ajv.oF());
				SdbAttribute attribute = new SdbAttribute();
				attribute.SetName(name.M());
				attribute.SetValue(value.M());
				attributes.Add(attribute);
				RaiseAttribute(itemName, name.M(), value.M());
			}
			ReadResponseMetadata("GetAttributesResponse");
			return result;
		}
		public int DeleteAttributes(string itemName)
		{
			int result = 0;
			base.q();
			bool hasDomain = !domainName.y("");
			if (!hasDomain)
			{
				throw new SdbException(601, "You must set the DomainName property before attempting to delete attributes.");
			}
			akb.y("Action", "DeleteAttributes");
			akb.y("DomainName", domainName.M());
			akb.y("ItemName", itemName);
			// Name and Value are each sent only when T of that text is positive. The index stays
			// the attribute's list position, so a skipped entry leaves a gap in the numbering.
			for (int index = 0; index < attributes.B(); index++)
			{
				TextBuffer key = new TextBuffer();
				SdbAttribute attribute = (SdbAttribute)attributes.E(index);
				if (T(attribute.GetName()) > 0)
				{
					key.u("Attribute.");
					key.O(index);
					key.j(".Name");
					akb.y(key.M(), attribute.GetName());
				}
				if (T(attribute.GetValue()) > 0)
				{
					key.u("Attribute.");
					key.O(index);
					key.j(".Value");
					akb.y(key.M(), attribute.GetValue());
				}
			}
			D();
			ReadResponseMetadata("DeleteAttributesResponse");
			return result;
		}
		public int Select(string selectExpression)
		{
			int result = 0;
			base.q();
			akb.y("Action", "Select");
			akb.y("SelectExpression", selectExpression);
			// items is cleared before the request, so afterwards it holds only the items from this
			// page.
			items.Clear();
			bool skip = nextToken.a() <= 0;
			if (!skip)
			{
				akb.y("NextToken", nextToken.M());
			}
			D();
			nextToken.q();
			TextBuffer path = new TextBuffer();
			ajv.hM("/SelectResponse/SelectResult");
			int count = ajv.oK();
			for (int index = 1; index <= count; index++)
			{
				path.u("[");
				path.O(index);
				path.j("]");
				ajv.hM(path.M());
				if (J("NextToken", ajv.oo()) == 0)
				{
					nextToken.u(ajv.oF());
				}
				else if (J("Item", ajv.oo()) == 0)
				{
					TextBuffer itemName = new TextBuffer();
					ajv.hM("Name");
					itemName.u(ajv.oF());
					SdbItem item = new SdbItem();
					item.SetItemName(itemName.M());
					items.Add(item);
					RaiseItem(itemName.M());
					int attributeIndex = 1;
					// Attribute[1], Attribute[2] and so on are probed with ajv.a until one is
					// missing. An item with no attributes therefore ends the loop on the first
					// probe.
					while (true)
					{
						path.u("../Attribute[");
						path.O(attributeIndex++);
						path.j("]");
						if (!ajv.a(path.M()))
						{
							break;
						}
						TextBuffer attributeName = new TextBuffer();
						TextBuffer attributeValue = new TextBuffer();
						path.j("/Name");
						ajv.hM(path.M());
						attributeName.u(ajv.oF());
						ajv.hM("../Value");
						attributeValue.u(ajv.oF());
						RaiseAttribute(itemName.M(), attributeName.M(), attributeValue.M());
						ajv.hM("..");
						SdbItem lastItem = (SdbItem)items.k();
						// AddAttribute moves the item's cursor onto the new slot, so the two Set
						// calls below fill that attribute and no earlier one.
						lastItem.AddAttribute();
						lastItem.SetAttributeName(attributeName.M());
						lastItem.SetAttributeValue(attributeValue.M());
					}
				}
				ajv.hM("..");
				ajv.hM("..");
			}
			ReadResponseMetadata("SelectResponse");
			return result;
		}
		/// <summary>
		/// Reads RequestId and then BoxUsage under the named response's ResponseMetadata. Nothing
		/// is read unless the RequestId path exists. The metadata event fires only when both
		/// buffers fail their y("") check. Always returns 0.
		/// </summary>
		private int ReadResponseMetadata(string responseName)
		{
			int result = 0;
			TextBuffer requestId = new TextBuffer();
			TextBuffer boxUsage = new TextBuffer();
			TextBuffer path = new TextBuffer();
			path.u("/");
			path.j(responseName);
			path.j("/ResponseMetadata/RequestId");
			bool skip = !ajv.a(path.M());
			if (!skip)
			{
				ajv.hM(path.M());
				requestId.u(ajv.oF());
				path.u("/");
				path.j(responseName);
				path.j("/ResponseMetadata/BoxUsage");
				skip = !ajv.a(path.M());
				if (!skip)
				{
					ajv.hM(path.M());
					boxUsage.u(ajv.oF());
				}
				skip = requestId.y("") || boxUsage.y("");
				if (!skip)
				{
					RaiseMetadata(requestId.M(), boxUsage.M());
				}
			}
			return result;
		}
		private void UpdateEndpoint()
		{
			TextBuffer endpoint;
			// When region.a() is 0 the fixed global host is used. Otherwise the region text goes
			// between the "sdb." prefix and the domain suffix. useSsl chooses https or http in
			// both branches.
			bool hasRegion = !(region.a() == 0);
			if (!hasRegion)
			{
				base.M(useSsl ? "https://sdb.amazonaws.com/" : "http://sdb.amazonaws.com/");
			}
			else
			{
				endpoint = new TextBuffer();
				endpoint.u(useSsl ? "https://sdb." : "http://sdb.");
				endpoint.j(region.M());
				endpoint.j(".amazonaws.com/");
				base.M(endpoint.M());
			}
		}
		protected internal override string ResolveProperty(IRequestSettings setting)
		{
			if (setting.B("MaxNumberOfDomains"))
			{
				if (setting.y())
				{
					return string.Concat(maxNumberOfDomains);
				}
				// The value is stored with no range check.
				maxNumberOfDomains = setting.x();
			}
			else if (setting.B("Url"))
			{
				if (setting.y())
				{
					// Reading Url always returns an empty string.
					return "";
				}
				// A Url set here lasts only until the next SetSecure, SetRegion or Reset, because
				// each of them calls UpdateEndpoint.
				base.M(setting.D());
			}
			else if (setting.B("Region"))
			{
				if (setting.y())
				{
					return region.M();
				}
				SetRegion(setting.D());
			}
			else if (setting.B("BatchPutAttributes"))
			{
				if (setting.y())
				{
					// The batch runs only when setting.y() holds, and the method still returns an
					// empty string.
					BatchPutAttributes();
				}
			}
			else if (setting.B("Items.AttrReplace"))
			{
				// setting.M() picks the item, and the flag read or written belongs to the
				// attribute at that item's cursor.
				SdbItem item = (SdbItem)items.E(setting.M());
				if (setting.y())
				{
					return string.Concat(item.GetAttributeReplace());
				}
				item.SetAttributeReplace(setting.r());
			}
			else
			{
				return base.ResolveProperty(setting);
			}
			return "";
		}
		private void RaiseDomain(string name)
		{
			// This helper and the Raise helpers below do nothing when the owner gave no sink.
			bool skip = eventSink == null;
			if (!skip)
			{
				eventSink.wb(name);
			}
		}
		private void RaiseAttribute(string itemName, string name, string value)
		{
			bool skip = eventSink == null;
			if (!skip)
			{
				eventSink.A(itemName, name, value);
			}
		}
		private void RaiseItem(string itemName)
		{
			bool skip = eventSink == null;
			if (!skip)
			{
				eventSink.wZ(itemName);
			}
		}
		private void RaiseMetadata(string requestId, string boxUsage)
		{
			bool skip = eventSink == null;
			if (!skip)
			{
				eventSink.o(requestId, boxUsage);
			}
		}
		public override void OnResponseChunk(int code, string text)
		{
			// Base handling of the chunk runs before the sink sees it.
			base.OnResponseChunk(code, text);
			bool skip = eventSink == null;
			if (!skip)
			{
				eventSink.U(code, text);
			}
		}
	}
}
