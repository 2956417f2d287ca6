/*
 * Base for update operations that send a patch request. ExecuteUpdate looks for a target table in
 * the parsed query. When one exists, it opens a connection handle and passes ApplyUpdate a
 * BatchRequest for that table; otherwise it calls the subclass's PrepareWithoutKey. After the
 * request, the affected rows are reported in one of three ways, chosen by whether connection is
 * set, PendingConfigs is non-empty, or isSingleRow is true. ProcessRow uses the same connection
 * field to route each row.
 */
using System;


namespace ConnectionProperties
{
  internal abstract class UpdateHandlerBase : CoreQueryOperation, CallDefinition, ILinkVisitor, IUpdateTarget
  {
    protected internal ResultList<IItem> rows = new ResultList<IItem>();
    protected internal ColumnInfo[] parameters = null;
    protected internal ConnectionHandle connection;
    protected internal string targetName;
    protected internal bool isSingleRow = false;

    public abstract void PrepareWithoutKey();

    public virtual void Execute(ContextHandle a)
    {
      Initialize(a);
      ExecuteUpdate();
    }

    public virtual void Initialize(ContextHandle a)
    {
      InitializeOperation(a);
      this.HttpMethod = "patch";
      RequestPath = "/";
    }

    public virtual void ExecuteUpdate()
    {
      ParameterSetSource a = this.FindTargetTable(this.Query);
      if (a != null)
      {
        // targetName and connection are set only on this path, and the later reporting and
        // ProcessRow depend on them.
        this.targetName = this.Query.UI().M().K();
        connection = ConnectionHandle.lV();

        BatchRequest o;
        
        try
        {
          // No BatchRequest is built when the target name fails the aE check. Any failure while
          // building one is rethrown as an OperationFailure.
          o = PropertyNameValidator.aE(this.targetName) ? null : connection.F(global::ConnectionProperties.TableName.E(this.targetName).U());
        }

        catch(Exception ex)
        {
          throw new OperationFailure(PropertyNameValidator.rO(ex));
        }
        ApplyUpdate(o);
      }
      else
      {
        PrepareWithoutKey();
      }
      // When the aE check holds for Identifier, the method returns before sending a request or
      // reporting rows.
      if (PropertyNameValidator.aE(Identifier))
      {
        return;
      }

      if (this.ResultMapper != null)
    {
        ResultSink.il(Identifier);
        ResultSink.AddRepeatElement(RequestPath);
        ResultSink.SetRequestType(this.HttpMethod);
        this.ApplyOperation(this.ResultMapper, Properties, this, ResultSink);
      }
      if (connection != null)
      {
        TypeMapper.E(parameters, connection, rows);
      }
      else if (PendingConfigs.Ap() > 0)
      {
        // PendingConfigs supplies both the affected-row count and the records that are written.
        AffectedRowsOperation.WriteAffectedRows(OperationContext, PendingConfigs.Ap());
        AffectedRowsOperation.WriteRecords(OperationContext, PendingConfigs);
      }
 else if (isSingleRow)
      {
        AffectedRowsOperation.WriteAffectedRows(OperationContext, 1);
      }
    }
        
    public virtual ParameterSetSource FindTargetTable(SqlParser a)
    {
     ParameterSetSource o = a.U();
       ParameterSetSource p;
    // A target exists only when the query's U() node is a MarkerNode; otherwise null is returned
    // and the no-key path is taken.
    if (o is MarkerNode)
    {
      p = a.UI().M();
    }
 else
    {
      p = null;
    }
      return p;
    }

    public virtual void ApplyUpdate(BatchRequest a)
    {
      // Subclasses that use the target-table path must override this, because the base always
      // throws.
      throw new QueueException("Generic Update", "You must override this method.");
    }

    public virtual void ApplyRow(IItem a)
    {
      throw new QueueException("Generic Update", "You must override this method.");
    }

    public virtual void ProcessRow(IItem a)
    {
      // Rows go to ApplyRow only when a connection was opened in ExecuteUpdate; otherwise
      // FinishRows calls op() for each row.
      if (connection != null)
      {
        ApplyRow(a);
      }
      else
      {
        FinishRows(a);
      }
    }

    public virtual void FinishRows(IItem a)
    {
      OperationContext.op();
    }

    public string GetNextLink()
    {
      string a = null;
      return a;
    }
  }
}
