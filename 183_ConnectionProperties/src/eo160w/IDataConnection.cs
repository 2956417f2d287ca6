/*
 * Contract for a data connection. It covers opening, closing and refreshing, with an open check
 * and a settable timeout, and metadata lookups for catalogs, tables, views, columns, relations and
 * keys. It prepares a dnk select into an oF statement, controls transactions with Begin, Commit
 * and Rollback, and Clone returns another IDataConnection.
 */
namespace eo160w
{
	internal interface IDataConnection : Zc
	{
		dnj GetInfo();

		void SetProvider(Fq provider);

		bool IsOpen();

		void SetDiffRelation(bool diffRelation);

		void Connect();

		void Disconnect();

		void Refresh();

		int GetConnectionTimeout();

		void SetConnectionTimeout(int connectionTimeout);

		string[] GetCatalogs();

		dnv[] GetColumns(string tableName);

		dnw[] GetTables(string catalog, string schema);

		dnw[] GetViews(string catalog, string schema);

		dnx[] FindTables(string catalog, string schema, string table);

		dne[] GetRelations(string tableName1, string tableName2);

		dnl[] GetKeys(string catalog, string schema, string tableName);

		oF Prepare(dnk select);

		/// <summary>
		/// Overload that also takes a deo of dnp parameters and an integer naming option alongside
		/// the select.
		/// </summary>
		oF Prepare(dnk select, deo<dnp> parameters, int namingOption);

		void Begin();

		void Commit();

		void Rollback();

		IDataConnection Clone();
	}
}
