/*
 * Forwards most provider, sink and result-provider calls to a wrapped BaseProvider, and retries
 * many of them after one kind of failure. A guarded call first runs f, with AccessMode.Read for
 * reads or AccessMode.Write for Prepare and OpenCursor. Finish runs i instead. It then delegates
 * to the inner provider. When that throws SinkException, HO matches it against OAuthException and
 * E returns nonzero, cj runs and the same public method is called again recursively; any other
 * SinkException is rethrown. With no inner provider, calls do nothing or return a fixed default:
 * an empty array, null, -1 or true, depending on the method.
 */
using System.Web;
using System.Management;
using System.Data.Common;
using System.Windows.Forms;

namespace QueryEngine
{
    /// <summary>
    /// CryptoHelper is the single base class, so BaseProvider, like IStateSink and IResultProvider,
    /// must be an interface here, and the proxy can stand wherever the inner provider could.
    /// </summary>
    internal sealed class RetryingProxy : CryptoHelper, BaseProvider, IStateSink, IResultProvider
    {
        /// <summary>
        /// Assigned only in the constructor and possibly null, which every forwarding method checks
        /// before calling through it.
        /// </summary>
        private BaseProvider inner;

        /// <summary>
        /// options go to the CryptoHelper base constructor; provider is stored as given, with no
        /// null check.
        /// </summary>
        public RetryingProxy(AdapterOptions options, BaseProvider provider) : base(options)
        {
            this.inner = provider;
        }

        public bool ReadNext()
        {
            // f runs before the try, so an exception thrown by f itself is not caught by the retry
            // handler below.
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    return this.inner.ReadNext();
                }
            }
            catch (SinkException ex)
            {
                // Retry only when HO matches the exception against OAuthException and E is
                // nonzero, with cj run first. Nothing in this method counts attempts, so each
                // matching failure nests one more recursive call.
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    // Retrying through the public method repeats the f call and the null check,
                    // not just the inner call.
                    return this.ReadNext();
                }
                // A bare throw rethrows the SinkException with its original stack trace.
                throw;
            }
            // Reached only when inner is null, in which case ReadNext reports true.
            return true;
        }

        /// <summary>
        /// Same guard-and-retry pattern as ReadNext; the retry passes the same enabled value, and a
        /// null inner makes the call a no-op.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    this.inner.SetEnabled(enabled);
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    this.SetEnabled(enabled);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// A retried Flush re-enters through f exactly like the first attempt; with no inner
        /// provider it does nothing.
        /// </summary>
        public void Flush()
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    this.inner.Flush();
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    this.Flush();
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Release does not clear the inner reference, so GetInner still returns the same provider
        /// afterwards.
        /// </summary>
        public void Release()
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    this.inner.Release();
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    this.Release();
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same read-mode guard and recursive retry as Flush; non-matching SinkExceptions propagate
        /// through the else branch.
        /// </summary>
        public void Rollback()
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    this.inner.Rollback();
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    this.Rollback();
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the wrapped provider directly, without f or retry; the result may be null.
        /// </summary>
        public BaseProvider GetInner()
        {
            return this.inner;
        }

        /// <summary>
        /// With no inner provider this returns -1.
        /// </summary>
        public int Position()
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    return this.inner.Position();
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    // The retried call's value is returned, so the -1 default applies only when
                    // inner is null.
                    return this.Position();
                }
                throw;
            }
            return -1;
        }

        public void Seek(int offset)
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    this.inner.Seek(offset);
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    // The same offset is passed again on retry; nothing here checks its range.
                    this.Seek(offset);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Forwarded without f and without the retry handler, so any exception from the inner
        /// provider reaches the caller unchanged.
        /// </summary>
        public void Attach(ConnectionHandle handle)
        {
            if (this.inner != null)
            {
                this.inner.Attach(handle);
            }
        }

        /// <summary>
        /// Does nothing and is not forwarded to the inner provider.
        /// </summary>
        public void OnIdle()
        {}

        public TypeNameKey[] GetColumns()
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    return this.inner.GetColumns();
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    return this.GetColumns();
                }
                throw;
            }
            // A missing inner provider yields an empty array rather than null, so callers can
            // iterate without a null check. GetTables, QueryRows, GetViews, GetPrimaryKeys,
            // GetSequences and GetTriggers behave the same way.
            return new TypeNameKey[0];
        }

        public NamedDescriptor[] GetTables(string catalog)
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    return this.inner.GetTables(catalog);
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    return this.GetTables(catalog);
                }
                throw;
            }
            return new NamedDescriptor[0];
        }

        /// <summary>
        /// catalog, schema, table and columns reach the inner provider unchanged, both on the first
        /// call and on a retry.
        /// </summary>
        public CacheKey[] QueryRows(string catalog, string schema, string table, string[] columns)
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    return this.inner.QueryRows(catalog, schema, table, columns);
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    return this.QueryRows(catalog, schema, table, columns);
                }
                throw;
            }
            return new CacheKey[0];
        }

        public ColumnMetadata[] GetViews(string catalog, string schema, string table)
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    return this.inner.GetViews(catalog, schema, table);
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    return this.GetViews(catalog, schema, table);
                }
                throw;
            }
            return new ColumnMetadata[0];
        }

        /// <summary>
        /// Unlike the metadata methods around it, this has no f call and no retry, and it returns
        /// null rather than an empty array when inner is null.
        /// </summary>
        public IndexDefinition[] GetProcedures(string catalog, string schema, string table)
        {
            if (this.inner != null)
            {
                return this.inner.GetProcedures(catalog, schema, table);
            }
            return null;
        }

        /// <summary>
        /// Same bare forwarding as GetProcedures; kind is passed through without validation.
        /// </summary>
        public FieldDefinition[] GetForeignKeys(string catalog, string schema, string table, int kind)
        {
            if (this.inner != null)
            {
                return this.inner.GetForeignKeys(catalog, schema, table, kind);
            }
            return null;
        }

        public ColumnSpec[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    return this.inner.GetPrimaryKeys(catalog, schema, table);
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    return this.GetPrimaryKeys(catalog, schema, table);
                }
                throw;
            }
            return new ColumnSpec[0];
        }

        public ModuleDescriptor[] GetSequences(string catalog, string schema, string table)
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    return this.inner.GetSequences(catalog, schema, table);
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    return this.GetSequences(catalog, schema, table);
                }
                throw;
            }
            return new ModuleDescriptor[0];
        }

        public ScanSettings[] GetTriggers(string catalog, string schema, string table)
        {
            this.f(AccessMode.Read);
            try
            {
                if (this.inner != null)
                {
                    return this.inner.GetTriggers(catalog, schema, table);
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    return this.GetTriggers(catalog, schema, table);
                }
                throw;
            }
            return new ScanSettings[0];
        }

        /// <summary>
        /// Pure forwarding, returning null without an inner provider; Resolve below behaves the
        /// same way.
        /// </summary>
        public ConnectionHandle Translate(SessionContext context)
        {
            if (this.inner != null)
            {
                return this.inner.Translate(context);
            }
            return null;
        }

        public FunctionSignature Resolve(ConnectionHandle handle)
        {
            if (this.inner != null)
            {
                return this.inner.Resolve(handle);
            }
            return null;
        }

        /// <summary>
        /// One of the calls whose guard runs f with AccessMode.Write rather than Read.
        /// </summary>
        public DbConnection2 OpenCursor(ConnectionHandle handle, DataValueCollection values, int mode)
        {
            this.f(AccessMode.Write);
            try
            {
                if (this.inner != null)
                {
                    DbConnection2 cursor = this.inner.OpenCursor(handle, values, mode);
                    // HH is called with this proxy only on a non-null cursor; a null from the
                    // inner provider is returned as is.
                    if (cursor != null)
                    {
                        cursor.HH(this);
                    }
                    return cursor;
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    // The retry opens the cursor again from scratch, so HH runs only on the cursor
                    // returned by the successful attempt.
                    return this.OpenCursor(handle, values, mode);
                }
                throw;
            }
            // Reached only when inner is null.
            return null;
        }

        public void Prepare()
        {
            // Like OpenCursor, guarded with AccessMode.Write before delegating and retrying.
            this.f(AccessMode.Write);
            try
            {
                if (this.inner != null)
                {
                    this.inner.Prepare();
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    this.Prepare();
                }
                else
                {
                    throw;
                }
            }
        }

        public void Finish()
        {
            // Finish calls i instead of f; an exception from i is likewise outside the retry
            // handler, and each retry calls i again.
            this.i();
            try
            {
                if (this.inner != null)
                {
                    this.inner.Finish();
                }
            }
            catch (SinkException ex)
            {
                if (StringUtil.HO(ex, typeof(OAuthException)) && (this.E() != 0))
                {
                    this.cj();
                    this.Finish();
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// No f call and no retry; with no inner provider this is a no-op.
        /// </summary>
        public void Sync()
        {
            if (this.inner != null)
            {
                this.inner.Sync();
            }
        }

        /// <summary>
        /// The state argument is unused. t runs only when QX, given true and the value W returns
        /// for the "_nextpage_ensureoauth" key, returns true. Nothing is forwarded to inner.
        /// </summary>
        public void Receive(object state)
        {
            if (StringUtil.QX(this.W("_nextpage_ensureoauth"), true))
            {
                this.t();
            }
        }

        /// <summary>
        /// Ignores its value and does nothing.
        /// </summary>
        public void Apply(ValueWrapper value)
        {}

        public DbConnection2 LookupChild(string name)
        {
            // f runs with AccessMode.Write even when the inner provider is not an IResultProvider,
            // and no retry handler surrounds the lookup.
            this.f(AccessMode.Write);
            // A null inner or one lacking IResultProvider fails the is test, so the lookup yields
            // null; LookupSibling follows the same path.
            if ((this.inner is IResultProvider))
            {
                return (this.inner as IResultProvider).LookupChild(name);
            }
            return null;
        }

        public DbConnection2 LookupSibling(string name)
        {
            this.f(AccessMode.Write);
            if ((this.inner is IResultProvider))
            {
                return (this.inner as IResultProvider).LookupSibling(name);
            }
            return null;
        }

        /// <summary>
        /// Does nothing beyond the f call when inner is not an IResultProvider.
        /// </summary>
        public void Bind(string name)
        {
            this.f(AccessMode.Write);
            if ((this.inner is IResultProvider))
            {
                (this.inner as IResultProvider).Bind(name);
            }
        }
    }
}
