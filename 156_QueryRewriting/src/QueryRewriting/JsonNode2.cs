using System;

namespace QueryRewriting
{
	// I describe a JavaScript Object Notation (JSON) element. I am either a
	// name/value pair or a structure (array or object) that contains a list
	// of child elements.
	//
	// I support a method to help write JSON data.
	internal class JsonNode2
	{
		// I am the name of the JSON element name/value pair.
		private string name;
		// I am the value of the JSON element.
		private string value;
		// I am the type my value represents.
		private int kind;
		// I am the list of child elements.
		private RowValues children;

		/**
		* Basic constructor.
		*/
		public JsonNode2() : this(null, null, KindBoolean, null)
		{
		}
		/**
		* Composition constructor.
		*/
		public JsonNode2(string name, string value, int kind, RowValues children)
		{
			// The name is set while children is still null, so SetName cannot reject an empty name
			// here; the constructor repeats that check against the supplied list instead.
			this.SetName(name);
			this.SetValue(value);
			this.SetKind(kind);
			bool h = children == null;
			if (h)
			{
				this.children = new RowValues();
			}
			else
			{
				// An element that brings child elements must be named; an unnamed element with an
				// empty or null list is allowed.
				h = StringUtil2.CZ(name) && children.p() > 0;
				if (h)
				{
					throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord((ErrorCode)9, 327685, "You must specify an element name."));
				}
				this.children = children;
			}
		}
		// Method to get the JSON element name.
		public string GetName()
		{
			string d = this.name;
			return d;
		}
		// Method to set the JSON element name.
		public void SetName(string name)
		{
			// Once constructed, children is never null, so after construction an empty name is
			// always rejected; during construction it is not.
			bool e = this.children != null && StringUtil2.CZ(name);
			if (e)
			{
				throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord((ErrorCode)9, 327685, "You must specify an element name."));
			}
			e = StringUtil2.CZ(name);
			if (e)
			{
				this.name = "";
			}
			else
			{
				this.name = name;
			}
		}
		// Method to get the JSON element value.
		public string GetValue()
		{
			string d = this.value;
			return d;
		}
		// Method to get the JSON element value (as it appears as a string).
		public string GetRawValue()
		{
			string d;
			// An untyped (KindNone) value that is not empty is returned quoted and escaped; every
			// other case falls through to the next test.
			bool e = this.kind != KindNone || StringUtil2.CZ(this.value);
			if (!e)
			{
				d = StringUtil2.vr(this.value);
			}
			else
			{
				// Only an empty-string value of KindNone or KindBoolean becomes a pair of quotes;
				// a null value or any other kind is returned as stored, for example an object text
				// "{}" stays "{}".
				e = this.kind != KindNone && this.kind != KindBoolean || !"".Equals(this.value);
				if (!e)
				{
					d = "\"\"";
				}
				else
				{
					d = this.value;
				}
			}
			return d;
		}
		// Method to set the JSON element value.
		public void SetValue(string value)
		{
			this.value = value;
		}
		// Method to get the JSON element type.
		public int GetKind()
		{
			int d = this.kind;
			return d;
		}
		// Method to set the JSON element type.
		public void SetKind(int kind)
		{
			// Only kinds 0 to 5 (KindNone to KindArray) are valid here; these differ from the
			// JsonKinds value range used by JsonNodeBase.
			bool e = kind >= 0 && kind <= 5;
			if (!e)
			{
				throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord((ErrorCode)9, 327685, "Invalid JsonElement type."));
			}
			this.kind = kind;
		}

		// Method to get the element list of the object.
		public RowValues GetChildren()
		{
			RowValues d = this.children;
			return d;
		}
		// Method to get the element in the list of the various object 
		// elements.
		public JsonNode2 GetChild(int index)
		{
			JsonNode2 e = (JsonNode2)this.children.U(index);
			return e;
		}

		// Method to write the element and its children.
		public void WriteTo(string indent, TextBuilder output, bool prettyPrint)
		{
			// Whether there are children decides between writing the stored value and recursing
			// into the child list.
			bool g = this.GetChildren().p() > 0;
			string h = prettyPrint ? "\r\n" : "";
			// A line break is written only before non-first output, so the text never starts with
			// an empty line.
			bool l = output.D() > 0;
			if (l)
			{
				output.Md(h);
			}
			// An unnamed leaf is written as a bare value; only KindNone is wrapped in quotes, and
			// without escaping.
			l = g || !StringUtil2.CZ(this.GetName());
			if (!l)
			{
				output.Md(indent);
				l = this.GetKind() == KindNone;
				if (l)
				{
					output.Md("\"");
				}
				output.Md(this.GetValue());
				l = this.GetKind() == KindNone;
				if (l)
				{
					output.Md("\"");
				}
			}
			else
			{
				// An element named "Row" acts as a container whose own name is never written.
				l = this.GetName().Equals("Row");
				if (l)
				{
					// A Row whose first child is also a Row is written as an array of rows.
					l = g && this.GetChild(0).GetName().Equals("Row");
					if (l)
					{
						output.Md(indent).Md("[");
					}
					else
					{
						l = this.GetKind() == KindObject;
						if (l)
						{
							output.Md(indent).Md("{");
						}
						else if (prettyPrint)
						{
							// A Row that is neither an array nor an object drops two characters of
							// indent and removes the last two characters already written, so its
							// children line up with the parent.
							indent = StringHelper.N(indent, 2);
							output.k(output.D() - 2);
						}
					}
				}
				else
				{
					// The name is written only when something precedes it, so the outermost
					// element has no "name": prefix.
					l = output.D() > 0;
					if (l)
					{
						output.Md(indent).Md("\"");
						// The EmptyMarker name is written as an empty key "".
						l = this.GetName().Equals(SortedJsonNode.EmptyMarker);
						if (!l)
						{
							output.Md(this.GetName());
						}
						output.Md("\":");
						if (prettyPrint)
						{
							output.Md(" ");
						}
					}
					// Arrays open a bracket when they carry no literal text, or when a non-object
					// element holds Row children.
					l = this.GetKind() == KindArray && StringUtil2.CZ(this.value) || this.GetKind() != KindObject && g && this.GetChild(0).GetName().Equals("Row");
					if (l)
					{
						output.Md("[");
					}
					else
					{
						// An object whose text already starts with '{' is written as is, without
						// an extra opening brace.
						l = this.GetKind() == KindObject && (StringUtil2.CZ(this.GetValue()) || this.GetValue().IndexOf('{') != 0) || g;
						if (l)
						{
							output.Md("{");
						}
					}
				}
				l = g;
				if (!l)
				{
					l = this.value != null;
					if (l)
					{
						output.Md(this.GetRawValue());
					}
					l = this.GetKind() == KindArray && StringUtil2.CZ(this.value);
					if (l)
					{
						output.Md("]");
					}
					else
					{
						// The closing brace is added only when the stored object text does not
						// already end with '}', matching the opening test.
						l = this.GetKind() == KindObject && (StringUtil2.CZ(this.GetValue()) || this.GetValue().LastIndexOf('}') != this.GetValue().Length - 1);
						if (l)
						{
							output.Md("}");
						}
					}
				}
				else
				{
					// Children are indented two spaces deeper when pretty printing; otherwise no
					// indent is passed down.
					for (int q = 0; q < this.GetChildren().p(); q++)
					{
						if (q > 0)
						{
							output.Md(",");
						}
						if (prettyPrint)
						{
							this.GetChild(q).WriteTo(indent + "  ", output, prettyPrint);
						}
						else
						{
							this.GetChild(q).WriteTo("", output, prettyPrint);
						}
					}
					// Closing tokens mirror the opening decisions above, so both blocks must be
					// changed together.
					l = this.GetName().Equals("Row");
					if (l)
					{
						l = g && this.GetChild(0).GetName().Equals("Row");
						if (l)
						{
							output.Md(h).Md(indent).Md("]");
						}
						else
						{
							l = this.GetKind() == KindObject;
							if (l)
							{
								output.Md(h).Md(indent).Md("}");
							}
						}
					}
					else
					{
						l = this.GetKind() == KindArray && StringUtil2.CZ(this.value) || this.GetKind() != KindObject && g && this.GetChild(0).GetName().Equals("Row");
						if (l)
						{
							output.Md(h).Md(indent).Md("]");
						}
						else
						{
							l = this.GetKind() == KindObject || g;
							if (l)
							{
								output.Md(h).Md(indent).Md("}");
							}
						}
					}
				}
			}
		}

		// The JSON element type constants.
		public static int KindNone = 0;
		public static int KindText = 1;
		public static int KindRaw = 2;
		public static int KindBoolean = 3;
		public static int KindObject = 4;
		public static int KindArray = 5;
	}
}
