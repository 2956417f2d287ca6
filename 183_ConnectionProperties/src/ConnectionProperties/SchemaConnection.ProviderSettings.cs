/*
 * Holds provider settings read from a SchemaConnection into public fields, loaded by Configure and
 * kept until Reset. Configure uses double-checked locking on this instance: the unlocked check
 * skips the lock once the values are loaded, and the check under the lock stops a second thread
 * from loading them again after the first has finished. Reset only clears the flag, so the next
 * Configure rereads every value from whichever connection it is given.
 */
using System;
using System.Data.Common;

namespace ConnectionProperties {
  using ConnectionProperties;
  
  internal partial class SchemaConnection
  {
    protected internal sealed partial class ProviderSettings
    {
      public System.Nullable<int> DefaultColumnSize;
      public System.Nullable<int> DefaultDecimalPrecision;
      public System.Nullable<int> DefaultDecimalScale;
      public System.Nullable<int> DefaultTimestampScale;
      public System.Nullable<int> BooleanColumnSize;
      public System.Nullable<int> DateTimeColumnSize;
      public System.Nullable<int> TimeColumnSize;
      public System.Nullable<int> DateColumnSize;
      public string SchemaNameSeparator;
      public string LogModules;
      internal System.Nullable<int> ColumnLimit;
      public System.Nullable<int> MaxPrecision;
      public System.Nullable<int> MaxKeyColumnSize;
      public System.Nullable<bool> Offline;
      public System.Nullable<bool> QueryPassthrough;
      public System.Nullable<bool> DisableTelemetry;
      public bool ReturnCatalog;
      public bool ReturnSchema;
      public bool ReturnViewsAsTables;
      public bool MapResultColumnsAsOutParameters;
      public string BrowsableSchemas;
      public string TableFilter;
      public string ViewFilter;
      public bool UpperCaseIdentifiers;
      public bool ConvertDateTimeToGmt;
      /// <summary>
      /// False until Configure has assigned every field; Reset sets it back to false.
      /// </summary>
      private bool configured;
      public ProviderSettings() {
        configured = false;
      }

      public void Configure(SchemaConnection connection) {
        if (!configured) {
          bool locked = false;
          try {
            System.Threading.Monitor.Enter(this, ref locked);
            // Another thread may have finished loading while this one waited for the lock.
            if (configured) {
              return;
            }

            DefaultColumnSize = L(connection, "defaultcolumnsize");
            DefaultDecimalPrecision = L(connection, "defaultdecimalprecision");
            DefaultDecimalScale = L(connection, "defaultdecimalscale");
            DefaultTimestampScale = L(connection, "defaulttimestampscale");
            this.BooleanColumnSize = L(connection, "booleancolumnsize");
            DateTimeColumnSize = L(connection, "datetimecolumnsize");
            this.DateColumnSize = L(connection, "datecolumnsize");
            this.TimeColumnSize = L(connection, "timecolumnsize");
            SchemaNameSeparator = this.Q(connection);
            LogModules = ReadLogModules(connection);
            MaxPrecision = L(connection, "maxprecision");
            MaxKeyColumnSize = L(connection, "MaxKeyColumnSize");
            Offline = E(connection, "offline");
            QueryPassthrough = E(connection, ProviderConfiguration.StringTable.M(ProviderOption.QueryPassthrough, "QueryPassthrough"));
            DisableTelemetry = E(connection, "DisableTelemetry");
            // The value from E is kept when it has one; O is consulted only when it does not.
            if (!DisableTelemetry.HasValue) {
              DisableTelemetry = this.O("DisableTelemetry");
            }

            // The second argument is true only for ReturnCatalog and ReturnSchema; every other
            // flag read through nm passes false.
            ReturnCatalog = connection.nm("ReturnCatalog", true);
            this.ReturnSchema = connection.nm("ReturnSchema", true);
            ReturnViewsAsTables = connection.nm("ReturnViewsAsTables", false);
            MapResultColumnsAsOutParameters = connection.nm("MapResultColumnsAsOutParameters", false);
            BrowsableSchemas = connection.ll("BrowsAbleSchemas");
            TableFilter = connection.ll("Tables");
            this.ViewFilter = connection.ll("Views");
            UpperCaseIdentifiers = connection.nm("UpperCaseIdentifiers", false);
            ConvertDateTimeToGmt = connection.nm("convertdatetimetogmt", false);
            // Set last, so an exception from any read leaves the flag false; the finally block
            // still releases the lock and the next call loads everything again.
            configured = true;
          } finally {
            if (locked) {
              System.Threading.Monitor.Exit(this);
            }
          }
        }
      }

      /// <summary>
      /// Takes no lock and keeps the current field values, which stay readable until a later
      /// Configure replaces them.
      /// </summary>
      public void Reset() {
        configured = false;
      }

      private string ReadLogModules(SchemaConnection connection) {
        string modules = connection.ll("Logmodules");
        return modules;
      }
    }
  }
}
