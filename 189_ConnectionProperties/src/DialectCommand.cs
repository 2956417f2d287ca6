namespace ConnectionProperties;
using System;
using System.Data.Common;

public abstract class DialectCommand : global::System.Data.Common.DbCommand
{
    internal global::System.Data.Common.DbDataReader reader;

    internal abstract global::ConnectionProperties.ParameterCollection DeriveParameters();

    internal abstract global::ConnectionProperties.ResultMetadata GetSqlParser(string sql);

    internal abstract global::ConnectionProperties.EvdeFenStatement GetEvdeFenStatement();

    internal abstract global::System.Collections.Hashtable GetContextVariables();

    protected DialectCommand()
    {
    }

    /// <summary>
    /// The finalizer calls Dispose(false) and swallows any exception, so an exception never escapes
    /// the finalizer thread.
    /// </summary>
    ~DialectCommand()
    {
        try
        {
            this.Dispose(false);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Close runs only when called from Dispose, not from the finalizer. A failing Close
    /// is ignored, so base disposal always runs.
    /// </summary>
    protected sealed override void Dispose(bool disposing)
    {
        try
        {
            if (disposing) this.Close();
        }
        catch
        {
        }

        base.Dispose(disposing);
        GC.SuppressFinalize(this);
    }

    protected virtual void Close()
    {
    }
}
