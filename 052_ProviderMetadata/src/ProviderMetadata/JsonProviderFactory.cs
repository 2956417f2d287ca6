/*
 * A DbProviderFactory that exposes one shared factory through Instance and returns a new
 * Json-prefixed ADO.NET object from each Create method. No Create method caches or reuses what it
 * returns, so callers own every object they get.
 */
using System;
using System.Data.Common;

namespace ProviderMetadata
{
  internal class JsonProviderFactory : DbProviderFactory
  {
    #region static Singleton
    public static JsonProviderFactory Instance = null; // singleton instance -- thread-safe
    public static System.Object SyncRoot = new System.Object(); // object used for locking
    /// <summary>
    /// The runtime runs a static constructor only once, before Instance is first read, so Instance
    /// is already set when callers use it.
    /// </summary>
    static JsonProviderFactory()
    {
      lock (SyncRoot) // lock object
      {
        if (Instance == null)
          Instance = new JsonProviderFactory(); // create new instance
      }
    }
    /// <summary>
    /// Because the constructor is private, the static constructor is the only place an instance is
    /// created.
    /// </summary>
    private JsonProviderFactory() { }   // constructor not exposed
    #endregion

    public override bool CanCreateDataSourceEnumerator
    {
      get
      {
        bool canCreate = false;
        return canCreate;
      }
    }
    public override DbCommand CreateCommand()
    {
      DbCommand command = new JsonCommand();
      return command;
    }
    public override DbCommandBuilder CreateCommandBuilder()
    {
      DbCommandBuilder builder = new JsonCommandBuilder();
      return builder;
    }
    public override DbConnection CreateConnection()
    {
      DbConnection connection = new JsonConnection();
      return connection;
    }
    public override DbDataAdapter CreateDataAdapter()
    {
      DbDataAdapter adapter = new JsonDataAdapter();
      return adapter;
    }
    public override DbDataSourceEnumerator CreateDataSourceEnumerator()
    {
      DbDataSourceEnumerator enumerator = new JsonDataSourceEnumerator();
      return enumerator;
    }
    public override DbParameter CreateParameter()
    {
      DbParameter parameter = new JsonParameter();
      return parameter;
    }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder()
    {
      DbConnectionStringBuilder builder = new JsonConnectionStringBuilder();
      return builder;
    }
  }
}
