/*
 * Three operation classes each return a descriptor string from Fh, listing their inputs and
 * outputs. In ah, each one reads the "connection" value from its input through wy and passes
 * itself, the input and that value to one static call on another class. mmB holds a set of fields
 * with preset defaults. mmZ holds shared string keys.
 */
using System;
using System.Data.Common;
using System.Security;
using System.Management;

using cpo160G;


namespace cpo160G {
  class mmW : Pu, Px {
    public string Fh(){
      // The descriptor declares connection as required, table as required, and listpseudocolumns
      // with default FALSE. The output name is a wildcard.
      String info = "<rsb:info desc='Gets the column descriptor for the table specified. Uses the internal cache if applicable.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name=table desc='The table for which to list the columns.' req='true'/><input name=listpseudocolumns desc='Should be listing pseudo column?' value='TRUE, FALSE' def='FALSE'/><output name='*:*' desc='The column listing.'/></rsb:info>";
      return info;
    }

    public void ah(mhI input){
      // Only connection is read here. The whole input object is also passed on, so AW.E can reach
      // table and listpseudocolumns itself.
      AW.E(this, input, input.wy("connection"));
    }
  }
}
namespace cpo160G {
  class mmA : Pu, Px {
    public string Fh(){
      // The tableorview input defaults to ALL and offers ALL, TABLES or VIEWS.
      String info = "<rsb:info desc='Gets the tables available in the provider.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='tableorview' desc='The types (tables or views) that should be listed.' def='ALL' values='ALL, TABLES, VIEWS'/><output name='*:*' desc='The table listing.'/></rsb:info>";
      return info;
    }

    public void ah(mhI input){
      // As with mmW, the input is passed whole alongside the connection value already read from
      // it.
      AA.n(this, input, input.wy("connection"));
    }
  }
}
namespace cpo160G {
  class mmF : Pu, Px {
    public string Fh(){
      // The failwitherror input defaults to true, and the single output is named result.
      String info = "<rsb:info desc='Tests the connection string parameter by attempting to establish a connection.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name=failwitherror desc='Whether or not the operation should throw an exception if attempt to connect fails.' def='true'/><output name='result' desc='True or False to indicate if the connection attempt succeded or failed.'/></rsb:info>";
      return info;
    }

    public void ah(mhI input){
      FF.E(this, input, input.wy("connection"));
    }
  }
}
namespace cpo160G {
  class mmB {
    /// <summary>
    /// f starts at -1 and p at 60, and every string field starts as null.
    /// </summary>
    public int f = -1;
    public string bcq = null;
    public string e = null;
    public string w = null;
    public string O = null;
    public string k = null;
    public string bcr = null;
    public int p = 60;
    public string D = null;
    public string q = null;
    public string b = null;
    public string P = null;
    public string U = null;
    public string H = null;
    public string I = null;
    public string a = null;

    /// <summary>
    /// r, o and y are static, so one value of each (0, 1 and 2) is shared by all instances.
    /// </summary>
    public static int r = 0;
    public static int o = 1;
    public static int y = 2;
  }
}
namespace cpo160G {
  sealed class mmZ {
    /// <summary>
    /// These keys are mutable static fields, so an assignment anywhere changes them for every
    /// reader.
    /// </summary>
    public static string l = "user";
    public static string r = "password";
    public static string C = "authmethod";
    public static string F = "roles";
    public static string O = "authtoken";
    public static string E = "x-melmetro-authtoken";
    public static string a = "script";

    /// <summary>
    /// A second group of keys follows the user and credential keys above.
    /// </summary>
    public static string P = "method";
    public static string k = "allow";
    public static string Q = "errormessage";
    public static string D = "errorcode";
  }
}
