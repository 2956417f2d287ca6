/*
 * Holds public string and flag fields for a typed item. u() translates the H type name through a
 * shared static map, and Wl makes a field-by-field copy.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;

namespace rho230R
{
  public class LBW : LiU {
    public string u()
    {
      string returnValue = ToTypeName(this.H);
      return returnValue;
    }
    public object Wl()
    {
      // Copies every field except bzl, which stays null in the copy.
      LBW copy = new LBW();
      copy.B = B;
      copy.c = c;
      copy.x = x;
      copy.H = this.H;
      copy.y = y;
      copy.p = this.p;
      copy.V = this.V;
      copy.t = this.t;
      copy.i = i;
      copy.T = T;
      return copy;
    }
    public string B = "";
    public string c = "";
    public string x = null;
    public string H = "";
    public string y = "";
    public bool p = true;
    public bool V = false;
    public bool t = false;
    public string i = "";
    public string T = null;
    public string bzl = null;
    public LBW()
    {
    }
    private static tAG<string, string> GetTypeMap()
    {
      // The lock lets only one thread fill the shared map. It is filled on the first call, when
      // typeMap.e() returns zero, and reused after that.
      lock (typeMap)
      {
        if (typeMap.e() == 0)
        {
          typeMap.e("BIT", "bool");
          typeMap.e("TINYINT", "int");
          typeMap.e("SMALLINT", "int");
          typeMap.e("INT", "int");
          typeMap.e("INTEGER", "int");
          typeMap.e("DOUBLE", "double");
          typeMap.e("BIGINT", "long");
          typeMap.e("FLOAT", "double");
          typeMap.e("DECIMAL", "decimal");
          typeMap.e("NUMERIC", "double");
          typeMap.e("DATE", "datetime");
          typeMap.e("TIME", "datetime");
          typeMap.e("TIMESTAMP", "datetime");
          typeMap.e("DATETIME", "datetime");
          typeMap.e("VARCHAR", "string");
          typeMap.e("TEXT", "string");
          typeMap.e("NVARCHAR", "string");
          typeMap.e("LONGTEXT", "string");
          typeMap.e("CHAR", "string");
          typeMap.e("UUID", "string");
          typeMap.e("BINARY", "binary");
          typeMap.e("VARBINARY", "varbinary");
        }
      }
      var returnValue = typeMap;
      return returnValue;
    }
    private static string ToTypeName(string type)
    {
      // Lookup uses the upper-cased name, so "varchar" becomes "VARCHAR" and maps to "string". The
      // default empty H, or any unlisted name, throws the LEV.H error, and a null H throws on
      // ToUpper.
      string tempType = type.ToUpper();
      var types = GetTypeMap();
      if (types.ContainsKey(tempType))
      {
        string returnValue = GetTypeMap().o(tempType);
        return returnValue;
      }
      else
      {
        throw LEV.H("QueryException", "The value [{0}] is not valid as a data type.", tempType);
      }
    }
    private static tAG<string, string> typeMap = new tAG<string, string>();
  }
}
