/*
 * Holds a table name (Y), an optional prefix (t) and two EvT lists read by u() and E(). The
 * two-argument constructor leaves the prefix and the E() list null.
 */
using sx1653;
using EvdeFen.ODBCm.amazonS3;

namespace sx230X
{
	public class ERQ
	{
		private readonly EIZ<EvT> columns;

		private readonly EIZ<EvT> joins;

		private readonly string name;

		private readonly string prefix;

		public ERQ(string tableName, EIZ<EvT> tableJoins)
			: this(tableName, (string)null, tableJoins, (EIZ<EvT>)null)
		{
		}

		public ERQ(string tableName, string tablePrefix, EIZ<EvT> tableJoins, EIZ<EvT> tableColumns)
		{
			name = tableName;
			prefix = tablePrefix;
			joins = tableJoins;
			columns = tableColumns;
		}

		/// <summary>
		/// This is null when the object was built with the two-argument constructor, so check it
		/// before iterating.
		/// </summary>
		public EIZ<EvT> E()
		{
			EIZ<EvT> t = columns;
			return t;
		}

		public EIZ<EvT> u()
		{
			EIZ<EvT> t = joins;
			return t;
		}

		public string t()
		{
			string t = prefix;
			return t;
		}

		public string Y()
		{
			string t = name;
			return t;
		}
	}
}
