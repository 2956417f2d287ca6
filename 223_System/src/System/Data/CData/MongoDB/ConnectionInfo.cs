/*
 * Holds one named connection string pair, as DesignUtil.GetConnections builds for each matching
 * IDE data connection; both values are stored as given and either can be replaced later.
 */
namespace System.Data.CData.MongoDB
{
  public class ConnectionInfo 
  {

    string _connectionName;
    string _connectionString;
    public ConnectionInfo(string cname, string cstring)
    {
      _connectionName = cname;
      _connectionString = cstring;
    }

    //ConnectionName 
    public string ConnectionName
    {
      get
      {
        return _connectionName;
      }
      set
      {
        _connectionName = value;
      }
    }
  
    //ConnectionString 
    public string ConnectionString
    {
      get
      {
        return _connectionString;
      }
      set
      {
        _connectionString = value;
      }
    }
  
  }
}
