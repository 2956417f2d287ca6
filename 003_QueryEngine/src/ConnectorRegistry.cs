using System;

namespace QueryEngine {
internal class ConnectorRegistry {
public static TypedHashtable<string,  System.Type> OperationTypes = null;

public static TypedHashtable<string,  System.Type> ConnectionTypes = null;

/// <summary>
/// Query mode adds a ConnectionAdapter between the schema provider and the delegating source; any
/// other mode skips it.
/// </summary>
public static IExecutionContext CreateReaderPipeline(EMi mode) {
  IExecutionContext connection = default(IExecutionContext);
  IExecutionContext pipeline = default(IExecutionContext);
  if (mode == EMi.Query) {
  connection = new SysConnection(null);
  IExecutionContext schema = new RsdSchemaProvider(connection);
  IExecutionContext adapter = new ConnectionAdapter(schema);
  pipeline = new DelegatingSource(adapter);
  } else {
  connection = new SysConnection(null);
  IExecutionContext schema = new RsdSchemaProvider(connection);
  pipeline = new DelegatingSource(schema);
  }
  return pipeline;
}

/// <summary>
/// Registers the operation names the host uses to find command types, and the date format for
/// parsing the service's timestamps.
/// </summary>
static ConnectorRegistry() {
  OperationTypes = new TypedHashtable<string, System.Type>();
  Settings = new EDD();
  ConnectionTypes = null;
  Settings.r(SettingKey.DateTimeKind, EtO.r);
  Settings.r(SettingKey.CaseSensitive, false);
  string[] dateFormats = new string[1];
  dateFormats[0] = "yyyy-MM-dd'T'HH:mm:sszzzz";
  Settings.r(SettingKey.DateTimeFormats, dateFormats);
  OperationTypes.Set("MELMETRO.BINGADOOPS.SELECT", typeof(SelectCommand));
  OperationTypes.Set("MELMETRO.BINGADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
}

public ConnectorRegistry() {
}

public static EDD Settings;
}
}
