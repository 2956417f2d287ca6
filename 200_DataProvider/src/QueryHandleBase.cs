/*
 * Base for query handles: holds the command source, options, result source, timeout, tracing flag,
 * owning statement, a parameter table and a map of aliases. Each instance gets an id from a
 * process-wide counter when it is created. Aliases are stored and looked up in lower case.
 */
using System;

namespace DataProvider
{
	internal class QueryHandleBase : EvdeFenStatement
	{
		/// <summary>
		/// Starts at -1 so that the first id handed out is 0.
		/// </summary>
		private static long counter;
		private String id;
		private int queryTimeout;
		private IDatabase commandSource;
		private NamedItem options;
		private TypedValueList resultSource;

		private DataStatement owner;
		private bool tracing;
		private ConnectionProperties<String, String> aliases;
		private readonly ParameterTable parameterTable = new ParameterTable();

		static QueryHandleBase()
		{
			counter = -1L;
		}

		/// <summary>
		/// The tracing flag is parsed from a connection option; any failure while reading it leaves
		/// tracing off.
		/// </summary>
		public QueryHandleBase(IDatabase commandSource, NamedItem options)
		{
			this.commandSource = commandSource;
			this.options = options;

			id = "" + NextId();

			try
			{
				this.tracing = StringUtil.tX(this.commandSource.GetConnectionOption(""), false);
			}
			catch (Exception)
			{
				this.tracing = false;
			}
		}

		/// <summary>
		/// Interlocked increment keeps ids distinct across threads; once the counter reaches
		/// int.MaxValue the returned id is 0, so ids can repeat after wrapping.
		/// </summary>
		private static long NextId()
		{
			long next = System.Threading.Interlocked.Increment(ref counter);

			if (next >= int.MaxValue)
			{
				next = 0;
			}

			return next;
		}

		public IDatabase GetCommandSource()
		{
			var result = commandSource;
			return result;
		}

		public String GetId()
		{
			var result = id;
			return result;
		}

		public virtual void OnReset()
		{
		}

		public NamedItem GetOptions()
		{
			var result = options;
			return result;
		}

		public void SetOptions(NamedItem options)
		{
			this.options = options;
		}

		public TypedValueList GetResultSource()
		{
			var result = resultSource;
			return result;
		}

		public void SetResultSource(TypedValueList source)
		{
			resultSource = source;
		}

		public Int32 GetQueryTimeout()
		{
			var result = queryTimeout;
			return result;
		}

		public void SetQueryTimeout(Int32 timeout)
		{
			queryTimeout = timeout;
		}

		public bool IsTracing()
		{
			var result = tracing;
			return result;
		}

		public void SetTracing(bool tracing)
		{
			this.tracing = tracing;
		}

		/// <summary>
		/// Returns an empty array when no alias has been set.
		/// </summary>
		public string[] GetAliasKeys()
		{
			RecordList2<string> rv = new RecordList2<string>();

			if (aliases != null)
			{
				ConnectionStringEnumerator iterator = aliases.Y();
				while (iterator.ie())
				{
					rv.Add((string)iterator.ib());
				}
			}

			string[] retValue = rv.ToTypedArray(typeof(string));

			return retValue;
		}

		/// <summary>
		/// Lowercases the key, so lookups ignore case; unknown keys and an empty map give null.
		/// </summary>
		public string GetAlias(string pK)
		{
			string result;
			if (aliases != null && aliases.ContainsKey(pK.ToLower()))
			{
				result = aliases.j(pK.ToLower());
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Aliases rejected by StringUtil.vO are ignored; the map is only created on the first
		/// accepted alias, and a repeated alias replaces the earlier value.
		/// </summary>
		public void SetAlias(string alias, string value)
		{
			if (!StringUtil.vO(alias))
			{
				if (aliases == null)
				{
					aliases = new ConnectionProperties<String, String>();
				}
				String temp = alias.ToLower();
				aliases.I(temp, value);
			}
		}

		public ParameterTable GetParameterCollection()
		{
			var result = parameterTable;
			return result;
		}

		internal void SetOwner(DataStatement owner)
		{
			this.owner = owner;
		}

		internal DataStatement GetOwner()
		{
			var result = owner;
			return result;
		}
	}
}
