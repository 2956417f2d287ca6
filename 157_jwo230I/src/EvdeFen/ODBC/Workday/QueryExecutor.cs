/*
 * Implements WkR by holding the connection, query, path, resource and schema set through P.
 * Metadata, table and index lookups are served from one static ARP that every instance shares.
 */
using System;

namespace EvdeFen.ODBC.Workday
{
	class QueryExecutor : WkR
	{
		public void P(MC s, WFQ q, string path, string resource, string columns)
		{
			_queryPath = path;
			_query = q;
			_cteTable = resource;
			_connection = s;
			_schema = columns;

			// Runs ARO.m against the shared repository only when GetMetadata returns null for the
			// schema.
			if (GetMetadata(_schema) == null)
			{
				ARO spec = new ARO();
				spec.m(_connection, this, _Repo, false);
			}
		}

		public WL FA()
		{
			var ret = new WL(_query, _connection);

			ret.P("NONE");

			return ret;
		}

		public string MW(string name)
		{
			return "";
		}

		public string Fv()
		{
			return _cteTable;
		}

		public string Fg()
		{
			return _queryPath;
		}

		public string FN()
		{
			return _schema;
		}

		public bool Fy()
		{
			return false;
		}

		public static xjF<string, ARt> GetMetadata(string path)
		{
			return _Repo.k(path).s();
		}

		public static WMv<ARC> GetTable(string path)
		{
			return _Repo.k(path).L();
		}

		public static WMv<ARC> GetIndices(string path)
		{
			return _Repo.k(path).I();
		}

		/// <summary>
		/// Does nothing until P has set a connection.
		/// </summary>
		public void MX(System.Exception e)
		{
			if (_connection == null)
			{
				return;
			}

			_connection.vJ(5, eu.ea, e);
		}

		public int qz()
		{
			// Fixed at 50; no input or state changes it.
			int pageSize = 50;

			return pageSize;
		}

		private MC _connection = null;
		private WFQ _query = null;
		private string _queryPath = null;
		private string _schema = null;
		private string _cteTable = null;

		private static ARP _Repo = new ARP();
	}
}
