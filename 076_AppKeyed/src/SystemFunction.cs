/*
 * Base for built-in functions, holding a static name-keyed registry. RegisterBuiltins must run
 * first. It adds both built-ins and hands each registered function to ccX.l. After that, Find and
 * IsRegistered can resolve them. Invoke evaluates a call by building a cXL query on the
 * connection.
 */
using System;

namespace App.Keyed {

  internal abstract class SystemFunction : MH {
    protected string FunctionName;
    protected SqlTypeInfo TypeInfo;

    public static void RegisterBuiltins() {
      Registry.A("COLLATIONNAME", new CollationNameFunction("COLLATIONNAME", SqlTypeInfo.yM(128, dUP.m(38735446068L))));
      Registry.A("SERVERPROPERTY", new ServerPropertyFunction("SERVERPROPERTY", SqlTypeInfo.yM(200, dUP.m(38735446068L))));
      // Every registry entry is passed on, including any added before this call.
      foreach (SystemFunction function in Registry.Values)ccX.l(function);
    }

    public static bool IsRegistered(string name) { return Registry.Contains(name); }

    public static SystemFunction Find(string name) {
      if (Registry.Contains(name)) { return Registry.s(name); }
      return null;
    }//f

    /// <summary>
    /// Both built-ins pass flags 16 and one as both minimum and maximum argument count.
    /// </summary>
    protected SystemFunction(string name, SqlTypeInfo typeInfo, int flags, int minArgs, int maxArgs) : base(name, flags, minArgs, maxArgs) {
      FunctionName = name;
      TypeInfo = typeInfo;
    }//f

    public SqlTypeInfo GetTypeInfo() {
      SqlTypeInfo info = TypeInfo;
      return info;
    }//f

    public static object Invoke(ConnectionInfo connection, FunctionExpression expression) {
      try {
        // Evaluation errors are wrapped as code 16 below.
        cXL query = cXL.G(connection, connection.A(), null, expression, "", null, null);
        return query.yf(null);
      } catch (Exception e) { throw new DatabaseException(16, ExceptionFormatter.u(e)); }
    }//f

    /// <summary>
    /// Shared by all callers. It stays empty until RegisterBuiltins runs, and until then Find
    /// returns null for every name.
    /// </summary>
    private static KeyedStore<string, SystemFunction> Registry = new KeyedStore<string, SystemFunction>();

  }  //cls

}   //nmsp
