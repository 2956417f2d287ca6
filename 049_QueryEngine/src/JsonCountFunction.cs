using System;
using QueryEngine;

namespace QueryEngine
{
	/// <summary>
	/// The JSON_COUNT function counts the values selected by a JSON path expression.
	/// </summary>
	internal class JsonCountFunction: FunctionBase {
		public JsonCountFunction() : base("JSON_COUNT", 11, 1, 2) {
		}

		/// <summary>
		/// If the first parameter is a row, the path in the second parameter is counted against it.
		/// Otherwise the parameters are evaluated as path expressions.
		/// </summary>
		public override object Go(EvaluationContextBase context, object[] args) {
			TextRequestChannel e = null;
			ValidateArguments(args);
			string[] xpath = new string[args.Length];
			for (int i=0;i<args.Length;++i) {
				Object item = args[i];
				// Only the first argument may be a row. Its slot in xpath stays null.
				if (i == 0 && item is TextRequestChannel) {
					e = (TextRequestChannel)item;
				} else {
					xpath[i] = ValueCast.ToStringValue( item,"" );
				}
			}

			if(e != null) {
				// When a row is given, only the second argument is used as the path; without one, null.
				if (xpath.Length < 2) {
					return null;
				}
				string path = xpath[1];
				path = NormalizePath( path );
				try {
					return CountMatches(e,path);
				} catch (Exception j) {
					// Any counting failure is logged through the provider's log sink when one
					// exists, and the function returns null.
					AdapterOptions options = context.GetProvider();
					if (options != null) {
						ILogSink sink = options.GetLogSink();
						if (sink != null) {
							sink.LogList(3, "[2|Q-Id]\t[FUNC|Errmsg] ", "{0}: {1}" , new string[] { "JSON_COUNT" , ExceptionFormatter.Format(j) });
						}
					}
				}
				return null;
			}

			// Without a row, fewer than two arguments give null.
			if(xpath.Length < 2) {
				return null;
			}

			if(xpath[0] == null) {
				return null;
			}

			CellBatch values = JsonPathHelper.SelectValues(xpath);
			int count = 0;
			foreach (Object o in values) {
				if (o != null) {
					count ++;
				}
			}

			return count;
		}

		/// <summary>
		/// Adds a prefix to any path that starts with neither "$" nor "/json". Example: "a/b"
		/// becomes "/json/a/b", and "a.b" becomes "$.a.b". An empty path becomes "$".
		/// </summary>
		public static string NormalizePath(string xpath) {
			TextBuilder builder;
			if(!xpath.StartsWith("$") && !xpath.StartsWith("/json")) {
				builder = null;
				if (xpath.IndexOf('/') >= 0) {
					builder = new TextBuilder("/json");
					if (xpath[0] != '/') {
						builder.Append( '/' );
					}
				} else {
					builder = new TextBuilder("$");
					if (xpath.Length > 0 && xpath[0] != '.') {
						builder.Append( "." );
					}
				}
				builder.Append( xpath );
				xpath = builder.ToString();
			}
			return xpath;
		}

		private static int CountMatches(TextRequestChannel row, string expression) {
			int i;
			// Only the first "[x]" is expanded into concrete indexes 0 to count-1. The recursion
			// then expands any later "[x]" in turn.
			if(expression.Contains("[x]")) {
				int count = 0;
				int len = expression.Length;
				int idx = expression.IndexOf("[x]");
				string pre = StringUtil2.Substring( expression , 0 , idx );
				string later = StringUtil2.Substring( expression , idx + "[x]".Length , len );
				// The prefix is selected first, so GetCount gives the number of elements to try.
				row.SelectPath(pre);
				int size = row.GetCount();
				for(int index = 0;index < size;++index) {
					TextBuilder newExpression = new TextBuilder();
					newExpression.Append( pre );
					newExpression.Append( "[" );
					newExpression.Append( (object)index );
					newExpression.Append( "]" );
					newExpression.Append( later );
					String newPath = newExpression.ToString();
					int self = CountMatches(row,newPath);
					count += self;
				}
				i = count;
			} else {
				// A path with no wildcard counts as 1 if it exists and 0 if it does not, so the
				// total is the number of matching paths.
				if(row.HasPath(expression)) {
					i = 1;
				} else {
					i = 0;
				}
			}
			return i;
		}
	}
}
