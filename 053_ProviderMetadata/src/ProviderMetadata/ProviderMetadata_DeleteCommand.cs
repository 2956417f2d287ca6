/*
 * DeleteCommand initializes the command, then chooses one of two delete paths. If the query has a
 * C() reference, it deletes through a RecordOperator; otherwise ExecuteDelete runs. It then runs
 * the registry operation with itself as the sink and reports results. When a client was used,
 * reporting goes through ConnectorUtil.Am; otherwise the pending operation count is reported.
 * ExecuteCommand initializes, registers types and hands the context to ConnectorUtil.Ab.
 */
using System;
using System.Data.Common;

namespace ProviderMetadata
{
internal abstract class DeleteCommand : CoreCommand,IDeleteRunner,IOperationSink,IRecordOperation
{
protected internal RecordOperator Client;
protected internal string ObjectKey;
public abstract void ExecuteDelete();
public virtual void Delete(ExecutionContext context)
{
DeleteInternal(context);
DeleteCore();
}
public virtual void DeleteInternal(ExecutionContext context)
{
Initialize(context);
HttpMethod = "delete";
Path = "/";
}
public virtual void DeleteCore()
{
OperationResult result;
if (Query.xJ().C() != null)
{
ObjectKey = Query.xJ().C().n();
Client = Connection.GZ();
try
{
// An empty key skips the client call, so DeleteByReference receives null.
result = StringHelper.Tm(ObjectKey) ? null : Client.S(new OperationRequest(ObjectKey));
}
catch (System.Exception ex)
{
// Any client failure is rethrown as a ConnectorException built from ExceptionHelper.O.
throw new ConnectorException(ExceptionHelper.O(ex));
}
DeleteByReference(result);
}
else
{
this.ExecuteDelete();
}
// With a registry, the settings carry the object id, path "/" and method "delete" before the
// operation runs.
if (Registry != null)
{
Settings.BX(ObjectId);
Settings.h(Path);
Settings.C(HttpMethod);
this.ApplyOperation(Registry, Properties, this, Settings);
}
if (Client != null)
{
ConnectorUtil.Am(this.Keys, Client, Records);
}
else
{
// Reports the number of pending rows and the rows themselves. If there are none but HasPending is
// set, a count of 1 is reported.
if (this.PendingOperations.IE() > 0) {
ResultWriter.f(this.Request, this.PendingOperations.IE());
ResultWriter.R(this.Request, this.PendingOperations);
}
else if (HasPending) {
ResultWriter.f(this.Request, 1);
}
}
}
public virtual void DeleteByReference(OperationResult result)
{
throw new JsonStreamException("Generic Delete", "You must override this method.");
}
public virtual void DeleteRecord(OperationContext row)
{
throw new JsonStreamException("Generic Delete", "You must override this method.");
}
/// <summary>
/// Rows reaching the sink use DeleteRecord only when a client was created; otherwise Request.Jo()
/// completes the row.
/// </summary>
public virtual void DispatchDelete(OperationContext row)
{
if (this.Client != null)
{
DeleteRecord(row);
}
else
{
this.CompleteWithoutRecord(row);
}
}
protected internal ColumnMappingList<OperationContext> Records = new ColumnMappingList<OperationContext>();
protected internal ResultColumn[] Keys = null;
protected internal bool HasPending = false;
public virtual void CompleteWithoutRecord(OperationContext row)
{
Request.Jo();
}
public string GetNullContinuation()
{
string result = null;
return result;
}
}
internal abstract class ExecuteCommand : CoreCommand,IRecordOperation
{
public virtual void Execute(ExecutionContext context)
{
Initialize(context);
// This RegisterTypes hides the base method instead of overriding it, so Initialize has already run
// CommandBase's version. This call reaches this version or its overrides.
RegisterTypes();
ConnectorUtil.Ab(context, new KeyedList<string, wLC>(), new object());
}
public override void CreateHandlers()
{
}
public virtual void RegisterTypes()
{
}
public string GetEmptyContinuation()
{
string result = "";
return result;
}
}
}
