/*
 * Abstract base over TransferBase that drives two JsonWriter instances. ElementWriter receives
 * outgoing content through the Write* helpers. ContentWriter holds the received response:
 * RaiseResponseReceived reinitialises it, loads the response text and moves it to "/json". From
 * there the getters, ProcessOption, WriteValues and TryReadValue read from its current path.
 * Restart first resets the base, then both writers and the scratch buffer.
 */
namespace DataProvider
{
	internal abstract class JsonElementWriter : TransferBase
	{
		// Fields
		protected internal JsonWriter ElementWriter;

		protected internal JsonWriter ContentWriter;

		/// <summary>
		/// Scratch buffer used by ReadInt and ReadLong. Each call overwrites its content with the
		/// current text.
		/// </summary>
		private TextBuffer valueBuffer;

		// Constructors / destructors
		public JsonElementWriter(object owner, object context)
			: base(owner, context)
		{
			ElementWriter = new JsonWriter(owner, context);
			ContentWriter = new JsonWriter(owner, context);
			valueBuffer = new TextBuffer();
			// ResetWriters touches both writers and the buffer, so it must come after all three
			// are created.
			ResetWriters();
		}

		// Methods
		private void ResetWriters()
		{
			InitElementWriter();
			InitContentWriter();
			valueBuffer.s();
		}

		public ItemList GetNodes()
		{
			ItemList nodes = ContentWriter.x();
			return nodes;
		}

		public int GetCount()
		{
			int count = ContentWriter.p();
			return count;
		}

		public string GetLocalName()
		{
			string result = ContentWriter.l();
			return result;
		}

		public string GetParentName()
		{
			string result = ContentWriter.H();
			return result;
		}

		public string GetEncryptionKey()
		{
			string result = ContentWriter.o();
			return result;
		}

		/// <summary>
		/// Passes the string to ContentWriter.H, the same call that RaiseResponseReceived uses with
		/// "/json" and TryReadValue uses to restore a saved path. AppendPath and AppendIndexed
		/// build their paths and route them through here.
		/// </summary>
		public void SetPassword(string path)
		{
			ContentWriter.H(path);
		}

		public string GetSubTree()
		{
			string result = ContentWriter.j();
			return result;
		}

		public string GetText()
		{
			string result = ContentWriter.E();
			return result;
		}

		public override void Restart()
		{
			base.Restart();
			ResetWriters();
		}

		/// <summary>
		/// Matches the entry key against the X* names. A bare key returns the current value as
		/// text. A keyed XPath entry moves ContentWriter to the given value. Any other case for a
		/// recognised name falls through to the empty string, and unrecognised names go to the base
		/// class.
		/// </summary>
		protected internal override string ProcessOption(ConfigEntry entry)
		{
			int index;
			if (entry.KeyIs("XChildCount"))
			{
				if (entry.IsBareKey())
				{
					// string.Concat of an int yields its decimal text; for example, 3 children
					// gives "3".
					return string.Concat(GetCount());
				}
			}
			else if (entry.KeyIs("XChildName"))
			{
				if (entry.IsBareKey())
				{
					index = entry.ParseIndex();
					// An index outside 0 to count-1 never reaches the list and returns "". For
					// example, index 3 with 3 children gives "".
					if (index >= 0 && index < GetCount())
					{
						return ((JsonNode)GetNodes()[index]).T();
					}
				}
			}
			else if (entry.KeyIs("XChildXText"))
			{
				if (entry.IsBareKey())
				{
					index = entry.ParseIndex();
					if (index >= 0 && index < GetCount())
					{
						return ((JsonNode)GetNodes()[index]).le();
					}
				}
			}
			else if (entry.KeyIs("XElement"))
			{
				if (entry.IsBareKey())
				{
					return GetLocalName();
				}
			}
			else if (entry.KeyIs("XParent"))
			{
				if (entry.IsBareKey())
				{
					return GetParentName();
				}
			}
			else if (entry.KeyIs("XPath"))
			{
				if (entry.IsBareKey())
				{
					return GetEncryptionKey();
				}
				// An XPath entry that carries a value moves ContentWriter to that value instead of
				// reading, and the method then returns "".
				SetPassword(entry.GetValue());
			}
			else if (entry.KeyIs("XSubTree"))
			{
				if (entry.IsBareKey())
				{
					return GetSubTree();
				}
			}
			else if (entry.KeyIs("XText"))
			{
				if (entry.IsBareKey())
				{
					return GetText();
				}
			}
			else
			{
				return base.ProcessOption(entry);
			}
			return "";
		}

		protected internal override void RaiseResponseReceived(TextBuffer response)
		{
			// ContentWriter is reinitialised before every response. A response whose x() is 0
			// therefore leaves it in the initial state, not holding the previous response.
			InitContentWriter();
			bool hasData = !(response.x() == 0);
			if (hasData)
			{
				ContentWriter.A(response.E());
				ContentWriter.WM();
				// After loading, the path is set to "/json". The getters read from there until a
				// caller moves it.
				ContentWriter.H("/json");
			}
		}

		internal void InitElementWriter()
		{
			ElementWriter.WW();
			ElementWriter.U(true);
			ElementWriter.p(3);
		}

		internal void WriteArray(string name, StringList values, int valueType)
		{
			int i;
			// If name is null or m(name) is 0 or less, no key is written, so the array goes out
			// unnamed.
			bool noName = name == null || (m(name) <= 0);
			if (!noName)
			{
				ElementWriter.z(name);
			}
			ElementWriter.Wq();
			for (i = 0; i < values.Count(); i++)
			{
				// Every element is written with the same valueType code.
				ElementWriter.q(values.GetItem(i), valueType);
			}
			ElementWriter.Wf();
		}

		internal void WriteArrayIfAny(string name, StringList values, int valueType)
		{
			// Skips a missing name and a null or empty list. So unlike WriteArray, this method
			// never writes an unnamed or empty array.
			bool skip = (name == null || (m(name) <= 0)) || (values == null || values.Count() == 0);
			if (!skip)
			{
				WriteArray(name, values, valueType);
			}
		}

		internal void WriteAttribute(string name, string value)
		{
			// WriteAttribute always uses type code 2, WriteBool uses 4, and WriteInt and WriteLong
			// use 3.
			ElementWriter.T(name, value, 2);
		}

		internal void WriteAttributeIfAny(string name, string value, int valueType)
		{
			// Both name and value must be non-null with m greater than 0, otherwise nothing is
			// written.
			bool skip = (name == null || (m(name) <= 0)) || (value == null || (m(value) <= 0));
			if (!skip)
			{
				ElementWriter.T(name, value, valueType);
			}
		}

		internal void WriteBool(string name, bool value)
		{
			ElementWriter.T(name, (value ? "true" : "false"), 4);
		}

		internal void WriteInt(string name, int value)
		{
			ElementWriter.T(name, string.Concat(value), 3);
		}

		internal void WriteLong(string name, long value)
		{
			ElementWriter.T(name, string.Concat(value), 3);
		}

		internal void InitContentWriter()
		{
			ContentWriter.WW();
			ContentWriter.U(true);
			ContentWriter.p(3);
		}

		internal void WriteValues(StringList values)
		{
			// The list is cleared first, so it ends up empty when ContentWriter has no children.
			values.Clear();
			// The state returned by Wi is passed back to E in the finally block, so ContentWriter
			// gets it back even if reading a node throws.
			bool state = ContentWriter.Wi();
			try
			{
				ItemList nodes = GetNodes();
				int count = GetCount();
				for (int i = 0; i < count; i++)
				{
					values.Add(((JsonNode)nodes[i]).le());
				}
			}
			finally
			{
				ContentWriter.E(state);
			}
		}

		internal bool IsTrue()
		{
			// Holds when W returns 0 for the literal "true" against the current text. IsNull
			// applies the same test to "null".
			bool result = W("true", GetText()) == 0;
			return result;
		}

		internal int ReadInt()
		{
			// Copies the current text into valueBuffer and converts it with K. ReadLong does the
			// same with v.
			valueBuffer.C(GetText());
			int result = valueBuffer.K();
			return result;
		}

		internal long ReadLong()
		{
			valueBuffer.C(GetText());
			long result = valueBuffer.v();
			return result;
		}

		internal bool IsNull()
		{
			bool result = W("null", GetText()) == 0;
			return result;
		}

		internal void AppendPath(string path, string suffix)
		{
			SetPassword(path + suffix);
		}

		internal void AppendIndex(string path, int index)
		{
			AppendIndexed(path, index, "");
		}

		internal void AppendIndexed(string path, int index, string suffix)
		{
			// For example, AppendIndexed("/json/items", 2, "/name") sets the path to
			// "/json/items/[2]/name", and AppendIndex leaves off the suffix.
			SetPassword(path + "/[" + index + "]" + suffix);
		}

		internal bool HasKey(string key)
		{
			bool result = ContentWriter.AA(key);
			return result;
		}

		internal bool TryRead(string path, TextBuffer target)
		{
			// Passes skipNull as false, so a path that holds a JSON null still returns true and
			// copies that text into target.
			bool result = TryReadValue(path, false, target);
			return result;
		}

		/// <summary>
		/// The path is restored whenever the lookup matched, also when a JSON null is skipped. When
		/// the path does not match, the writer may stay at the path it tried. With skipNull, a JSON
		/// null counts as not found.
		/// </summary>
		internal bool TryReadValue(string path, bool skipNull, TextBuffer target)
		{
			// The path is saved before moving so that a successful lookup can put ContentWriter
			// back where it was.
			string currentPath = ContentWriter.o();
			bool found;
			if (!SetLocalFile(path))
			{
				found = false;
			}
			else if (skipNull && IsNull())
			{
				ContentWriter.H(currentPath);
				found = false;
			}
			else
			{
				// target is written only on this branch. On a false result it keeps whatever it
				// held before.
				target.C(ContentWriter.E());
				ContentWriter.H(currentPath);
				found = true;
			}
			return found;
		}

		internal bool SetLocalFile(string path)
		{
			bool result = ContentWriter.AV(path);
			return result;
		}

		internal bool HasValueAt(string path, string suffix)
		{
			// path and suffix are joined with no separator; for example, "/json" and "/id" give
			// "/json/id".
			bool result = SetLocalFile(path + suffix);
			return result;
		}
	}
}
