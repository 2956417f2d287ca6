/*
 * Loads named view queries from a file under a shared read lock, then lets callers step through
 * them as name and query pairs. Load gives this reader to a new JsonDocument and parses viewName.
 * The LogInfo, LogDebug and LogWarning handlers track nesting in depth and fill two parallel
 * lists. The document is disposed before Load returns. MoveNext, CurrentName and CurrentText then
 * walk both lists with one shared position.
 */
using System;

namespace DataProvider
{
	internal sealed class UserViewReader : ViewBase, IErrorSink2, ICharWriter
	{

		public UserViewReader(String path, Logger host)
			: base(path, host)
		{
			viewName = path;
		}

		public void Load()
		{
			SyncLock file;

			file = GetView();

			try
			{
				file.EnterRead();

				if (document == null)
				{
					// The document receives this reader, and the handler methods below fill names
					// and queries while it parses.
					document = new JsonDocument(this);

					document.C("StringProcessingOptions=3");
				}

				position = -1; //start at -1 so that MoveNext() begins the cycle
				count = 0; // number of names found
				depth = 0;

				names = new RecordList2<String>();
				queries = new RecordList2<String>();

				try
				{
					// Any exception from parsing is replaced by one that names viewName. The
					// finally block still disposes the document, so ProcessBuffer has nothing to
					// forward once Load ends.
					document.F(viewName);

					document.H();

				}
				catch (System.Exception)
				{
					throw ErrorFactory5.d("UserDefinedViewReader", "Unable to load user defined views. Formatting errors on: {0}", viewName);
				}
				finally
				{
					if (document != null)
					{
						document.Dispose(); // release the handle on the stream ...
						document = null;
					}
				}

				count = names.Length();
			}
			finally
			{
				file.ExitRead();
			}
		}

		public bool MoveNext()
		{
			bool ret_val;

			if (names == null)
			{
				ret_val = false;
			}
			else
			{
				// With count 2, position moves from -1 to 0 and then to 1, and the third call
				// returns false. Before Load, names is null, so every call returns false.
				if (position >= count - 1)
				{
					ret_val = false;
				}
				else
				{
					position++;

					ret_val = true;
				}
			}

			return ret_val;
		}

		public String CurrentName()
		{
			String ret_val;

			if (names == null)
			{
				ret_val = null;
			}
			else
			{
				ret_val = names.GetAt(position);
			}

			return ret_val;
		}

		public String CurrentText()
		{
			String ret_val;

			if (queries == null)
			{
				ret_val = null;
			}
			else
			{
				ret_val = queries.GetAt(position);
			}

			return ret_val;
		}
		
		public void LogDebug(string value)
		{
			if (depth == 3) // we are inside a query value
			{
				text.NM(value);
			}
		}

		public void LogWarning(String lName)
		{
			switch (depth)
			{
				case 3: // we have the body of a query
				{
					if (StringUtil.tA("query", lName))
					{
						// Only when a "query" element closes, as matched by StringUtil.tA, is the
						// collected text kept as lastQuery.
						lastQuery = text.ToString();

						text.W(0); // clear the value holder...
					}

					break;
				}
				case 2: // we have processed a view
				{
					// A view element closes at depth 2. Its name and lastQuery go in at the same
					// index of both lists, which is why CurrentName and CurrentText can share
					// position. lastQuery is not reset here, so a view with no query gets the one
					// read last.
					store_view(lName, lastQuery);
				}
				break;
			}
			depth--;
		}

		public void LogCoded(int tokenType, String name)
		{
		}

		public void LogError(string newVal)
		{
		}

		public void LogTrace(String tableName)
		{
		}

		public void Reset()
		{
		}

		public void Commit()
		{
		}

		public void LogInfo(String qName)
		{
			depth++;  //increment for every element open event.

			text.W(0); // clear the value holder...
		}

		public void ProcessBuffer(char[] ch, int start, int length)
		{
			if (document != null)
			{
				// Characters pass on only while Load has a document open.
				document.k(ch, start, length);
			}
		}

		private void store_view(String viewName, String viewQuery)
		{
			names.Add(viewName);
			queries.Add(viewQuery);
		}

		private JsonDocument document;
		private RecordList2<String> names;
		private RecordList2<String> queries;
		private String lastQuery;
		private int depth = 0;
		private SqlBuilder text = new SqlBuilder();
		private int position = -1;
		private int count = 0;
	}
}
