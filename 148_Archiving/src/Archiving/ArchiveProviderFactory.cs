/*
 * Provides the ADO.NET provider factory for the archive classes. One shared instance is built in
 * the static constructor and published through Instance. Each Create method returns a fresh
 * Archive command, builder, connection, adapter, enumerator, parameter or connection-string
 * builder.
 */
using System.Data.Common;
namespace Archiving{
internal class ArchiveProviderFactory: DbProviderFactory{
public static ArchiveProviderFactory Instance;
public static object SyncRoot;
 private ArchiveProviderFactory(){
}
/// <summary>
/// Runs once before the type is first used. The monitor on SyncRoot uses the lockTaken pattern, so
/// Exit runs only if Enter actually took the lock, even if an exception is thrown in between.
/// </summary>
static ArchiveProviderFactory(){
Instance = null;
SyncRoot =  new object();
bool lockTaken = false;
object lockObject = default(object);
bool skip;
try{
System.Threading.Monitor.Enter((lockObject = SyncRoot), ref lockTaken);
skip = !(Instance == null);
if(!skip){
Instance = new ArchiveProviderFactory();
}	
}finally{
skip = !lockTaken;
if(!skip){
System.Threading.Monitor.Exit(lockObject);
}
}
}
public override bool CanCreateDataSourceEnumerator{
get{
 // Returns false, so DbProviderFactory callers that check this flag first will not go on to
 // request the enumerator that CreateDataSourceEnumerator can build.
 bool canCreate = false; 
return canCreate;
}
}
public override DbCommand CreateCommand() {
DbCommand command;
command = new ArchiveCommand();
return command;
}
public override DbCommandBuilder CreateCommandBuilder() {
DbCommandBuilder builder;
builder = new ArchiveCommandBuilder();
return builder;
}
public override DbConnection CreateConnection() {
DbConnection connection;
connection = new ArchiveConnection();
return connection;
}
public override DbDataAdapter CreateDataAdapter() {
DbDataAdapter adapter;
adapter = new ArchiveDataAdapter();
return adapter;
}
public override DbDataSourceEnumerator CreateDataSourceEnumerator() {
DbDataSourceEnumerator enumerator;
enumerator = new ArchiveDataSourceEnumerator();
return enumerator;
}
public override DbParameter CreateParameter() {
DbParameter parameter;
parameter = new ArchiveParameter();
return parameter;
}
public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
DbConnectionStringBuilder builder;
builder = new ArchiveConnectionStringBuilder();
return builder;
}
}
}
