/*
 * Prepares the session via t() and L(). When session.m is set, it runs the uH() SQL with default
 * behavior and returns the reader wrapped under the table name DUAL with F(false) applied. With no
 * connection it returns EmptyResult.
 */
using System;
using System.Data;

namespace CacheProvider {
  internal sealed class CacheSchemaLoader : CacheCommandBase {
    protected internal override CommandResult RunCommand() {
      CacheSession session = this.N.xF();

      session.t();

      CacheConnection connection = session.m;

      IDataReader reader;
      try {
        if (connection != null) {
          connection.x();
        }
        session.L();
        if (connection != null) {
          reader = connection.u(this.c.uH().V(), CommandBehavior.Default, this.e);
          CacheDataReader dataReader = this.WrapReader(connection, "DUAL", reader);
          dataReader.F(false);
          CommandResult schemaResult = dataReader;
          return schemaResult;
        }
      }
      catch (System.Exception ex) {
        // On failure each of the six asys_ tables is passed to connection.O in its own try, so one
        // failure does not skip the rest; the original exception is then rethrown.
        string[] systemTables = new String[6] { "asys_tables", "asys_tablecolumns", "asys_procedures", "asys_procedureparameters", "asys_constraints", "asys_constraintcolumns" };
        for (int i = 0; i < systemTables.Length; i++) {
          try {
            connection.O(systemTables[i]);
          }
          catch (System.Exception) {
          }
        }
        if (connection != null) {
          connection.n();
        }
        throw ProviderErrors.M(ex);
      }

      CommandResult result = new EmptyResult();
      return result;
    }
  }
}
