/*
 * Adds statement details to the result set: query text, parameters, a kind code, a name, and a
 * shared "ST" counter for generated names. When completion status arrives without real columns, gU
 * builds a pseudo layout whose first column is "Operation" (or "Error") and returns the trailing
 * number as the affected count. pw resolves column names case-insensitively to indexes for pe.
 */
using pelnefen;
using System;
using System.Text.RegularExpressions;

namespace pelnefen
{
	internal abstract class QIj : QIW, sy
	{
		private bool pseudoColumnsDefined;

		private string queryText;

		private AeW parameters;

		private FFj<string, int> columnIndexes;

		private int statementKind;

		private string statementName;

		/// <summary>
		/// Shared by all instances and starting at 1, so generated names run ST1, ST2 and onward.
		/// </summary>
		private static int statementCounter = 1;

		protected internal QIj(QIy connection, string query, string name) : this(connection, query, name, null, 0)
		{
		}

		protected internal QIj(QIy connection, string query, string name, AeW parameters, int kind) : base(connection)
		{
			queryText = query;
			this.parameters = parameters;
			statementKind = kind;
			statementName = name;
		}

		/// <summary>
		/// Returns an empty name when the connection's Dc() is false, and the counter advances only
		/// when a name is generated.
		/// </summary>
		protected internal string n()
		{
			string text = Q().Dc() ? ("ST" + statementCounter++) : "";
			string result = text;
			return result;
		}

		protected internal void r(string query)
		{
			queryText = query;
		}

		protected internal string H()
		{
			string result = queryText;
			return result;
		}

		protected internal AeW I()
		{
			AeW result = parameters;
			return result;
		}

		protected internal int u()
		{
			int result = statementKind;
			return result;
		}

		protected internal override void te(long[] values)
		{
		}

		protected internal override int[] ht()
		{
			int[] result = null;
			return result;
		}

		/// <summary>
		/// Acts only when no layout exists yet. It makes one type-16 column per value, the first
		/// named by firstColumnName and the rest Tip1, Tip2 and onward, and installs them as a
		/// pseudo VM with a zeroed mask so pe converts every value.
		/// </summary>
		private void DefinePseudoColumns(string[] values, string tableName, string firstColumnName)
		{
			bool flag = yq() == null;
			if (flag)
			{
				Aey[] columns = new Aey[values.Length];
				short[] mask = new short[values.Length];
				int i = 0;
				bool inRange;
				while (true)
				{
					inRange = (i < values.Length);
					if (!inRange)
					{
						break;
					}
					string columnName = (i == 0) ? firstColumnName : ("Tip" + i);
					columns[i] = new Aey(i, "", "", tableName, tableName, columnName, columnName, 16, 0, 100, 0, 0, false, false, false, false, false, false, false, "", "", null);
					i++;
				}
				B(E(columns, true), mask);
			}
		}

		/// <summary>
		/// Takes the last word as a count when there are at least two words and the last one
		/// contains a digit; "INSERT", "0", "5" gives 5, and a single word gives the default. The
		/// regex is unanchored, so a last word like "5a" passes and int.Parse throws, which gU's
		/// catch turns into 0.
		/// </summary>
		private int ParseTrailingCount(string[] words, int defaultValue)
		{
			bool flag = words.Length > 1;
			int result;
			if (flag)
			{
				string last = words[words.Length - 1];
				bool isNumber = Regex.IsMatch(last, "\\d+");
				if (isNumber)
				{
					result = int.Parse(words[words.Length - 1]);
					return result;
				}
			}
			result = defaultValue;
			return result;
		}

		/// <summary>
		/// Returns -1 when a real layout already exists, so status words don't replace query
		/// columns. Otherwise status words or an error become pseudo columns. Once the pseudo flag
		/// is set, later status calls skip the -1 check and only return the count. With neither
		/// words nor error, an empty pseudo layout is installed so yq is non-null. Any exception
		/// yields 0.
		/// </summary>
		protected internal override int gU(string[] words, string error)
		{
			int result;
			try
			{
				bool flag = words != null;
				if (flag)
				{
					flag = (!pseudoColumnsDefined && yq() != null);
					if (flag)
					{
						result = -1;
						return result;
					}
					pseudoColumnsDefined = true;
					DefinePseudoColumns(words, "pseudo", "Operation");
					result = ParseTrailingCount(words, 0);
					return result;
				}
				flag = (error != null);
				if (flag)
				{
					DefinePseudoColumns(new string[]
					{
						error
					}, "pseudo", "Error");
					result = 0;
					return result;
				}
				flag = (yq() == null);
				if (flag)
				{
					B(E(new Aey[0], true), new short[0]);
				}
				result = 0;
			}
			catch (Exception)
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Returns -1 when any layout exists and 0 otherwise; m stores the result as affectedRows.
		/// </summary>
		protected internal override int hR()
		{
			int result;
			try
			{
				result = (yq() != null) ? -1 : 0;
			}
			catch (Exception)
			{
				result = 0;
			}
			return result;
		}

		protected internal override void hf()
		{
		}

		public AeB[] yD()
		{
			AeB[] result = new AeB[0];
			return result;
		}

		/// <summary>
		/// Blank names give null. The lowercase name-to-index map is built on first use from the
		/// columns current at that moment and reused afterwards.
		/// </summary>
		public object pw(string name, int type)
		{
			bool flag = hP.ul(name);
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				flag = (columnIndexes == null);
				if (flag)
				{
					columnIndexes = new FFj<string, int>();
					int index = 0;
					ArO[] columns = yq();
					for (int i = 0; i < columns.Length; i++)
					{
						ArO column = columns[i];
						columnIndexes.o(column.x().ToLower(), index);
						index++;
					}
				}
				result = pe(columnIndexes.K(name.ToLower()), type);
			}
			return result;
		}

		/// <summary>
		/// Type 13 returns the result set itself; any other type converts column 0.
		/// </summary>
		public object Ov(int type)
		{
			object result = (type == 13) ? this : pe(0, type);
			return result;
		}

		protected internal override string hh()
		{
			string result = statementName;
			return result;
		}

		protected internal void F(string name)
		{
			statementName = name;
		}

		protected internal override Qsl ha()
		{
			Qsl result = null;
			return result;
		}

		protected internal override void hq()
		{
		}
	}
}
