/*
 * Creates driver exceptions through a shared default instance, and can swap an unknown column's
 * name for a mapped property name.
 */
using System;
using EvdeFen.OracleHCM;

namespace EvdeFen.OracleHCM {
  internal class RestErrorProcessor : ErrorProcessor {
    private TupleList<string, string> apiPropertyNames;

    protected internal RestErrorProcessor() {
      apiPropertyNames = new TupleList<string, string>();
    }

    public string Constraint(string key, string value) {
      string joinValue = value;
      string columnName;

      // Only UnknownColumn values are translated, and only when a non-empty mapping exists; any
      // other value is returned unchanged.
      if (key.Equals(ExceptionFactory.UnknownColumn)) {
        columnName = apiPropertyNames.Get(value);
        if (!String.IsNullOrEmpty(columnName)) 
          joinValue = columnName;
      }

      return joinValue;
    }

    public static DriverException Create(string code, string message, params object[] args) {
      DriverException exception = ExceptionFactory.Create(DefaultInstance, code, message, args);

      return exception;
    }

    public static RestErrorProcessor DefaultInstance = new RestErrorProcessor();
  }
}
