/*
 * Builds slash-separated paths step by step and pushes the buffer length before each append onto a
 * stack, so RevertToMark can undo the latest step. In escape mode, '/', '[' and a backslash inside
 * a segment name get a backslash in front, and the scanning routines skip the character after a
 * backslash. Static helpers escape, compare and reshape path strings, and ToString interns the
 * buffer through the supplied pool.
 */
namespace DataProvider
{
	internal class PathBuilder
	{
		private StringPool pool;
		private SqlBuilder buffer = new SqlBuilder(1024);
		private PositionStack marks = new PositionStack();
		private bool escapeMode = false;

		public PathBuilder(StringPool pool)
		{
			this.pool = pool;
		}

		public void SetEscapeMode(bool escape)
		{
			escapeMode = escape;
		}

		public SqlBuilder GetBuffer()
		{
			return buffer;
		}

		public void AppendSegment(string segment)
		{
			// Example: with buffer "/a", AppendSegment("b") pushes 2 and gives "/a/b", and
			// RevertToMark restores "/a".
			marks.Push(buffer.Length());
			buffer.Append("/").Append(EscapePath(segment, escapeMode));
		}

		public void AppendIndex(int index)
		{
			marks.Push(buffer.Length());
			buffer.Append("[").Append(index).Append("]");
		}

		public void AppendAtPrefix(string name)
		{
			marks.Push(buffer.Length());
			buffer.Append("@").Append(name);
		}

		public void AppendRaw(string text)
		{
			marks.Push(buffer.Length());
			buffer.Append(text);
		}

		public void MarkSegment()
		{
			// Pushes a mark without appending, so text later added directly through GetBuffer can
			// be undone with RevertToMark.
			marks.Push(buffer.Length());
		}

		public void RevertToMark()
		{
			// Reverting with no marks leaves the buffer unchanged.
			if (!marks.IsEmpty())
			{
				buffer.SetLength(marks.Pop());
			}
		}

		public void ClearAll()
		{
			marks.Clear();
			buffer.SetLength(0);
		}

		public int GetLength()
		{
			return buffer.Length();
		}

		public int GetDepth()
		{
			return marks.Count();
		}

		public override string ToString()
		{
			return pool.Intern(buffer);
		}

		/// <summary>
		/// Rebuilds the marks from an existing path with one push per unescaped '/': "/a/b" gets
		/// marks 0 and 2, so one revert gives "/a".
		/// </summary>
		public void SetPath(string path)
		{
			ClearAll();
			buffer.Append(path);
			bool escaped = false;
			for (int i = 0; i < path.Length; i++)
			{
				char ch = path[i];
				if (escaped)
				{
					escaped = false;
				}
				else if (escapeMode && ch == '\\')
				{
					escaped = true;
				}
				else if (ch == '/')
				{
					marks.Push(i);
				}
			}
		}

		/// <summary>
		/// Looks for an unescaped '['; with escape mode off, every '[' counts.
		/// </summary>
		public bool ContainsIndex()
		{
			bool escaped = false;
			for (int i = 0; i < buffer.Length(); i++)
			{
				char ch = buffer.CharAt(i);
				if (escaped)
				{
					escaped = false;
				}
				else if (escapeMode && ch == '\\')
				{
					escaped = true;
				}
				else if (ch == '[')
				{
					return true;
				}
			}
			return false;
		}

		public bool EqualsBuffer(string text)
		{
			return BufferMatches(buffer, text);
		}

		public bool ContainsWildcard()
		{
			return buffer.IndexOf(JsonStreamBase.Wildcard) > 0;
		}

		public static string EscapePath(string text, bool escape)
		{
			if (!escape)
			{
				return text;
			}
			// The builder is created only at the first special character, so text without one
			// comes back unchanged, while "a/b" becomes "a\/b".
			SqlBuilder escapedText = null;
			bool changed = false;
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				bool special = ch == '/' || ch == '[' || ch == '\\';
				if (special)
				{
					if (!changed)
					{
						changed = true;
						escapedText = new SqlBuilder();
						escapedText.Append(StringSlicer.Slice(text, 0, i));
					}
					escapedText.Append("\\").Append(ch);
				}
				else if (changed)
				{
					escapedText.Append(ch);
				}
			}
			return changed ? escapedText.ToString() : text;
		}

		public static string GetParentWildcard(string path, bool escape)
		{
			string parent;
			if (!escape)
			{
				parent = StringSlicer.Slice(path, 0, path.LastIndexOf("/"));
			}
			else
			{
				// Scans from the end for a '/' with no backslash before it; if there is none, the
				// parent is empty. "/a/b" gives "/a/" followed by the wildcard.
				int index = -1;
				for (int n = path.Length - 1; n >= 0; n--)
				{
					bool escapedSlash = n > 0 && path[n - 1] == '\\';
					if (path[n] == '/' && !escapedSlash)
					{
						index = n;
						break;
					}
				}
				parent = index == -1 ? "" : StringSlicer.Slice(path, 0, index);
			}
			return parent + "/" + JsonStreamBase.Wildcard;
		}

		public static string ReplaceLastSegment(string path, string segment, bool escape)
		{
			// Only the final character is removed before the escaped segment is appended.
			string head = StringSlicer.Slice(path, 0, path.Length - 1);
			return head + EscapePath(segment, escape);
		}

		public static bool IsWildcardPath(string path, bool escape)
		{
			if (!escape)
			{
				return path.EndsWith("/" + JsonStreamBase.Wildcard);
			}
			// A path longer than the bare root wildcard must end in '/' plus the wildcard's first
			// character, with no backslash just before the slash.
			if (path.Equals("/" + JsonStreamBase.Wildcard))
			{
				return true;
			}
			int length = path.Length;
			if (length < 3)
			{
				return false;
			}
			return path[length - 3] != '\\' && path[length - 2] == '/' && path[length - 1] == JsonStreamBase.Wildcard[0];
		}

		public static bool PatternEquals(string pattern, string text)
		{
			if (pattern.Length != text.Length)
			{
				return false;
			}
			// The strings have the same length, so the characters are compared one by one from the
			// end.
			for (int i = pattern.Length - 1; i >= 0; i--)
			{
				if (pattern[i] != text[i])
				{
					return false;
				}
			}
			return true;
		}

		public static bool MatchesAny(ObjectList patterns, string text)
		{
			if (patterns == null)
			{
				return false;
			}
			// foreach casts each element to string, and matches are exact and case-sensitive.
			foreach (string pattern in patterns)
			{
				if (PatternEquals(pattern, text))
				{
					return true;
				}
			}
			return false;
		}

		public static bool BufferMatches(SqlBuilder source, string text)
		{
			if (source.Length() != text.Length)
			{
				return false;
			}
			for (int i = source.Length() - 1; i >= 0; i--)
			{
				if (source.CharAt(i) != text[i])
				{
					return false;
				}
			}
			return true;
		}

		public static bool HasSameSlashCount(string first, string second, bool escape)
		{
			// Counts unescaped slashes in each path, starting from -1, which cancels out in the
			// comparison: "/a/b" and "/x/y" match, while "/a" and "/a/b" do not.
			int firstCount = -1;
			int secondCount = -1;
			bool escaped = false;
			for (int i = 0; i < first.Length; i++)
			{
				char ch = first[i];
				if (escaped)
				{
					escaped = false;
				}
				else if (escape && ch == '\\')
				{
					escaped = true;
				}
				else if (ch == '/')
				{
					firstCount++;
				}
			}
			for (int i = 0; i < second.Length; i++)
			{
				char ch = second[i];
				if (escaped)
				{
					escaped = false;
				}
				else if (escape && ch == '\\')
				{
					escaped = true;
				}
				else if (ch == '/')
				{
					secondCount++;
				}
			}
			return firstCount == secondCount;
		}
	}
}
