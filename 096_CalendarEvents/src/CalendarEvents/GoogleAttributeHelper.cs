/*
 * Reshapes the multi-valued attributes of an AttributeItemBase. It splits one delimited value into
 * indexed values and joins indexed values back with "; ". It packs parallel attribute columns into
 * a table-and-row XML string and unpacks that string again, and it copies or moves values between
 * named attributes. Every method that takes two name arrays pairs position i in one with position
 * i in the other, so the second array must be at least as long as the one the loop walks. It also
 * turns an id into an https feed URL and takes the trailing id back out of such a URL.
 */
using System;
using System.Xml.Serialization;
using CalendarEvents;

namespace CalendarEvents {
	class GoogleAttributeHelper {
		/// <summary>
		/// Only names whose source attribute has at least one value are processed. The trimmed
		/// pieces that StringUtil2.K returns are written to the target at indexes 0, 1, 2 and so
		/// on. A target named "recurrence" in any case passes "|" instead of ";" to StringUtil2.K.
		/// Targets come first in the arguments here.
		/// </summary>
		public static void SplitAttributes(AttributeItemBase item, string[] targetNames, string[] sourceNames) {
			for(int index = 0; index < targetNames.Length; index++) {
				if(item.GetAttrCount(sourceNames[index]) > 0) {
					string delimiter = ";";
					if((targetNames[index].ToLower().Equals("recurrence"))) {
						delimiter = "|";
					}
					string[] parts = StringUtil2.K(item.GetAttr(sourceNames[index]), false, delimiter);
					for(int part = 0; part < parts.Length; part++) {
						item.SetAttr(targetNames[index], parts[part].Trim(), part);
					}
				}
			}
		}
		
		/// <summary>
		/// Joins every indexed value of a source with "; " between them, so "a" at index 0 and "b"
		/// at index 1 become "a; b", stored as the target's value. A source with no values leaves
		/// its target untouched. Sources come first in the arguments, the reverse of
		/// SplitAttributes, whose Trim drops the space after each semicolon again.
		/// </summary>
		public static void JoinAttributes(AttributeItemBase item, string[] sourceNames, string[] targetNames) {
			for(int index = 0; index < sourceNames.Length; index++) {
				int count = item.GetAttrCount(sourceNames[index]);
				string joined = "";
				if(count > 0) {
					for(int part = 0; part < count; part++) {
						if(joined.Length > 0) {
							joined += "; ";
						}
						joined += item.GetAttr(sourceNames[index], part);
					}
					item.SetAttr(targetNames[index], joined);
				}
			}
		}
		
		/// <summary>
		/// A missing value still yields an empty element pair, so every row keeps one element per
		/// column.
		/// </summary>
		public static string BuildXmlElement(string attributeName, string elementName, AttributeItemBase item, int position) {
			if((item.GetAttr(attributeName, position) != null)) {
				return "<" + elementName + ">" + StringUtil2.LD(item.GetAttr(attributeName, position)) + "</" + elementName + ">";
			}
			return "<" + elementName + "></" + elementName + ">";
		}
		
		/// <summary>
		/// The row count is the largest value count among attributes that have a value at index 0.
		/// For example, two Email values and three Phone values give three rows, and the third row
		/// holds an empty Email element. If no attribute has a value at index 0, the item is left
		/// unchanged. The XML is stored under tableName itself.
		/// </summary>
		public static void BuildXmlTable(AttributeItemBase item, string[] attributeNames, string[] elementNames, string tableName) {
			bool isEmpty = true;
			int rowCount = 0;
			foreach(string attributeName in attributeNames) {
				if((item.GetAttr(attributeName, 0) != null)) {
					isEmpty = false;
					if(item.GetAttrCount(attributeName) > rowCount) {
						rowCount = item.GetAttrCount(attributeName);
					}
				}
			}
			if((isEmpty)) {
				return ;
			}
			string xml = "<" + tableName + ">";
			for(int row = 0; row < rowCount; row++) {
				xml += "<row>";
				for(int column = 0; column < attributeNames.Length; column++) {
					xml += BuildXmlElement(attributeNames[column], elementNames[column], item, row);
				}
				xml += "</row>";
			}
			xml = xml + "</" + tableName + ">";
			item.SetAttr(tableName, xml);
		}
		
		/// <summary>
		/// Reads the XML stored under tableName and skips the work when StringUtil2.LC holds for
		/// it. For each row, each child element's name is looked up in elementNames, and the value
		/// goes to the attribute at the same position, at that row's index. An element name not in
		/// the list throws. Row paths use row + 1 because XPath positions count from 1.
		/// </summary>
		public static void AddRowsFromXml(ContactWriter context, AttributeItemBase item, string[] attributeNames, string[] elementNames, string tableName) {
			if((StringUtil2.LC(item.GetAttr(tableName)))) {
				return ;
			}
			ItemList2 allowedElements = new ItemList2();
			foreach(string elementName in elementNames) {
				allowedElements.Add(elementName);
			}
			XmlFeedReader reader = new XmlFeedReader(context, item.GetAttr(tableName));
			reader.c("/" + tableName);
			int rowCount = reader.s();
			for(int row = 0; row < rowCount; row++) {
				reader.c("/" + tableName + "/row[" + (row + 1) + "]");
				int elementCount = reader.s();
				for(int element = 0; element < elementCount; element++) {
					int position = allowedElements.IndexOf(reader.W(element));
					if((position < 0)) {
						throw ErrorFactory2.A("GoogleUtiltiesException", "Invalid XML: Row element not allowed in XML aggregate.");
					}
					item.SetAttr(attributeNames[position], reader.d(element), row);
				}
			}
		}
		
		/// <summary>
		/// A pair is skipped when StringUtil2.LC holds for the source value, or when the two names
		/// are equal ignoring case. This means a pair naming the same attribute is never rewritten.
		/// </summary>
		public static void CopyAttributes(AttributeItemBase item, string[] sourceNames, string[] targetNames) {
			for(int index = 0; index < sourceNames.Length; index++) {
				if(StringUtil2.LC(item.GetAttr(sourceNames[index])) || sourceNames[index].ToLower().Equals(targetNames[index].ToLower())) {
					continue;
				}
				item.SetAttr(targetNames[index], item.GetAttr(sourceNames[index]));
			}
		}
		
		/// <summary>
		/// Uses the same skip rules as CopyAttributes but sets the source to null after copying.
		/// Because of the equal-name check, that null can never wipe the value just written to the
		/// same attribute. Targets come first in the arguments.
		/// </summary>
		public static void MoveAttributes(AttributeItemBase item, string[] targetNames, string[] sourceNames) {
			for(int index = 0; index < sourceNames.Length; index++) {
				if(StringUtil2.LC(item.GetAttr(sourceNames[index])) || sourceNames[index].ToLower().Equals(targetNames[index].ToLower())) {
					continue;
				}
				item.SetAttr(targetNames[index], item.GetAttr(sourceNames[index]));
				item.SetAttr(sourceNames[index], null);
			}
		}
		
		public static string BuildFeedUrl(string id, string idType) {
			if((id.StartsWith("https://"))) {
				return id;
			}
			string encodedId = StringUtil2.Lu(id);
			if((idType.ToLower().Equals("id"))) {
				return "https://docs.google.com/feeds/id/" + encodedId;
			}
			if((idType.ToLower().Equals("parentid"))) {
				return "https://docs.google.com/feeds/default/private/full/" + encodedId;
			}
			throw ErrorFactory2.A("GoogleUtilitiesException", "The Id and/or Id type is invalid.");
		}
		
		public static string ExtractIdFromUrl(string url) {
			if((url == null)) {
				return null;
			}
			if((url.StartsWith("https://"))) {
				string decoded = StringUtil2.Lr(url);
				string[] segments = decoded.Split(new char[] { '/'});
				if(!(segments[segments.Length-1].Contains(":") || segments[segments.Length-1].Contains("."))) {
					return ExtractIdFromUrl(OptionMatcher.m(url, 0, url.LastIndexOf('/')));
				}
				return OptionMatcher.L(decoded, decoded.LastIndexOf('/') + 1);
			}
			return url;
		}
	}
}
