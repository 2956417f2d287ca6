/*
 * Passes every execution and metadata call on to an inner IExecutionSource, so subclasses can
 * override only the calls they change. With no inner layer, each call falls back to a fixed
 * default: available is true, the timeout is 0, most metadata is an empty array, foreign keys,
 * statistics and execution results are null, and void calls do nothing. Detach never forwards, and
 * ReleaseConnection forwards only to an inner layer that implements IReleasable.
 */
using System.Data.SqlClient;

namespace QueryEngine {
internal abstract class ForwardingBase : IExecutionSource, IReleasable {
    /// <summary>
    /// Set by the constructor for derived classes; the forwarding in this class goes only through
    /// innerLayer.
    /// </summary>
    protected IResultSource connection;
    /// <summary>
    /// Null is allowed and selects the default in every method below.
    /// </summary>
    protected IExecutionSource innerLayer = null;

    public ForwardingBase(IResultSource source, IExecutionSource inner) {
        connection = source;
        innerLayer = inner;
    }


    /// <summary>
    /// With no inner layer to ask, the source reports itself available.
    /// </summary>
    public virtual bool IsAvailable() {
        bool flag;
        if (innerLayer != null) {
            flag = innerLayer.IsAvailable();
        } else {
            flag = true;
        }

        return flag;
    }

    public virtual void SetEnabled(bool n) {
        if (innerLayer != null) {
            innerLayer.SetEnabled(n);
        }
    }

    public virtual void Open() {
        if (innerLayer != null) {
            innerLayer.Open();
        }
    }

    public virtual void Close() {
        if (innerLayer != null) {
            innerLayer.Close();
        }
    }

    public virtual void Reset() {
        if (innerLayer != null) {
            innerLayer.Reset();
        }
    }

    /// <summary>
    /// Zero is returned when there is no inner layer to ask.
    /// </summary>
    public virtual int GetCommandTimeout() {
        int i;
        if (innerLayer != null) {
            i = innerLayer.GetCommandTimeout();
        } else {
            i = 0;
        }

        return i;
    }

    public virtual void SetCommandTimeout(int n) {
        if (innerLayer != null) {
            innerLayer.SetCommandTimeout(n);
        }
    }

    /// <summary>
    /// Unlike the other members, this does not forward. An override must call the inner layer
    /// itself if that layer has to be detached.
    /// </summary>
    public virtual void Detach() {
    }

    /// <summary>
    /// This and the other metadata lookups return empty arrays, not null, when there is no inner
    /// layer, so callers can loop over the result without a null check.
    /// </summary>
    public virtual DataTypeEntry[] GetDatabases() {
        DataTypeEntry[] t;
        if (innerLayer != null) {
            t = innerLayer.GetDatabases();
        } else {
            t = new DataTypeEntry[0];
        }

        return t;
    }

    public virtual IIndexInfo[] GetTables(string catalog) {
        IIndexInfo[] result;
        if (innerLayer != null) {
            result = innerLayer.GetTables(catalog); 
        } else {
            result = new IIndexInfo[0];
        }

        return result;
    }

    public virtual ITableEntry[] GetIndexes(string catalog, string schema, string table, string[] types) {
        ITableEntry[] result;
        if (innerLayer != null) {
            result = innerLayer.GetIndexes(catalog, schema, table, types);
        } else {
            result = new ITableEntry[0];
        }

        return result;
    }

    public virtual IColumnInfo[] GetProcedures(string catalog, string schema, string table, string name) {
        IColumnInfo[] result;
        if (innerLayer != null) {
            result = innerLayer.GetProcedures(catalog, schema, table, name);
        } else {
            result = new IColumnInfo[0];
        }

        return result;
    }

    public virtual IIndexEntry[] GetViews(string catalog, string schema, string table) {
        IIndexEntry[] result;
        if (innerLayer != null) {
            result = innerLayer.GetViews(catalog, schema, table);
        } else {
            result = new IIndexEntry[0];
        }

        return result;
    }

    /// <summary>
    /// Unlike the neighbouring lookups, this and GetStatistics return null rather than an empty
    /// array when there is no inner layer, so callers must check for null.
    /// </summary>
    public virtual ColumnRef[] GetForeignKeys(string catalog, string schema, string table) {
        ColumnRef[] result;
        if (innerLayer != null) {
            result = innerLayer.GetForeignKeys(catalog, schema, table);
        } else {
            result = null;
        }

        return result;
    }

    public virtual IForeignKeyInfo[] GetStatistics(string catalog, string schema, string table, int i) {
        IForeignKeyInfo[] result;
        if (innerLayer != null) {
            result = innerLayer.GetStatistics(catalog, schema, table, i);
        } else {
            result = null;
        }

        return result;
    }

    public virtual IProcedureInfo[] GetTriggers(string catalog, string schema, string table) {
        IProcedureInfo[] result;
        if (innerLayer != null) {
            result = innerLayer.GetTriggers(catalog, schema, table);
        } else {
            result = new IProcedureInfo[0];
        }

        return result;
    }

    public virtual IProcedureParameter[] GetSequences(string catalog, string schema, string table) {
        IProcedureParameter[] result;
        if (innerLayer != null) {
            result = innerLayer.GetSequences(catalog, schema, table);
        } else {
            result = new IProcedureParameter[0];
        }

        return result;
    }

    /// <summary>
    /// Prepare, Execute and ExecuteReader all return null without an inner layer. A chain that ends
    /// in a bare ForwardingBase therefore yields no cursor, handle or reader.
    /// </summary>
    public virtual IResultCursor Prepare(DbRequest request) {
        IResultCursor cursor;
        if (innerLayer != null) {
            cursor = innerLayer.Prepare(request);
        } else {
            cursor = null;
        }

        return cursor;
    }

    public virtual IRemoteHandle Execute(IResultCursor cursor) {
        IRemoteHandle handle;
        if (innerLayer != null) {
            handle = innerLayer.Execute(cursor);
        } else {
            handle = null;
        }

        return handle;
    }

    public virtual DataReader ExecuteReader(IResultCursor cursor, ExecutionContext context, int i) {
        DataReader reader;
        if (innerLayer != null) {
            reader = innerLayer.ExecuteReader(cursor, context, i);
        } else {
            reader = null;
        }

        return reader;
    }

    public virtual void Commit() {
        if (innerLayer != null) {
            innerLayer.Commit();
        }
    }

    public virtual void Rollback() {
        if (innerLayer != null) {
            innerLayer.Rollback();
        }
    }

    public virtual void Flush() {
        if (innerLayer != null) {
            innerLayer.Flush();
        }
    }

    /// <summary>
    /// Returns the wrapped layer itself, which lets callers walk down a chain of nested layers.
    /// </summary>
    public virtual IExecutionSource GetInnerLayer() {
        IExecutionSource inner = innerLayer;
        return inner;
    }
    public virtual void AttachStatement(IResultCursor cursor) {
        if (innerLayer != null) {
           innerLayer.AttachStatement(cursor);
        }
    }

    /// <summary>
    /// The type test also covers a null inner layer, since null is not IReleasable. An inner layer
    /// without IReleasable is left alone.
    /// </summary>
    public virtual void ReleaseConnection() {
        if (innerLayer is IReleasable) {
            ((IReleasable)innerLayer).ReleaseConnection();
        }
    }
 
}
}
