/*
 * Base for requests that write JSON through writer and walk JSON through reader, both JsonReader
 * objects. EP loads content into reader and sets the path to /json; callers then move the path
 * with SetPathValue or the Append helpers and read the current element with GetText, ParseInt,
 * IsTrue and similar. ResolveSetting serves the X-prefixed settings from reader and hands any
 * other name to the base class. Initialize, run on construction and by ResetAll, resets both
 * objects and the number buffer.
 */
namespace ConnectionProperties
{
	internal abstract class JsonPathNode : ParameterizedRequest
	{
		public JsonPathNode(object owner, object context) : base(owner, context)
		{
			writer = new JsonReader(owner, context);
			reader = new JsonReader(owner, context);
			Initialize();
		}

		private void Initialize()
		{
			ResetWriter();
			ResetReader();
			numberBuffer.a();
		}

		public NodeList GetChildren()
		{
			return reader.e();
		}

		public int GetChildCount()
		{
			return reader.H();
		}

		public string GetElementName()
		{
			return reader.D();
		}

		public string GetParentName()
		{
			return reader.C();
		}

		public string GetPathValue()
		{
			return reader.t();
		}

		public void SetPathValue(string path)
		{
			reader.C(path);
		}

		public string GetSubTree()
		{
			return reader.V();
		}

		public string GetText()
		{
			return reader.y();
		}

		public override void ResetAll()
		{
			base.ResetAll();
			Initialize();
		}

		protected internal override string ResolveSetting(ChannelRequest request)
		{
			// Each name is tested in turn; a branch returns a value only when l() is true, and a
			// matched name that returns nothing falls through to the empty string at the end.
			if (request.u("XChildCount"))
			{
				if (request.l())
				{
					return GetChildCount().ToString();
				}
			}
			else if (request.u("XChildName"))
			{
				if (request.l())
				{
					int index = request.H();
					// The index must lie in 0 to count-1; with 3 children, index 3 or -1 gives the
					// empty string.
					if (index >= 0 && index < GetChildCount())
					{
						return ((JsonNode)GetChildren()[index]).S();
					}
				}
			}
			else if (request.u("XChildXText"))
			{
				if (request.l())
				{
					int index = request.H();
					if (index >= 0 && index < GetChildCount())
					{
						return ((JsonNode)GetChildren()[index]).F();
					}
				}
			}
			else if (request.u("XElement"))
			{
				if (request.l())
				{
					return GetElementName();
				}
			}
			else if (request.u("XParent"))
			{
				if (request.l())
				{
					return GetParentName();
				}
			}
			else if (request.u("XPath"))
			{
				if (request.l())
				{
					return GetPathValue();
				}
				// XPath is the only setting that acts when l() is false: it moves reader to the
				// path from i().
				SetPathValue(request.i());
			}
			else if (request.u("XSubTree"))
			{
				if (request.l())
				{
					return GetSubTree();
				}
			}
			else if (request.u("XText"))
			{
				if (request.l())
				{
					return GetText();
				}
			}
			else
			{
				return base.ResolveSetting(request);
			}
			return "";
		}

		protected internal override void EP(TextBuilder content)
		{
			ResetReader();
			if (content.H() == 0)
			{
				return;
			}
			reader.m(content.w());
			reader.rr();
			reader.C("/json");
		}

		internal void ResetWriter()
		{
			writer.ra();
			writer.w(true);
			writer.j(3);
		}

		internal void WriteArray(string name, StringList values, int kind)
		{
			// The name is written only when it is non-null and V(name) is positive; re() and rH()
			// wrap the items either way.
			if (name != null && V(name) > 0)
			{
				writer.Tw(name);
			}
			writer.re();
			for (int index = 0; index < values.w(); index++)
			{
				writer.r(values.X(index), kind);
			}
			writer.rH();
		}

		internal void WriteOptional(string name, StringList values, int kind)
		{
			// Unlike WriteArray, a missing name or a null or empty list writes nothing at all.
			if (name == null || V(name) <= 0 || values == null || values.w() == 0)
			{
				return;
			}
			WriteArray(name, values, kind);
		}

		internal void WriteNamedString(string name, string value)
		{
			writer.S(name, value, 2);
		}

		internal void WriteConditionalString(string name, string value, int kind)
		{
			if (name != null && V(name) > 0)
			{
				if (value != null && V(value) > 0)
				{
					writer.S(name, value, kind);
				}
			}
		}

		internal void WriteBool(string name, bool value)
		{
			// Bools go out as the literals true or false with kind 4; WriteInt and WriteLong use
			// kind 3 and WriteNamedString kind 2.
			writer.S(name, value ? "true" : "false", 4);
		}

		internal void WriteInt(string name, int value)
		{
			writer.S(name, value.ToString(), 3);
		}

		internal void WriteLong(string name, long value)
		{
			writer.S(name, value.ToString(), 3);
		}

		internal void ResetReader()
		{
			reader.ra();
			reader.w(true);
			reader.j(3);
		}

		internal void WriteChildValues(StringList values)
		{
			values.m();
			// The value from reader.S() is handed back to reader.z in finally, so it is restored
			// even if reading a child throws.
			bool state = reader.S();
			try
			{
				NodeList children = GetChildren();
				int count = GetChildCount();
				for (int index = 0; index < count; index++)
				{
					values.a(((JsonNode)children[index]).F());
				}
			}
			finally
			{
				reader.z(state);
			}
		}

		internal bool IsTrue()
		{
			// True only when e returns 0 for the literal and the current element's text; IsNull
			// does the same with null.
			return e("true", GetText()) == 0;
		}

		internal int ParseInt()
		{
			// ParseInt and ParseLong share numberBuffer, each overwriting it with the current
			// text.
			numberBuffer.B(GetText());
			return numberBuffer.V();
		}

		internal long ParseLong()
		{
			numberBuffer.B(GetText());
			return numberBuffer.e();
		}

		internal bool IsNull()
		{
			return e("null", GetText()) == 0;
		}

		internal void AppendPath(string path, string suffix)
		{
			SetPathValue(path + suffix);
		}

		internal void AppendIndex(string path, int index)
		{
			AppendIndexed(path, index, "");
		}

		internal void AppendIndexed(string path, int index, string suffix)
		{
			// For path /json/items, index 2 and suffix /name the path becomes
			// /json/items/[2]/name; AppendIndex gives /json/items/[2].
			SetPathValue(path + "/[" + index + "]" + suffix);
		}

		internal bool TestPath(string path)
		{
			return reader.Ta(path);
		}

		internal bool TryReadInto(string path, TextBuilder target)
		{
			return TryReadValue(path, false, target);
		}

		internal bool TryReadValue(string path, bool skipNull, TextBuilder target)
		{
			// After a match the reader goes back to the saved path, so lookups do not move the
			// caller's position; when the path does not match it is not restored.
			string savedPath = reader.t();
			if (HasName(path))
			{
				// With skipNull set, a null value leaves target untouched and returns false,
				// though the path is still restored.
				if (skipNull && IsNull())
				{
					reader.C(savedPath);
					return false;
				}
				target.B(reader.y());
				reader.C(savedPath);
				return true;
			}
			return false;
		}

		internal bool HasName(string path)
		{
			return reader.TH(path);
		}

		internal bool HasJoinedName(string path, string suffix)
		{
			return HasName(path + suffix);
		}

		protected internal JsonReader writer;

		protected internal JsonReader reader;

		private TextBuilder numberBuffer = new TextBuilder();
	}
}
