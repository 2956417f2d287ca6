/*
 * Exposes a Connection's settings under the "_connection" root. ReadProjectList answers a name
 * with a one-item list, or null when there is no value, with special handling for "_hashcode",
 * "connectionobject" and "_defaultlocation". ReadProjectValue writes only "_"-prefixed names other
 * than "_hashcode" back as connection properties; other names return null.
 */
namespace QueryRewriting {
internal  class ConnectionPropertyReader : IProjectReader {
internal Connection connection;
public ConnectionPropertyReader(Connection owner) : base() {
this.connection = owner;
}
public System.Collections.ArrayList ReadProjectList(System.String name) {
System.String value = null;
if (name.Equals("_hashcode")) {
value = this.connection.GetCustomSchemaName();
}
 else if (StringHelper.F(name, "connectionobject")) {
value = this.connection.GetRedactedConnectionString();
}
 else if (name.Equals("_defaultlocation")) {
value = this.connection.GetSettingString("Location");
if (value == null || value.Length == 0) {
// With no Location set, the path comes from the transport handle; any exception there leaves value
// null, so the caller gets null.
try {
value = new ConfigPath(this.connection.GetTransportHandle()).D();
}
 catch (System.Exception) {
}
}
 else {
if (value.StartsWith("file://")) {
value = StringUtil2.m(value);
}
}
}
 else {
value = this.connection.GetSettingString(name);
}
if (null == value) {
return null;
}
RowValues result = new RowValues();
result.Add(value);
return result;
}
public System.String ReadProjectValue(System.String name, System.String value) {
if (!name.StartsWith("_") || name.Equals("_hashcode")) {
return null;
}
 else {
this.connection.SetConnectionProperty(name, (System.Object)value);
return value;
}
}
public System.String[] ReadProjectNames() {
ResultList<System.String> names = this.connection.GetSettingKeys();
// "connectionobject" is added to the setting keys so the special name is listed too.
names.Add("connectionobject");
System.String[] result = names.Y(typeof(System.String));
return result;
}
public System.String ReadProjectRoot() {
System.String root = "_connection";
return root;
}
}
}
