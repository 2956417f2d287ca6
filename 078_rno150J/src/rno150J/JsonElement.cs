namespace rno150J
{

	/// <summary>
	/// Some common functionality that is shared between the reader and the 
	/// writer. A JsonWriter builds these out and uses it to to represent the Json
	/// being written.
	/// <br>
	/// <ol>
	/// <li>The element has an element name, element content and element type.
	/// These three items are fairly constant and have a specific meaning for Json
	/// resultsets, but are useful and flexible for the generic Json as well.</li>
	/// </ol>
	/// </summary>
    internal class JsonElement
	{
		// Json Element Types
		public static int StringType = 0;
		public static int NumberType = 1;
		public static int BooleanType = 2;
		public static int DefaultType = 3;
		public static int ObjectType = 4;
		public static int ArrayType = 5;

		private string elementName;

		private string elementContent;

		private int elementType;

		private XAZ childElements;

		/// <summary>
		/// Create a JsonElement with an empty element name, empty element
		/// content and a DefaultType element type.
		/// </summary>
        public JsonElement()
            : this(null, null, DefaultType, null)
		{
		}

		/// <summary>
		/// Create a JsonElement.
		/// </summary>
		/// <param name="elementName"> The name of the Json element. If null then an empty
		/// string will be assigned. </param>
		/// <param name="elementContent"> The value content of the Json element. If null
		/// then it will assume to be representing the json null value. </param>
        public JsonElement(string elementName, string elementContent)
            : this(elementName, elementContent, DefaultType, null)
		{
		}

		/// <summary>
		/// Create a JsonElement.
		/// </summary>
		/// <param name="elementName"> The name of the Json element. If null then an empty
		/// string will be assigned. </param>
		/// <param name="elementContent"> The value content of the Json element. If null
		/// then it will assume to be representing the json null value. </param>
		/// <param name="elementType"> Indicates the type of Json element to define this as. </param>
        public JsonElement(string elementName, string elementContent, int elementType)
            : this(elementName, elementContent, elementType, null)
		{
		}

		/// <summary>
		/// Create a Json element with a null element content.
		/// </summary>
		/// <param name="elementName"> The name of the Json element. If null then an empty
		/// string will be assigned. </param>
		/// <param name="elementType"> Indicates the type of Json element to define this as. </param>
		/// <param name="childElements"> A collection of child Json elements. </param>
        public JsonElement(string elementName, int elementType, XAZ childElements)
            : this(elementName, null, elementType, childElements)
		{
		}

		/// <summary>
		/// This allows full control of this class. If you just need to create a completely
		/// blank instance of this class then pass in all nulls to the constructor.
		/// </summary>
        public JsonElement(string elementName, string elementContent, int elementType, XAZ childElements)
		{
			// The name is set before childElements is assigned, so the name check inside
			// SetElementName does not fire during construction; the explicit check below covers
			// that case instead.
			SetElementName(elementName);
			SetElementContent(elementContent);
			SetElementType(elementType);
			if (childElements == null)
			{
                this.childElements = new XAZ();
			}
			else
			{
				// cannot have child elements with no name
                if (XUG.DB(elementName) && childElements.c() > 0)
				{
                    throw new XeW("JsonElement Error", "You must specify an element name.");
				}
				this.childElements = childElements;
			}
		}

		/// <summary>
		/// Returns the element name of this json element.
		/// </summary>
		/// <returns> The element name of this json element. If null then
		/// an empty string will be returned. </returns>
        public string GetElementName()
		{
			return elementName;
		}

		/// <summary>
		/// Sets the element name of this json element.
		/// </summary>
        public void SetElementName(string name)
		{
            // Once constructed, childElements is never null, so any later call with a null or
            // empty name throws, even when there are no children.
            if (childElements != null && XUG.DB(name))
			{
                throw new XeW("JsonElement Error", "You must specify an element name.");
			}
            if (XUG.DB(name))
			{
				//according to Json specs can have an null element name
				elementName = "";
			}
			else
			{
				elementName = name;
			}
		}

		/// <summary>
		/// Returns the element content as it stands.
		/// </summary>
		/// <returns> The element content as it was passed initialized by the
		/// constructors or by calling SetElementContent. </returns>
        public string GetRawElementContent()
		{
			return elementContent;
		}

		/// <summary>
		/// Get the element content, this will correctly return the element
		/// content based on the element type. And will correctly enclose it
		/// in quotes if the type requires it.
		/// </summary>
		/// <returns> Get the correctly formatted element value. </returns>
        public string GetElementContent()
		{
            // A String element with content is quoted by XUG.WW; an empty String or Default
            // element becomes a pair of quotes, and everything else, including null, is returned
            // as is.
            if (elementType == StringType && !XUG.DB(elementContent))
			{
				return XUG.WW(elementContent);
			}
            else if ((elementType == StringType || elementType == DefaultType) && "".Equals(elementContent))
			{
				return "\"\"";
			}
			else
			{
				return elementContent;
			}
		}

		/// <summary>
		/// Sets the element content. Even if the element content is a number
		/// this should be a String representation of that number.
		/// </summary>
        public void SetElementContent(string content)
		{
			elementContent = content;
		}

		/// <summary>
		/// Returns the element type. The element type defines how this element is written
		/// to Json when the write method is called.
		/// </summary>
        public int GetElementType()
		{
			return elementType;
		}

		/// <summary>
		/// Sets the element type. The element type defines how this element is written
		/// to Json when the write method is called. It also defines what kind of Json
		/// element this type represents.
		/// </summary>
        public void SetElementType(int type)
		{
            // Valid types are the contiguous range 0 (StringType) to 5 (ArrayType); type checks
            // elsewhere rely on this order, e.g. "<= DefaultType" means a scalar type.
            if (type < StringType || type > ArrayType)
			{
                throw new XeW("JsonElement Error", "Invalid JsonElement type.");
			}
			elementType = type;
		}

        public XAZ GetChildElements()
		{
			return childElements;
		}

        public JsonElement GetChild(int index)
		{
            // No bounds check here; callers that read GetChild(0) first check that the child count
            // is above zero or that the element is known to have children.
            JsonElement child = (JsonElement)childElements.K(index);
			return child;
		}

        public void AddChild(JsonElement child)
		{
            // Child elements are only rendered under a named element, since an unnamed element is
            // written as a bare value in Write.
            if (XUG.DB(elementName))
			{
                throw new XeW("JsonElement Error", "You must specify an element name when adding children.");
			}
            GetChildElements().Add(child);
		}

		/// <summary>
		/// Removes all child elements from this JsonElement.
		/// </summary>
		public void ClearChildren()
		{
            GetChildElements().Clear();
		}

		/// <summary>
		/// Write the contents of this Json element and all its
		/// child elements to the specified writer. It is recommended
		/// that you use the ToString method of the JsonWriter to get the Json Text.
		/// </summary>
        public void Write(string indent, XOW writer, bool prettyPrint)
		{
			// Having children is what makes an element a container; its own content is then never
			// written.
			bool parentIsJsonObject = GetChildElements().c() > 0;
			string delim = prettyPrint ? "\r\n" : "";
			// A line break goes before every piece except the first one in the writer, so the
			// output never starts with a blank line.
			if (writer.j() > 0)
			{
				writer.CB(delim);
			}

			// A leaf with no name is an array item and is written as a bare value, quoted and
			// escaped only for StringType.
			if (!parentIsJsonObject && XUG.DB(GetElementName()))
			{
				writer.CB(indent);
				if (GetElementType() == StringType && !XUG.DB(elementContent))
				{
					writer.CB(GetElementContent());
				}
				else
				{
					if (GetElementType() == StringType)
					{
						writer.CB("\"");
					}
					writer.CB(GetRawElementContent());
					if (GetElementType() == StringType)
					{
						writer.CB("\"");
					}
				}

			}
			else
			{
				// "Row" is a synthetic wrapper: it never writes its own name, only the bracket for
				// its kind, so rows turn into anonymous array items or objects.
				if (GetElementName().Equals("Row"))
				{
					// this will supress the extra Row element in
					// a Row array [ "Row", {...}]
					// or in a Row object {"Row", {...}}

					if (parentIsJsonObject && GetChild(0).GetElementName().Equals("Row"))
					{
						// Children that are themselves Rows mean this Row holds nested repeated
						// rows, so it opens an array.
						writer.CB(indent).CB("[");
					}
					else if (GetElementType() == ObjectType)
					{
						writer.CB(indent).CB("{");
					}
					else if (prettyPrint)
					{
						// A Row that is neither array nor object just passes its children through,
						// so the line break already written is removed and the indent is shortened
						// by two to cancel the nesting.
						indent = XFY.A(indent, 2);
						writer.m(writer.j() - 2);
					}
				}
				else
				{
					// Only the very first piece in the writer is written without a key, so a root
					// element appears as the bare outer value.
					if (writer.j() > 0)
					{
						writer.CB(indent).CB("\"");
						// The "~empty~" name is written as an empty key ("").
						if (GetElementName().Equals("~empty~"))
						{
							// empties have no element name
						}
						else
						{
							writer.CB(GetElementName());
						}
						writer.CB("\":");
						if (prettyPrint)
						{
							writer.CB(" ");
						}

					}

					// we need to enclose our array in a json array or object
					// if there are multiple child nodes.
					if ((GetElementType() == ArrayType && XUG.DB(elementContent)) || (GetElementType() != ObjectType && parentIsJsonObject && GetChild(0).GetElementName().Equals("Row")))
					{
						writer.CB("[");
					}
					else if ((GetElementType() == ObjectType && (XUG.DB(GetRawElementContent()) || GetRawElementContent().IndexOf('{') != 0)) || parentIsJsonObject)
					{
						writer.CB("{");
					}
				}

				if (!parentIsJsonObject)
				{
					if (elementContent != null)
					{
						writer.CB(GetElementContent());
					}

					if (GetElementType() == ArrayType && XUG.DB(elementContent))
					{
						writer.CB("]");
					}

					else if (GetElementType() == ObjectType && (XUG.DB(GetRawElementContent()) || GetRawElementContent().LastIndexOf('}') != (GetRawElementContent().Length - 1)))
					{
						writer.CB("}");
					}
				}
				else
				{
					// Children are separated by commas; with pretty printing each nesting level
					// adds two spaces of indent.
					for (int i = 0; i < this.GetChildElements().c(); i++)
					{
						if (i > 0)
						{
							writer.CB(",");
						}
						if (!prettyPrint)
						{
							GetChild(i).Write("", writer, prettyPrint);
						}
						else
						{
							GetChild(i).Write(indent + "  ", writer, prettyPrint);
						}
					}

					// The closing brackets mirror the opening branches above exactly; changing one
					// side without the other gives unbalanced output.
					if (GetElementName().Equals("Row"))
					{
						if (parentIsJsonObject && GetChild(0).GetElementName().Equals("Row"))
						{
							writer.CB(delim).CB(indent).CB("]");
						}
						else if (GetElementType() == ObjectType)
						{
							writer.CB(delim).CB(indent).CB("}");
						}
					}
					else
					{
						if ((GetElementType() == ArrayType && XUG.DB(elementContent)) || (GetElementType() != ObjectType && parentIsJsonObject && GetChild(0).GetElementName().Equals("Row")))
						{
							writer.CB(delim).CB(indent).CB("]");
						}
						else if (GetElementType() == ObjectType || parentIsJsonObject)
						{
							writer.CB(delim).CB(indent).CB("}");
						}
					}
				}
			}
		}

	}

}
