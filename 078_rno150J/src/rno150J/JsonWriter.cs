/*
 * Builds a JSON text from path-addressed values. Each AddElement call walks the parts of an
 * XPath-like path from rootElements down a tree of JsonElement nodes, using currentElement as a
 * cursor that is reset to null after every call. A predicate such as "b[1]" selects a repeated
 * occurrence. When an index goes one past the existing ones, the walk turns a node into an array:
 * either it moves the node's content into a nameless first item, or it groups repeated children
 * under "Row" elements, whose names JsonElement.Write leaves out. Passthrough mode takes a
 * separate branch with its own promotion rules. escapeText and passthrough are read while adding,
 * but prettyPrint is read only by ToString.
 */
using System;
using System.Collections;

namespace rno150J
{
	/// <summary>
	/// An extremely flexible class for creating Json for any data. Includes
	/// support for a passthough mode that lets you just plug in any additional
	/// element without worrying about its parents.
	/// </summary>
    internal class JsonWriter
	{
		/// <summary>
		/// Top-level elements in insertion order; the first path part of every call is matched by
		/// name against these, and ToString writes them in this order.
		/// </summary>
		private XAZ rootElements;

		/// <summary>
		/// Cursor for a single AddElement walk; null means the current part is the first one and
		/// must be looked up among the roots.
		/// </summary>
		private JsonElement currentElement;

		/// <summary>
		/// Consulted only for DefaultType content at add time, so changing it later leaves values
		/// already added as they were.
		/// </summary>
		protected internal bool escapeText = false;
		/// <summary>
		/// Selects the passthrough branch for non-root parts and lets an intermediate root become
		/// ObjectType or ArrayType.
		/// </summary>
		protected internal bool passthrough = false;
		/// <summary>
		/// Passed to JsonElement.Write, which then puts "\r\n" between elements and indents each
		/// child level by two more spaces.
		/// </summary>
		protected internal bool prettyPrint = true;

		/// <summary>
		/// Create a JsonWriter with a new empty tree.
		/// </summary>
        public JsonWriter()
		{
            rootElements = new XAZ();
		}

        public void SetEscapeText(bool value)
		{
			escapeText = value;
		}

        public void SetPassthrough(bool value)
		{
			passthrough = value;
		}

        public void SetPrettyPrint(bool value)
		{
			this.prettyPrint = value;
		}

        public void AddElement(string xpath, string content)
		{
            AddElement(xpath, content, JsonElement.DefaultType);
		}

        public void AddElement(string xpath, string content, int elementType)
		{
            // wrapArrayValue defaults to true, so in non-passthrough mode a new ArrayType leaf
            // keeps its value in a nameless child instead of as its own content.
            AddElement(xpath, content, elementType, true);
		}

        /// <summary>
        /// Every XeW raised during the walk leaves as an XUW, and the cursor is cleared either way.
        /// For example, adding path a/b with "x", then a/b[1] with "y" (index 1), first creates
        /// root a holding b = "x". The second call reaches b with foundIndex 0 and promotes b to an
        /// array whose items are "x" and "y".
        /// </summary>
        public void AddElement(string xpath, string content, int elementType, bool wrapArrayValue)
		{
			try
			{
                string[] pathParts = XUG.T(xpath, false, '/');
				string value = content;
                // DefaultType content goes through MakeJsonSafe. Other types keep the content as
                // given, except for the trim below.
                if (XUG.DB(value) == false)
				{
                    if (elementType == JsonElement.DefaultType)
					{
                        value = MakeJsonSafe(content);
					}
                    else if (elementType == JsonElement.ObjectType)
					{
						// Trimming lets Write's checks for a leading '{' and a trailing '}'
						// recognise object text that arrived with surrounding whitespace, so no
						// second pair of braces is written.
						value = value.Trim();
					}
				}

                for (int i = 0; i < pathParts.Length; i++)
				{
					string elementName = pathParts[i];
                    // Empty parts neither match nor create elements.
                    if (elementName.Equals(""))
					{
						continue;
					}

					// Only the last part receives the content and elementType; intermediate parts
					// are created with "" content.
					bool lastEntry = (i == pathParts.Length - 1);
					string baseName = RemovePredicate(elementName);
					int repeatedIndex = 0;
					// repeatedIndex stays 0 unless a '[' appears after the first character, so "b"
					// and "b[0]" address the same occurrence.
					if (elementName.IndexOf('[') > 0)
					{
						repeatedIndex = GetRepeatedIndex(elementName);
					}

					// this is the first time this method has been called
                    if (this.currentElement == null)
					{
						// At root level the lookup uses only the base name; the index matters just
						// for the ArrayType append below.
						IEnumerator it = rootElements.GetEnumerator();
						while (it.MoveNext())
						{
							Object o = (Object) it.Current;
                            if (((JsonElement) o).GetElementName().Equals(baseName))
							{
								this.currentElement = (JsonElement) o;
								break;
							}
						}

                        if (this.currentElement == null)
						{
                            // A new root. As a leaf, an ArrayType value goes into a nameless child
                            // rather than the root's content.
                            this.currentElement = new JsonElement(baseName, "");
							if (lastEntry)
							{
                                if (elementType == JsonElement.ArrayType && value != null)
								{
                                    JsonElement iE = new JsonElement("", value);
                                    this.currentElement.AddChild(iE);
								}
								else
								{
                                    this.currentElement.SetElementContent(value);
								}

                                this.currentElement.SetElementType(elementType);
							}
							else
							{
                                // pathParts[i + 1] exists because this part is not the last. The
                                // next part being "Row" makes the root an array of groups;
                                // otherwise it becomes an object.
                                if (passthrough && elementType <= JsonElement.DefaultType)
								{
                                    if (RemovePredicate(pathParts[i + 1]).Equals("Row"))
									{
                                        this.currentElement.SetElementType(JsonElement.ArrayType);
									}
									else
									{
                                        this.currentElement.SetElementType(JsonElement.ObjectType);
									}
								}
							}
                            rootElements.Add(this.currentElement);
						}
						else
						{
                            // An existing array root with an index above 0 gets the value
                            // appended. If the root already holds Row groups, the item is wrapped
                            // in its own Row array to keep that layout.
                            if (elementType == JsonElement.ArrayType && repeatedIndex > 0)
							{
                                JsonElement iE = new JsonElement("", value);
                                if (this.currentElement.GetChildElements().c() > 0 && this.currentElement.GetChild(0).GetElementName().Equals("Row"))
								{
                                    JsonElement fRow = new JsonElement("Row", "", JsonElement.ArrayType);
									fRow.AddChild(iE);
                                    this.currentElement.AddChild(fRow);
								}
								else
								{
                                    this.currentElement.AddChild(iE);
								}
							}
							else
							{
								// must of called this method twice with the exact same entry
                                if (lastEntry && elementType > JsonElement.DefaultType)
								{
                                    // The same leaf path added again with a type beyond
                                    // DefaultType only changes the type; the existing content
                                    // stays.
                                    this.currentElement.SetElementType(elementType);
								}
							}
						}
					}
					else
					{
						bool matched = false;
						int foundIndex = -1;
						int childIndex = -1;

						// foundIndex counts same-named children until it reaches repeatedIndex,
						// and childIndex ends at the last match seen. For an ArrayType leaf (or a
						// passthrough array child), foundIndex jumps to that child's item count
						// minus one, so the index addresses items inside the array. With 2 items
						// and index 2, foundIndex becomes 1 and the append path runs.
						for (int j = 0; foundIndex < repeatedIndex && j < this.currentElement.GetChildElements().c(); j++)
						{
							//is this the element we are currently working on
                            if (this.currentElement.GetChild(j).GetElementName().Equals(baseName))
							{
								matched = true;
								childIndex = j;
								if (lastEntry && (elementType == JsonElement.ArrayType && !baseName.Equals("Row") || passthrough && this.currentElement.GetChild(j).GetElementType() == JsonElement.ArrayType))
								{
									// last 's' element or a repeated array in passthrough mode
									foundIndex = this.currentElement.GetChild(j).GetChildElements().c() - 1;
								}
								else
								{
									foundIndex++;
								}
							}
						}

                        if (passthrough)
						{
							//passthough mode
							if (!matched)
							{
                                // An unmatched passthrough part adds a child carrying the value
                                // only if it is the last part. A Row parent becomes ObjectType
                                // because it now holds named members.
                                JsonElement tmpNode = new JsonElement(baseName, !lastEntry ? "" : value, elementType);
                                if (this.currentElement.GetElementName().Equals("Row"))
								{
                                    this.currentElement.SetElementType(JsonElement.ObjectType);
								}
                                this.currentElement.AddChild(tmpNode);
                                this.currentElement = tmpNode;
							}
							else
							{
								// The exact occurrence exists, so the walk descends into it and,
								// on the last part, overwrites its content.
								if (foundIndex == repeatedIndex)
								{
									if (lastEntry)
									{
                                        this.currentElement = this.currentElement.GetChild(childIndex);
										this.currentElement.SetElementContent(value);
									}
									else
									{
                                        this.currentElement = this.currentElement.GetChild(childIndex);
									}
								}
								else
								{
                                    if (childIndex >= 0 && childIndex < this.currentElement.GetChildElements().c())
									{
                                        JsonElement tmpNode = this.currentElement.GetChild(childIndex);
										if (lastEntry)
										{
											//we're either at an array ["a", "b"]
                                            if (tmpNode.GetChildElements().c() == 0 && tmpNode.GetElementType() != JsonElement.ArrayType)
											{
                                                JsonElement arrayNode = new JsonElement("", tmpNode.GetRawElementContent(), tmpNode.GetElementType());
												tmpNode.SetElementContent("");
                                                tmpNode.SetElementType(JsonElement.ArrayType);
												tmpNode.AddChild(arrayNode);
											}

                                            if (tmpNode.GetChildElements().c() == 0 || !tmpNode.GetChild(0).GetElementName().Equals("Row"))
											{
                                                JsonElement iE = new JsonElement("", value, elementType);
                                                tmpNode.AddChild(iE);
											}
										}
                                        else if (baseName.Equals("Row"))
										{
                                            // A repeated Row adds a new group under the cursor,
                                            // typed at least ObjectType, and descends into it.
                                            JsonElement fRow = new JsonElement("Row", "", elementType < JsonElement.ObjectType ? JsonElement.ObjectType : elementType);
											if (lastEntry)
											{
												fRow.AddChild(new JsonElement("", value, elementType));
											}
                                            this.currentElement.AddChild(fRow);
                                            this.currentElement = fRow;
										}
                                        else if (!tmpNode.GetChild(0).GetElementName().Equals("Row"))
										{

                                            // With a first child not named Row, b's existing
                                            // children go into a first Row object, b turns into an
                                            // array, and a fresh empty Row object becomes the
                                            // cursor. So a/b/c followed by a/b[1]/c yields two
                                            // groups under b.
                                            JsonElement fRow = new JsonElement("Row", JsonElement.ObjectType, new XAZ(tmpNode.GetChildElements()));
                                            tmpNode.ClearChildren();
                                            tmpNode.SetElementType(JsonElement.ArrayType);
                                            tmpNode.AddChild(fRow);

                                            fRow = new JsonElement("Row", "", JsonElement.ObjectType);
                                            tmpNode.AddChild(fRow);
                                            this.currentElement = fRow;
										}
                                        else if (repeatedIndex == tmpNode.GetChildElements().c())
										{
											// we are at the end adding a new child node
                                            JsonElement fRow = new JsonElement("Row", "", JsonElement.ArrayType);
                                            tmpNode.AddChild(fRow);
                                            this.currentElement = fRow;
										}
										else
										{
											//we are at the end adding a new child node
                                            this.currentElement = tmpNode.GetChild(tmpNode.GetChildElements().c() - 1);
										}
									}
									else
									{
										// you skipped a repeatable
										throw new XeW("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
									}
								}
							}
						}
						else
						{
							//non passtrough mode
                            if (!matched)
							{
                                JsonElement iE;
                                // An unmatched ArrayType leaf with a value makes the parent an
                                // object. wrapArrayValue, or XUG.DB holding for the value, chooses
                                // the nameless-child form.
                                if (lastEntry && elementType == JsonElement.ArrayType && value != null)
								{
                                    this.currentElement.SetElementType(JsonElement.ObjectType);
									// Special condition for backwards compatibility
                                    if (wrapArrayValue || XUG.DB(value))
									{
                                        iE = new JsonElement(baseName, "", elementType);
                                        JsonElement sElement = new JsonElement("", value);
										iE.AddChild(sElement);
									}
									else
									{
                                        iE = new JsonElement(baseName, value, elementType);
									}
								}
								else
								{
                                    if (baseName.Equals("Row"))
									{
										// Before a Row is added, every non-Row sibling is renamed
										// Row, typed ArrayType and given a new child carrying its
										// former name, content and type, so all of the parent's
										// children become groups.
										for (int i2 = 0; i2 < this.currentElement.GetChildElements().c(); i2++)
										{
                                            if (!this.currentElement.GetChild(i2).GetElementName().Equals("Row"))
											{
                                                JsonElement origChild = this.currentElement.GetChild(i2);
                                                JsonElement newRowElement = new JsonElement(origChild.GetElementName(), origChild.GetRawElementContent(), origChild.GetElementType());

                                                origChild.SetElementName("Row");
                                                origChild.SetElementContent("");
                                                origChild.SetElementType(JsonElement.ArrayType);
                                                origChild.AddChild(newRowElement);
											}
										}

                                        if (this.currentElement.GetElementType() == JsonElement.ObjectType)
										{
                                            this.currentElement.SetElementType(JsonElement.ArrayType);
										}

                                        // The Row itself is at least ObjectType so that it can
                                        // hold named members.
                                        iE = new JsonElement(baseName, !lastEntry ? "" : value, elementType < JsonElement.ObjectType ? JsonElement.ObjectType : elementType);
									}
                                    else if (!lastEntry)
									{
										//we're at an object {"a":"b","c":"d"}
                                        if (this.currentElement.GetElementName().Equals("Row"))
										{
                                            this.currentElement.SetElementType(JsonElement.ObjectType);
										}
                                        // An intermediate part is always created as an object, and
                                        // a Row parent is typed as an object so that it can hold
                                        // it.
                                        iE = new JsonElement(baseName, "", JsonElement.ObjectType);
									}
                                    else if (elementType == JsonElement.ArrayType)
									{
										// we're at an array ["a","b"]
                                        this.currentElement.SetElementType(JsonElement.ObjectType);
                                        // This branch sees only a null value, because non-null
                                        // array values were handled above; the parent still
                                        // becomes an object.
                                        iE = new JsonElement(baseName, value, elementType);
									}
									else
									{
                                        iE = new JsonElement(baseName, value, elementType);
									}
								}
                                // Attach and descend, so the next part is looked up under the new
                                // node.
                                this.currentElement.AddChild(iE);
                                this.currentElement = iE;
							}
							else
							{
								if (foundIndex == repeatedIndex)
								{
									if (lastEntry)
									{
                                        this.currentElement = this.currentElement.GetChild(childIndex);
										this.currentElement.SetElementContent(value);
									}
									else
									{
                                        this.currentElement = this.currentElement.GetChild(childIndex);
									}
								}
								else
								{
                                    // The index is one past the last occurrence found, so the tree
                                    // is extended rather than rejected.
                                    if (foundIndex == repeatedIndex - 1)
									{
                                        JsonElement tmpNode = this.currentElement.GetChild(childIndex);
                                        if (baseName.Equals("Row"))
										{
                                            // A new Row group sits beside the earlier ones under
                                            // the same parent; on the last part, the value goes
                                            // into a nameless child.
                                            JsonElement iE = new JsonElement("Row", "", elementType < JsonElement.ObjectType ? JsonElement.ObjectType : elementType);
											if (lastEntry)
											{
												iE.AddChild(new JsonElement("", value, elementType));
											}
                                            this.currentElement.AddChild(iE);
                                            this.currentElement = iE;
										}
										else if (lastEntry && elementType == JsonElement.ArrayType)
										{
                                            // Appends an item to the existing array, wrapped in a
                                            // Row array when the array already holds Row groups.
                                            JsonElement iE = this.currentElement.GetChild(childIndex);
                                            if (iE.GetChildElements().c() > 0 && iE.GetChild(0).GetElementName().Equals("Row"))
											{
                                                iE = new JsonElement("Row", "", JsonElement.ArrayType);
												iE.AddChild(new JsonElement("", value));
											}
											else
											{
                                                iE = new JsonElement("", value);
											}
                                            this.currentElement.GetChild(childIndex).AddChild(iE);
										}
                                        else if (lastEntry && tmpNode.GetChildElements().c() == 0 && tmpNode.GetElementType() != JsonElement.ArrayType)
										{
											//1ststage - intial array/object of none type
                                            JsonElement arrayNode = new JsonElement("", tmpNode.GetRawElementContent(), tmpNode.GetElementType());
                                            // First promotion of a plain leaf: its old content
                                            // becomes the nameless item 0 and the new value
                                            // becomes item 1.
                                            tmpNode.SetElementContent("");
                                            tmpNode.SetElementType(JsonElement.ArrayType);
                                            tmpNode.AddChild(arrayNode);

                                            JsonElement iE = new JsonElement("", value, elementType);
                                            tmpNode.AddChild(iE);
										}
										else
										{
                                            // Otherwise a second element with the same name is
                                            // added beside the first and becomes the cursor.
                                            JsonElement iE = new JsonElement(baseName, value, elementType);
                                            this.currentElement.AddChild(iE);
                                            this.currentElement = iE;
										}
									}
									else
									{
										// you skipped a repeatable
                                        if (lastEntry)
										{
											//must of repeated Json (otherwise would of been matched == true)
                                            this.currentElement = this.currentElement.GetChild(childIndex);
                                            // A skipped index on the last part only retypes the
                                            // last match; its content is left unchanged.
                                            this.currentElement.SetElementType(elementType);
										}
										else
										{
											// Skipping an occurrence in the middle of a path is
											// rejected, which the catch below reports as XUW.
											throw new XeW("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
										}
									}
								}
							}
						}
					}
				} // end outter for loop
                this.currentElement = null;
			}
			catch (XeW je)
			{
                // Exception types other than XeW pass through unchanged.
                throw new XUW("Error adding XPath: " + je.f());
			}
			finally
			{
                // The finally block also clears the cursor when the walk stops partway, so the
                // next call starts again from the roots.
                this.currentElement = null;
			}
		}

		private int GetRepeatedIndex(string elementName)
		{
			// Uses the text between the first '[' and the first ']'. When either bracket is
			// missing the text is "0", and any exception from XUG.DM becomes an XeW that names the
			// part.
			int startIndex = elementName.IndexOf('[');
			int endIndex = elementName.IndexOf(']');

			string numericIndex = "0";
			if (startIndex >= 0 && endIndex >= 0)
			{
                numericIndex = XFY.E(elementName, startIndex + 1, endIndex);
			}

			int repeatedIndex;
			try
			{
                repeatedIndex = XUG.DM(numericIndex);
			}
			catch (Exception)
			{
				throw new XeW("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + elementName);
			}
			return repeatedIndex;
		}

		// make sure the JsonText string is Json safe
        private string MakeJsonSafe(string text)
		{
            // null passes through. Escaping uses XUG.WW, the same call
            // JsonElement.GetElementContent applies to StringType content.
            if (text == null)
			{
				return text;
			}
            else if (escapeText)
			{
                return XUG.WW(text);
			}

			return text;
		}

		// returns a elementName without a predicate []
        private string RemovePredicate(string elementName)
		{
			// Keeps the text before the first '[', so "b[2]" gives "b"; a part without '[' is
			// returned unchanged.
			int startIndex = elementName.IndexOf('[');
			if (startIndex >= 0)
			{
                return XFY.E(elementName, 0, startIndex);
			}
			return elementName;

		}

		/// <summary>
		/// Returns the completed tree as a string. This doesn't give any access to the underlying tree.
		/// </summary>
		/// <returns> A Json formatted string of this writers tree. If the tree is empty
		/// then an empty string is returned. </returns>
		public override string ToString()
		{
            // All roots are written into one XOW in order, so several roots appear one after
            // another in the same text.
            XOW aw = new XOW();
			for (int i = 0; i < rootElements.c(); i++)
			{
				((JsonElement) rootElements.K(i)).Write("", aw, this.prettyPrint);
			}

            // A result that is exactly an empty array or an empty object is also reported as "".
            if (aw.ToString().Equals("[]") || aw.ToString().Equals("{}"))
			{
				return "";
			}
			else
			{
                return aw.ToString();
			}
		}
	}

}
