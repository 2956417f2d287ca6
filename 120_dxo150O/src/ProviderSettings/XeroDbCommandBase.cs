using System;
using System.Data.Common;
namespace ProviderSettings {
///<summary>Represents a SQL statement to execute against a data source.</summary>
public abstract class XeroDbCommandBase : DbCommand {
internal System.Data.Common.DbDataReader DataReader;
internal abstract CommandParameterSet DeriveParameters ();
internal abstract SqlQueryParser GetSqlParser (string commandText);
internal abstract EvdeFenStatement GetEvdeFenStatement ();
internal abstract System.Collections.Hashtable GetContextVariables ();
/// <summary>
/// The finalizer swallows every exception, because an exception thrown from a finalizer would end
/// the process.
/// </summary>
~XeroDbCommandBase () {
try {
Dispose(false);
}
catch {
}
}
/// <summary>
/// This override is sealed, so subclasses add their cleanup in Close. Exceptions from Close are
/// swallowed so that base disposal and SuppressFinalize still run.
/// </summary>
protected sealed override void Dispose(bool disposing) {
try {
if (disposing) Close();
}
catch {
}
// The base class is given the disposing flag, so the finalizer path skips managed cleanup.
base.Dispose(disposing);
System.GC.SuppressFinalize(this);
}
protected virtual void Close () {
}
}
}
