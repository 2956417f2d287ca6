/*
 * Represents one JSON value as a tree of a name, a scalar value, child nodes and the source path.
 * Load builds the tree recursively from a JsonReader path, WriteTo writes it back as JSON text,
 * and Clone copies it deeply. kind and valueFormat record whether an empty node is a string, array
 * or object and whether a scalar is written quoted.
 */
using System;

namespace CalendarEvents
{
	internal sealed class JsonNode : ICloneable
	{

		/// <summary>
		/// 0 is scalar, 1 is an array with unnamed children, 2 is an object with named children;
		/// WriteTo uses it only for nodes with no value and no children.
		/// </summary>
		private int kind;

		/// <summary>
		/// 0 writes the value inside quotes and 1 writes it bare, as SetBool does for true and
		/// false.
		/// </summary>
		private int valueFormat;

		private TextBuffer name = new TextBuffer();

		private TextBuffer value = new TextBuffer();

		private ObjectList children = new ObjectList();

		private TextBuffer path = new TextBuffer();

		public JsonNode()
		{
			Initialize();
		}

		private void Initialize()
		{
			name.O();
			value.O();
			path.O();
			children.Clear();
			kind = 0;
			valueFormat = 0;
		}

		public string GetName()
		{
			string a = name.g();
			return a;
		}

		public int SetName(string a)
		{
			int c = name.F(a);
			return c;
		}

		public string GetValue()
		{
			string a = value.g();
			return a;
		}

		public bool IsTrue()
		{
			value.T();
			return value.u("true");
		}

		public void SetBool(bool a)
		{
			if (a)
			{
				SetValue("true");
			}
			else
			{
				SetValue("false");
			}
			valueFormat = 1;
		}

		/// <summary>
		/// Only a non-empty value resets kind to 0, so an empty value keeps an array or object
		/// kind.
		/// </summary>
		public void SetValue(string a)
		{
			value.F(a);
			if (SafeLength(a) > 0)
			{
				SetKind(0);
			}
		}

		public int GetKind()
		{
			int a = kind;
			return a;
		}

		public int SetKind(int a)
		{
			kind = a;
			int c = 0;
			return c;
		}

		/// <summary>
		/// With no children, the node takes a name and scalar text, and a leading-quote check sets
		/// valueFormat before unquoting. Otherwise each child is loaded from xpath/[1], xpath/[2]
		/// and so on. Kind is set once per child, so the last child's name decides between array
		/// and object.
		/// </summary>
		public void Load(JsonReader reader, string xpath)
		{
			ClearChildren();
			reader.Q(xpath);
			path.F(xpath);
			if (reader.mc() <= 0)
			{
				TextBuffer text = new TextBuffer();
				SetName(reader.H());
				text.F(reader.ms());
				valueFormat = text.jV("\"") ? 0 : 1;
				Unquote(text);
				SetValue(text.g());
				SetKind(0);
			}
			else
			{
				TextBuffer childPath = new TextBuffer();
				int count = reader.mc();
				SetName(reader.H());
				for (int i = 0; i < count; i++)
				{
					JsonNode child = new JsonNode();
					childPath.F(xpath);
					childPath.V("/[");
					childPath.B(i + 1);
					childPath.V("]");
					child.Load(reader, childPath.g());
					AddChildNode(child);
					if (SafeLength(child.GetName()) > 0)
					{
						SetKind(2);
					}
					else
					{
						SetKind(1);
					}
				}
			}
		}

		public void WriteTo(TextBuffer output)
		{
			if (name.n() > 0)
			{
				output.V("\"");
				output.V(GetName());
				output.V("\":");
			}
			if (GetChildCount() <= 0)
			{
				if (SafeLength(GetValue()) > 0)
				{
					if (valueFormat == 0)
					{
						output.V("\"");
						output.V(GetValue());
						output.V("\"");
					}
					else
					{
						output.V(GetValue());
					}
				}
				else if (GetKind() == 0)
				{
					output.V("\"\"");
				}
				else if (GetKind() == 1)
				{
					output.V("[]");
				}
				else
				{
					output.V("{}");
				}
			}
			else
			{
				int count = GetChildCount();
				// The first child's name alone decides braces or brackets for the whole container.
				bool isObject = SafeLength(GetChild(0).GetName()) > 0;
				if (isObject)
				{
					output.V("{\r\n");
				}
				else
				{
					output.V("[\r\n");
				}
				for (int i = 0; i < count; i++)
				{
					GetChild(i).WriteTo(output);
					// Nested containers already end with a line break, so a following comma starts
					// its own line; only whitespace is affected.
					if (i == count - 1)
					{
						output.V("\r\n");
					}
					else
					{
						output.V(",\r\n");
					}
				}
				if (isObject)
				{
					output.V("}\r\n");
				}
				else
				{
					output.V("]\r\n");
				}
			}
		}

		public void AddChild(string a, string c)
		{
			JsonNode d = new JsonNode();
			d.SetName(a);
			d.SetValue(c);
			AddChildNode(d);
		}

		public void AddBoolChild(string a, bool c)
		{
			JsonNode d = new JsonNode();
			d.SetName(a);
			d.SetBool(c);
			AddChildNode(d);
		}

		/// <summary>
		/// MemberwiseClone copies kind and valueFormat. The buffers and children are then replaced
		/// by new copies, so the clone does not share them with the original.
		/// </summary>
		public object Clone()
		{
			JsonNode a = (JsonNode)MemberwiseClone();
			a.name = new TextBuffer();
			a.name.F(name.g());
			a.value = new TextBuffer();
			a.value.F(value.g());
			a.path = new TextBuffer();
			a.path.F(path.g());
			a.children = new ObjectList();
			for (int i = 0; i < GetChildCount(); i++)
			{
				a.children.Add(GetChild(i).Clone());
			}
			return a;
		}

		public void AddChildNode(JsonNode a)
		{
			children.Add(a);
		}

		public int GetChildCount()
		{
			int a = children.A();
			return a;
		}

		public void ClearChildren()
		{
			children.Clear();
		}

		/// <summary>
		/// Out-of-range indexes return null instead of throwing.
		/// </summary>
		public JsonNode GetChild(int a)
		{
			if (a >= 0 && a < children.A())
			{
				return (JsonNode)children.y(a);
			}
			return null;
		}

		public static int SafeLength(string a)
		{
			if (a == null)
			{
				return 0;
			}
			return a.Length;
		}

		/// <summary>
		/// The trailing quote is handled only when a leading one was, and a one-character remainder
		/// is emptied rather than trimmed.
		/// </summary>
		public static void Unquote(TextBuffer a)
		{
			bool stripped = false;
			if (a.jV("\""))
			{
				a.H(1);
				stripped = true;
			}
			if (stripped && a.n("\""))
			{
				if (a.n() == 1)
				{
					a.O();
				}
				else
				{
					a.K(0, a.n() - 1);
				}
			}
		}

	}
}
