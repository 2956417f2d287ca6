/*
 * Runs one request call against a named item and retries it after a delay whenever an Er is thrown
 * directly or is wrapped inside an RSBException. j must run first to set the context M, the base
 * delay and the attempt limit; until then one attempt runs and nothing is logged. Each failed
 * attempt sleeps, then RecordRetry counts it, keeps the error and may double the delay. Once the
 * limit is reached, the last kept error is thrown.
 */
using System;
using MelmeTro;
using System.Threading;

namespace dwo240f
{
  internal class gqP : VE
  {
    private int attempt;
    private int retryDelay;
    private int maxAttempts;
    private int authRetries;
    private string name;
    private RSBItem item;
    private Exception lastError;
    protected internal fk M;

    public gqP(string name, RSBItem item)
    {
      this.item = item;
      this.name = name;
      this.attempt = 0;
      authRetries = 0;
      maxAttempts = 1;
    }

    public void gr(gJB request)
    {
      bool succeeded = false;
      gOY.cb call = (gOY.cb)request.EX();
      // Each call starts with a full budget of retries and no error from an earlier call.
      this.attempt = 0;
      this.lastError = null;
      // With maxAttempts = 3 (gqW.o returned 2), up to three tries run; if maxAttempts is not
      // positive, no try runs and the method returns without throwing.
      while (this.attempt < maxAttempts)
      {
        Er retryError = null;
        try
        {
          this.Execute(call);
          this.attempt = 0;
          this.retryDelay = gqW.w(this.M);
          succeeded = true;
          break;
        }
        catch (Er ex)
        {
          retryError = ex;
        }
        catch (RSBException ex)
        {
          Exception authError = LA.TD(ex, typeof(AX));
          // authRetries is never reset, so at most two of these in-place re-runs happen over the
          // whole life of this instance.
          bool giveUp = (authError == null || !(authRetries < 2));
          if (!giveUp)
          {
            if (authError is qZ)
            {
              var refresh = new gsV(M, null);
              refresh.t(gsg.t);
            }
            // This re-run is outside the try, so any exception it throws leaves the method at
            // once, with no Er retry.
            this.Execute(call);
            authRetries++;
            succeeded = true;
            break;
          }
          else
          {
            retryError = this.FindRetryError(ex);
            bool noRetry = retryError == null;
            if (noRetry)
            {
              throw;
            }
          }
        }
        finally
        {
          bool hasRetry = retryError != null;
          if (hasRetry)
          {
            // A positive n() replaces the delay (n = 300 sleeps 300 ms); zero or negative keeps
            // the current delay.
            bool hasDelay = retryError.n() > 0;
            if (hasDelay)
            {
              this.retryDelay = retryError.n();
            }
            System.Threading.Thread.Sleep(this.retryDelay);
            this.RecordRetry(retryError);
          }
        }
      }

      bool failed = !succeeded;
      if (failed)
      {
        bool hasError = lastError != null;
        failed = hasError;
      }
      if (failed)
      {
        throw this.lastError;
      }
    }

    public string Z()
    {
      string result = this.name;
      return result;
    }

    internal void j(fk context)
    {
      this.M = context;
      this.retryDelay = gqW.w(M);
      // The +1 turns the configured retry count into a total attempt count.
      maxAttempts = gqW.o(M) + 1;
    }

    private void Execute(gOY.cb call)
    {
      bool isOperation = call.D is RSBOperation;
      if (isOperation)
        this.ExecuteOperation((RSBOperation) call.D, call);
      else
      {
        bool isStatement = call.D is String;
        if (isStatement)
          this.ExecuteStatement((string) call.D, call);
        else
          throw hN.w("CoreException", "Unsupported operation.");
      }
    }

    private void ExecuteOperation(RSBOperation operation, gOY.cb call)
    {
      call.brc.Call(operation, item);
    }

    private void ExecuteStatement(string statementName, gOY.cb call)
    {
      SchemaFile statement = call.brd.AO(statementName);
      bool notFound = statement == null;
      if (notFound)
        throw hN.w("CoreException", "Unsupported operation.");
      RSBItem input = call.brc.GetInputItem();
      ((JWL)(object)input).PM(true);
      LA.bP(item, input, false);
      ((JWL)(object)input).PM(false);

      // When LA.Gh rejects V, the statement runs through a new JVB that writes into the call's
      // output instead of going through brc.Call.
      bool supported = LA.Gh(statement.V);
      if (supported)
        call.brc.Call(statement.H);
      else
      {
        JVB executor = new JVB((string)null);
        JWW output = ((JJs)(object) call.brc).j();
        executor.H(statement.a, statement.K, statement.V, null, null);
        executor.Pq(output);
      }
    }

    private void RecordRetry(Er error)
    {
      attempt += 1;
      // A negative n() doubles the delay for the next try, so 500 becomes 1000 and then 2000.
      bool noDelay = error.n() < 0;
      if (noDelay)
        retryDelay *= 2;
      lastError = error;
      bool hasLog = M != null;
      if (hasLog)
        M.gW(2, qC.X, hB.Q("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempt, LA.hx(error) }), new object[0]);
    }

    private Er FindRetryError(RSBException error)
    {
      // Only the inner exceptions are searched; the outer RSBException itself is never returned.
      Exception inner = error.InnerException;
      while (inner != null)
      {
        bool isRetry = inner is Er;
        if (isRetry)
          return (Er) inner;

        inner = inner.InnerException;
      }
      return null;
    }
  }
}
