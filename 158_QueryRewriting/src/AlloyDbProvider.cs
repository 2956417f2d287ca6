/*
 * Supplies a data-access implementation in which the data object, the provider name and the
 * data-access name are all fixed strings. A static check tells whether a connection string refers
 * to this provider.
 */
using System;
using System.ComponentModel;

namespace QueryRewriting
{
  /// <summary>
  /// CDATAAlloyDBDataAccess
  /// 
  /// </summary>
  internal class AlloyDbProvider : DataAccessBase
  {
    
    public AlloyDbProvider(ConfigReader parentDataAccess) : base(parentDataAccess)
    {
    }

    /// <summary>
    /// Host, port and properties are ignored. Every call creates the object from the same invariant
    /// name that GetProviderName returns.
    /// </summary>
    protected internal override DataObject CreateDataObject(string host, string port, LookupTable<string, string> properties)
    {
      DataObject result = DataObject.Create("System.Data.CData.AlloyDB");
      return result;
    }
    #region Getting property information

    public override string GetProviderName()
    {
      string propName = "System.Data.CData.AlloyDB";
      return propName;
    }
    

    #endregion
    public static bool IsAlloyDbName(string connectionString)
    {
      // Null or empty input gives false. Otherwise a case-insensitive substring match anywhere in
      // the string is enough.
      bool succ = !StringUtil.IsNullOrEmpty(connectionString) && (StringUtil.ContainsIgnoreCase(connectionString, "alloydb") || StringUtil.ContainsIgnoreCase(connectionString, "System.Data.CData.AlloyDB"));
      return succ;
    }
    public override String GetDataAccessName()
    {
      String dmvName = "CDATAAlloyDBDataAccess";
      return dmvName;
    }
  }
}
