/*
 * Shared connection setup and naming helpers for the REST operations. initialize must run before
 * the instance fields are used: it takes the connection and log, optionally adds schema support,
 * and has validateConnection fill _prefix and _tenant and reject conflicting options, all before
 * Mra.m runs. appendPageToTableName and getTableNameFromNext are inverse steps around a '_' page
 * suffix.
 */
using System;

using EvdeFen.ODBCm.Base;
using EvdeFen.ODBCm.Exceptions;
using EvdeFen.ODBCm.Ssl;
using EvdeFen.ODBCm.Http;

namespace jwo220B
{
	/// <summary>
	/// Base Auth Methods for all platforms.
	/// </summary>
	internal class MoD
	{
		/// <summary>
		/// Host with one trailing '/' removed; set by validateConnection.
		/// </summary>
		protected internal String _prefix = "";
		protected internal String _tenant = "";
		protected internal oC _conn = null;
		protected internal JID _log = null;

		public void initialize(JGI method, bool addSchemaSupportToConnection)
		{
			// Setup connection params
			_conn = (oC)method.aS("connection");
			_log = method.NE();

			if (addSchemaSupportToConnection)
				tx.wz(method.NI(), _log, false);

			this.validateConnection(_conn);

			Mra.m(method, _conn, _log);
		}

		private void validateConnection(oC connection) {
			_prefix = connection.MN("Host");
			_tenant = connection.MN("Tenant");
			if (tx.hB(_prefix) || tx.hB(_tenant)) throw new UV("WorkdayUrl", "Host and Tenant must be specified to connect to Workday.");
			if (_prefix.EndsWith("/")) {
				_prefix = _prefix.Substring(0,_prefix.LastIndexOf('/'));
			}
			
			String useSplitTables = connection.MN("UseSplitTables");
			String metadataFilters = connection.MN("MetadataFilters");
			if (tx.YG(useSplitTables,false) && !tx.hB(metadataFilters)) {
				throw new UV("Workday", "Cannot enable UseSplitTables and apply MetadataFilters on the same connection.");
			}
		}

		public static qaZ buildTableName(oC connection, qaZ tableName) {
			String catalog = tx.Yv(tableName.k(), connection.Kq());

			String schema = tableName.F();
			// Schema falls back to "REST" only when the table name has none and Mra.y(connection)
			// is false.
			if (tx.hB(schema) && !Mra.y(connection)) schema = "REST";

			qaZ newTable =  new qaZ(catalog, schema, tableName.R());
			return newTable;
		}

		public static int buildMetadataFilters(oC connection) {
			String metadataFilterOption = connection.MN("MetadataFilters");
			int result;
			if (tx.hB(metadataFilterOption)) {
				result = 0;
			} else {
				result = 0;

				// Options are trimmed, matched case-insensitively and combined as bits:
				// "Calculated, undefined" gives 1 | 4 = 5. A repeated option changes nothing, and
				// an unknown word throws.
				String[] options = tx.qG(metadataFilterOption, ",");
				foreach (String oneOption in options) {
					string option = oneOption.ToLower().Trim();
					if (option.Equals("calculated")) {
						result = (result | 1);
					} else if (option.Equals("multiinstance")) {
						result = (result | 2);
					} else {
						if (option.Equals("undefined")) {
							result = (result | 4);
						} else {
							throw new UV("Workday", "Unrecognized MetadataFilters option: "+oneOption);
						}
					}
				}
			}
			return result;
		}

		public static String buildFullURL(String serviceUrl, int batchOffset) {
			// Offset 0 leaves the URL unchanged; offset 50 appends "&offset=50".
			String url = batchOffset == 0 ? serviceUrl : (serviceUrl + "&offset=" + batchOffset);
			return url;
		}

		/// <summary>
		/// Removes the page suffix from a paged table name.
		/// </summary>
		/// <param name="method">The current method.</param>
		/// <param name="nextLink">The paged table name.</param>
		public static string getTableNameFromNext(JGI method, String nextLink) {
			int i;
			string restTable;

			try {
				if (!Mra.j(method)) return nextLink;

			} catch (System.Exception) {
				return nextLink;
			}

			// Everything from the last '_' on is dropped: "Orders_3" gives "Orders". A name
			// without '_' is returned whole, and so is any name when Mra.j is false or throws.
			i = nextLink.LastIndexOf('_');
			if (i == -1) {
				restTable = nextLink;
			}
			else {
				restTable = nextLink.Substring(0, i);
			}
			return restTable;
		}

		public static String appendPageToTableName(string restTableName, int page) {
			// The page index is zero-based but the suffix is one-based: page 0 yields "Orders_1".
			string restObject = restTableName + "_" + (page + 1);
			return restObject;
		}

	}
}
