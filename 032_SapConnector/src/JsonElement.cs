using System;

namespace SapConnector { 
	/// <summary>
	/// A node in a JSON element tree. Type codes run 0 to 5; an element that holds children must
	/// keep a non-empty name.
	/// </summary>
	internal class JsonElement {
		private string localName; //Determines the string used as the element name.
		private string elementValue; //Determines the value for the key/value pair.
		private int elementType;
		private ColumnIndex children;

		public static int TypeNull      = 0;
		public static int TypeNumber    = 1;
		public static int TypeBoolean   = 2;
		public static int TypeString    = 3;
		public static int TypeObject    = 4;
		public static int TypeArray     = 5;

		/// Default constructor.
		public JsonElement(): this(null, null, TypeString, null){}

		/// Creates an element with a String key or element name.
		///
		///  Name of element or 'key' value if this element is stored in an array.
		/// 
		public JsonElement(string elementName, string elementValue): this(elementName, elementValue, TypeString, null){}

		/// Creates an element with a name, a value and a type.
		///
		///  Name of element or 'key' value if this element is stored in an array.
		///  Type of the element.
		/// 
		public JsonElement(string elementName, string elementValue, int elementType): this(elementName, elementValue, elementType, null){}

		/// Creates an element with a name, a type and sub-elements.
		///
		///  Name of element or 'key' value if this element is stored in an array.
		/// 
		public JsonElement(string elementName, int elementType, ColumnIndex sosElementList): this(elementName, null, elementType, sosElementList){}

		/// Entry constructor, creates element and sub-elements.
		///
		///  Name of element or 'key' value if this element is stored in an array.
		///  Type of the element.
		///  List of children that hang off this object.
		public JsonElement(string elementName, string elementValue, int elementType, ColumnIndex sosElementList){
			SetElementName(elementName);
			SetValue(elementValue);
			SetElementType(elementType);
			// A null child list gets a fresh empty list, so children is never null after
			// construction and later name changes are checked against it.
			if (sosElementList == null) {
				this.children = new ColumnIndex();
			} else if (CommonHelpers.IsNullOrEmpty(elementName) && sosElementList.w() > 0) {
				throw new RfcException("JsonElement Error","You must specify an element name.");	
			} else {
				this.children    = sosElementList;
			}
			return;
		}

		/// Returns the name of this Element.
		///
		/// @return the name of this Element.
		/// 
		public  string GetElementName() {
			return localName;
		}

		/// Sets the element name
		///
		/// @param  name- the name.
		/// 
		public void SetElementName(string name) {
			// The constructor calls this before children is assigned, so an empty name is allowed
			// there and stored as ""; afterwards an empty name always throws.
			if (children != null && CommonHelpers.IsNullOrEmpty(name) == true) {
				throw new RfcException("JsonElement Error","You must specify an element name.");
			} else if (CommonHelpers.IsNullOrEmpty(name) == true) {
				localName = "";
			} else {
				localName       = name;
			}
			return;
		}

		/// Gets the value of this element.
		///
		/// @return the data.
		/// 
		public  string GetValue() {
			return elementValue;
		}
		public  string GetFormattedValue() {
			string retVal;
			// A null-typed element carrying text is written escaped, and an empty null or string
			// value becomes a pair of quotes so the output keeps a token in that position.
			if (GetElementType() == TypeNull && !CommonHelpers.IsNullOrEmpty(elementValue)) {	
				retVal = CommonHelpers.EscapeJson(elementValue);			
			} else if ((GetElementType() == TypeNull || GetElementType() == TypeString) && ("".Equals(elementValue) == true)) {
				retVal = "\"\"";
			} else {
				retVal = elementValue;
			}
			return retVal;
		}
		/// Sets the data value for this element.
		/// @param  the data.
		/// 
		public void SetValue(string GDATA) {
			elementValue = GDATA;
			return;
		}

		/// Gets the value of this element type.
		///
		/// @return the element type.
		/// 
		public  int GetElementType() {
			return elementType;
		}

		/// Sets the value of this element type.
		///
		/// @param  elementType - the element type.
		/// 
		public void SetElementType(int elementType) {
			// Only the six type codes 0 to 5 declared above are accepted.
			if (elementType <0 || elementType > 5) {
				throw new RfcException("JsonElement Error", "Invalid JsonElement type.");
			}
			this.elementType     = elementType;
			return;
		}

		/// Returns the sub children of this object
		///
		/// Object List
		/// 
		public ColumnIndex GetChildren() {
			return children;
		}

		/// Gets a child of this object by a zero based index.
		///
		///  Index
		/// @return Should return a JsonElement
		///
		/// 
		public JsonElement GetChild(int index) {	
			JsonElement retObject =  (JsonElement)children.g(index);
			return retObject;
		}
		/// Adds a child to this object.
		///
		///  Object to add.
		/// 
		public void AddChild(JsonElement childObject) {
			// Children are refused on an unnamed element because the writer treats an unnamed,
			// childless element as a bare value.
			if (CommonHelpers.IsNullOrEmpty(GetElementName())) {
				throw new RfcException("JsonElement Error","You must specify an element name when adding children.");	
			}
			GetChildren().Add(childObject);
		}

		/// Removes all children from this object.
		/// 
		public void ClearChildren() {
			GetChildren().Clear();
			return;
		}

		/// This function writes the element and its children as JSON text.
		///
		///  Output buffer.
		///
		/// 
		public void WriteTo(string currTabSpace, TextBuilder outVect, bool prettyPrint) {
			// Writes JSON into outVect. A "Row" element is a positional wrapper: a "Row" whose
			// first child is also "Row" becomes an array, otherwise an object or, when neither
			// applies, it is merged into its parent.
			bool childrenPresent = GetChildren().w() > 0;
			string lineBreak = prettyPrint ? "\r\n" : "";
			// A line break goes before every element except the first thing in the buffer.
			if (outVect.f() > 0)
			{
				outVect.VJ(lineBreak);
			}
			// An unnamed leaf is an array item written as its raw value; null-typed items are
			// written in quotes, escaped as for named elements.
			if(!childrenPresent && CommonHelpers.IsNullOrEmpty(GetElementName()))
			{	
				outVect.VJ(currTabSpace);
				if (GetElementType() == TypeNull && !CommonHelpers.IsNullOrEmpty(GetValue())) {
					outVect.VJ(GetFormattedValue());
				} else {
					if (GetElementType() == TypeNull) {
						outVect.VJ("\"");
					}
					outVect.VJ(GetValue());
					if (GetElementType() == TypeNull) {
						outVect.VJ("\"");
					}		
				}
			}
			else
			{
				if (GetElementName().Equals("Row"))
				{
					if(childrenPresent && GetChild(0).GetElementName().Equals("Row"))
					{
						outVect.VJ(currTabSpace + "[");
					} 
					else if(GetElementType() == TypeObject) 
					{
						outVect.VJ(currTabSpace + "{");
					} 
					else if (prettyPrint) 
					{
						// For a non-object "Row" with pretty printing, two characters are dropped
						// from the indent and trimmed from the buffer end so its children sit at
						// the parent's level.
						currTabSpace   = StringSlicer.x(currTabSpace, 2);
						outVect.R(outVect.f() - 2);
					}
				} 
				else 
				{
					// The key is written only when something precedes it, so the root element
					// never gets a "name": prefix. "~empty~" writes an empty key.
					if (outVect.f() > 0) {
						outVect.VJ(currTabSpace + "\"");
						if (!GetElementName().Equals("~empty~")) {
							outVect.VJ(GetElementName());			
						}
						outVect.VJ("\":");
						if(prettyPrint) {
							outVect.VJ(" ");
						}
					}
					// Brackets open for a valueless array or for non-object elements whose
					// children are "Row" items; an object value already starting with '{' gets no
					// extra brace.
					if((GetElementType() == TypeArray && CommonHelpers.IsNullOrEmpty(elementValue)) || (GetElementType() != TypeObject && childrenPresent && GetChild(0).GetElementName().Equals("Row"))) {
						outVect.VJ("[");
					} else if ((GetElementType() == TypeObject && (CommonHelpers.IsNullOrEmpty(GetValue()) || GetValue().IndexOf('{') != 0)) || childrenPresent) {
						outVect.VJ("{");
					}
				}
				if(!childrenPresent) 
				{
					if(elementValue != null)
					{
						outVect.VJ(GetFormattedValue());
					}
					
					if (GetElementType() == TypeArray && CommonHelpers.IsNullOrEmpty(elementValue)) {
						outVect.VJ("]");
					} else if (GetElementType() == TypeObject && (CommonHelpers.IsNullOrEmpty(GetValue()) || GetValue().LastIndexOf('}') != GetValue().Length - 1)) {
						outVect.VJ("}");
					}
				}
				else 
				{
					int i = 0;
					while (i < GetChildren().w()) {
						if (i > 0) {
							outVect.VJ(",");
						}
						if(!prettyPrint)
						{
							GetChild(i).WriteTo("", outVect, prettyPrint);
						}
						else
						{
							GetChild(i).WriteTo(currTabSpace + "  ", outVect, prettyPrint);
						}
						
						i++;
					}
					if(GetElementName().Equals("Row"))
					{
						if(childrenPresent && GetChild(0).GetElementName().Equals("Row"))
						{
							outVect.VJ(lineBreak + currTabSpace + "]");
						} 
						else if(GetElementType() == TypeObject)
						{
							outVect.VJ(lineBreak + currTabSpace + "}");
						}			
					}
					else 
					{
						// These tests repeat the opening conditions so every opened bracket or
						// brace is closed with the same kind.
						if((GetElementType() == TypeArray && CommonHelpers.IsNullOrEmpty(elementValue)) || (GetElementType() != TypeObject && childrenPresent && GetChild(0).GetElementName().Equals("Row"))) 
						{
							outVect.VJ(lineBreak + currTabSpace + "]");
						} 
						else if (GetElementType() == TypeObject || childrenPresent)
						{
							outVect.VJ(lineBreak + currTabSpace + "}");
						} 
					}
				}
			}
		}
	}
}
