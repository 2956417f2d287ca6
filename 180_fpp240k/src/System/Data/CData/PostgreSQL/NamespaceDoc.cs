namespace System.Data.CData.PostgreSQL {
	/// <summary>
  /// The namespace for the CData ADO.NET Data Provider for PostgreSQL.
  /// </summary>
	///	<remarks>
  /// <para>The <see cref="System.Data.CData.PostgreSQL.PostgreSQLConnection"/> class represents a connection to PostgreSQL.</para>
  /// <para>The <see cref="System.Data.CData.PostgreSQL.PostgreSQLCommand"/> class represents an SQL command to be executed at PostgreSQL.</para>
  /// <para>The <see cref="System.Data.CData.PostgreSQL.PostgreSQLDataReader"/> class provides a high-performance, forward-only method of data retrieval.</para>
  /// <para>The <see cref="System.Data.CData.PostgreSQL.PostgreSQLDataAdapter"/> class represents a data adapter designed for use with the <see cref="System.Data.DataSet"/> class.</para>
	///	</remarks>
  internal class NamespaceDoc {
  }
}
