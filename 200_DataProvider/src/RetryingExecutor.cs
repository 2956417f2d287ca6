using System.Threading;

namespace DataProvider {
  /// <summary>
  /// Represents a request to get its response.
  /// </summary>
  internal class RetryingExecutor : IEntryLoader {

    /// <summary>
    /// The command that is executing.
    /// </summary>
    private IDatabase command;

    /// <summary>
    /// The number of executions done.
    /// </summary>
    private int attempts;

    /// <summary>
    /// The current backoff amount of time before starting the request.
    /// </summary>
    private int backoff;

    /// <summary>
    /// The maximum retries that can be done.
    /// </summary>
    private int maxRetries;

    /// <summary>
    /// The number of failed connection retries.
    /// </summary>
    private int connectionFailures;

    /// <summary>
    /// The internal request.
    /// </summary>
    private IEntryLoader request;

    /// <summary>
    /// The errors occurred during the execution.
    /// </summary>
    private RecordList2<ParseErrorDetails> errors;

    /// <summary>
    /// Initializes a new instance of the <see cref="RetryingExecutor"/> class.
    /// </summary>
    /// <param name="command">The command.</param>
    /// <param name="request">The internal request.</param>
    public RetryingExecutor(IDatabase command, IEntryLoader request) : this(command, request, RetryingExecutor.GetRetryWaitTime(command), RetryingExecutor.GetMaxRetries(command)) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RetryingExecutor"/> class.
    /// </summary>
    /// <param name="command">The command.</param>
    /// <param name="request">The internal request.</param>
    /// <param name="backoff">The amount of time in milliseconds used to backoff the request.</param>
    /// <param name="maxRetries">The max amount of request retries.</param>
    public RetryingExecutor(IDatabase command, IEntryLoader request, int backoff, int maxRetries) {
      this.command = command;
      this.request = request;
      errors = new RecordList2<ParseErrorDetails>();
      attempts = 0;
      this.backoff = backoff;
      this.maxRetries = maxRetries;
      connectionFailures = 0;
    }

    /// <summary>
    /// Executes this request from the instance that the class was created with.
    /// </summary>
    public void ExecuteWithRetry() {
      bool executed = false;

      // The loop stops when connection failures exceed 2 or attempts exceed maxRetries; the inner
      // throws and breaks usually end it first.
      while (!IsRetryLimitReached()) {
        ParseErrorDetails e = null;

        try {
          request.ExecuteWithRetry();
          executed = true;

          /* reset the properties and arguments in case of batches has been used */
          attempts = 0;
          backoff = RetryingExecutor.GetRetryWaitTime(command);
          connectionFailures = 0;

          break;
        } catch (ParseErrorDetails jh) {
          e = jh;
        } catch (DetailedException wr) {
          // A FatalException cause marks a connection fault, handled apart from parse errors,
          // which go through the backoff path.
          System.Exception rootCause = StringUtil.Ct(wr, typeof(FatalException));
          bool isCommunicationException = false;
          if (rootCause != null) {
            if (rootCause is ConnectorException) {
              isCommunicationException = true;
              // On a communication fault the connection is refreshed and signed in again before
              // the next attempt.
              RetryingContext conn = FindRetryingContext(command);
              if (conn != null) {
                conn.RequestRefresh();
                conn.AuthenticateWithMode(AccessMode.Refresh);
              }
            }

            connectionFailures++;

            // The second connection failure ends the loop; a communication fault is rethrown as a
            // new DetailedException carrying only code and message.
            if (connectionFailures >= 2) {
              if (isCommunicationException) {
                throw new DetailedException(wr.GetCode(), wr.GetMessage());
              }

              throw;
            }
          } else {
            // Any other DetailedException is retried only if a ParseErrorDetails sits in its inner
            // chain; otherwise it is rethrown as is.
            e = FindParseError(wr);

            if (e == null) {
              throw;
            }
          }
        }

        if (e != null) {
          // Once maxRetries retries are used, the last error is kept in errors and the loop ends
          // without throwing.
          if (attempts >= maxRetries) {
            this.errors.Add(e);
            break;
          } else {
            // A positive length from the error replaces the wait; a negative one doubles the wait
            // after sleeping, e.g. 2000, 4000, 8000 ms; zero keeps it unchanged.
            if (e.GetLength() > 0) {
              backoff = e.GetLength();
            }

            Thread.Sleep(backoff);

            if (e.GetLength() < 0) {
              backoff *= 2;
            }
          }

          NotifyRetry(e);
        }
      }

      // Errors from earlier retries are dropped once any attempt succeeds.
      if (executed) {
        errors.Clear();
      }
    }

    /// <summary>
    /// Executes the internal request once.
    /// </summary>
    public void ExecuteInner() {
      request.ExecuteWithRetry();
    }

    /// <summary>
    /// Executes the internal request and gets its records, retrying on failures.
    /// </summary>
    /// <returns>The records of the response.</returns>
    public RecordList2<AttributeCollection2> ExecuteQueryWithRetry() {
      bool executed = false;
      RecordList2<AttributeCollection2> result = null;
      bool rerunInner = false;

      while (!IsRetryLimitReached()) {
        ParseErrorDetails e = null;

        try {
          if (rerunInner) {
            ExecuteInner();
            rerunInner = false;
          }
          result = request.ExecuteQueryWithRetry();
          executed = true;

          attempts = 0;
          connectionFailures = 0;
          backoff = RetryingExecutor.GetRetryWaitTime(command);

          break;
        } catch (ParseErrorDetails jh) {
          e = jh;
        } catch (DetailedException wr) {
          System.Exception rootCause = StringUtil.Ct(wr, typeof(FatalException));
          if (rootCause != null) {
            if (rootCause is ConnectorException) {
              RetryingContext conn = FindRetryingContext(command);
              if (conn != null) {
                conn.RequestRefresh();
                conn.AuthenticateWithMode(AccessMode.Refresh);
              }
            }

            connectionFailures++;

            if (connectionFailures >= 2) {
              throw;
            }
            // After a connection fault the inner request is run again before the next query
            // attempt, so the query reads from a fresh execution.
            rerunInner = true;
          } else {
            e = FindParseError(wr);

            if (e == null) {
              throw;
            }
          }
        }

        if (e != null) {
          if (attempts >= maxRetries) {
            this.errors.Add(e);
            break;
          } else {
            if (e.GetLength() > 0) {
              backoff = e.GetLength();
            }

            Thread.Sleep(backoff);

            if (e.GetLength() < 0) {
              backoff *= 2;
            }
          }

          NotifyRetry(e);
          // The inner request is run again after each retried parse error so the following query
          // has results to read.
          rerunInner = true;
        }
      }

      if (executed) {
        errors.Clear();
      }

      return result;
    }

    /// <summary>
    /// Gets the errors occurred during the execution.
    /// </summary>
    /// <returns>The errors occurred during the execution.</returns>
    public RecordList2<ParseErrorDetails> GetErrors() {
      return errors;
    }

    /// <summary>
    /// Determines whether the retry limits have been reached.
    /// </summary>
    /// <returns>true if no more retries may be done; otherwise, false.</returns>
    private bool IsRetryLimitReached() {
      // Connection failures are checked with greater-than, but the catch blocks already throw at
      // 2.
      if (connectionFailures > 2) {
        return true; // Max number of retries for connection retries has been reached.
      }

      if (attempts > maxRetries) {
        return true; // Max number of request retries has been reached.
      }

      return false;
    }

    /// <summary>
    /// Notifies of a new retry.
    /// </summary>
    /// <param name="error">The error that caused the retry.</param>
    private void NotifyRetry(ParseErrorDetails error) {
      this.attempts++;
      this.errors.Add(error);

      if (command is ConnectionContext) {
        ((ConnectionContext) command).WriteLog(2, LogEntry.InfoConnectionLog,
          LocalizedMessages2.Format("Retrying the request attempt number [{0}] after finding error: {1}", this.attempts, StringUtil.xB(error)));
      }
    }

    /// <summary>
    /// Determines the amount of time to wait before retrying a request.
    /// </summary>
    /// <param name="command">The command that is being executed.</param>
    /// <returns></returns>
    public static int GetRetryWaitTime(IDatabase command) {
      int result = 0;
      try {
        // A per-connection RetryWaitTime wins, then the global option, then 2000 ms; an unreadable
        // value falls through as -1.
        result = StringUtil.tk(command.GetConnectionOption("RetryWaitTime"), -1);
      } catch (DetailedException) {
        result = -1;
      }

      int retryWaitTime;
      if (result > -1) {
        retryWaitTime = result;
      } else if (OperationRegistry.FormatOptions.g(ConnectionOption.RetryWaitTime) > -1) {
        retryWaitTime = OperationRegistry.FormatOptions.g(ConnectionOption.RetryWaitTime);
      } else {
        retryWaitTime = 2000;
      }

      return retryWaitTime;
    }

    /// <summary>
    /// Determines the maximum amount of requests to try.
    /// </summary>
    /// <param name="command">The command that is being executed.</param>
    /// <returns></returns>
    public static int GetMaxRetries(IDatabase command) {
      int result = 0;
      try {
        // Same fallback order as the wait time: connection option, global option, then 4 retries.
        result = StringUtil.tk(command.GetConnectionOption("MaximumRequestRetries"), -1);
      } catch (DetailedException) {
        result = -1;
      }

      int maxRetries;
      if (result > -1) {
        maxRetries = result;
      } else if (OperationRegistry.FormatOptions.g(ConnectionOption.MaximumRequestRetries) > -1) {
        maxRetries = OperationRegistry.FormatOptions.g(ConnectionOption.MaximumRequestRetries);
      } else {
        maxRetries = 4;
      }

      return maxRetries;
    }

    /// <summary>
    /// Tries to find an exception that derives from ParseErrorDetails.
    /// </summary>
    /// <param name="exception">The exception to find another exception in inner exceptions.</param>
    /// <returns></returns>
    private ParseErrorDetails FindParseError(DetailedException exception) {
      System.Exception curr = exception.InnerException;

      // Walks inner exceptions only, so the outer exception itself is never matched.
      while (curr != null && !(curr is ParseErrorDetails)) {
        curr = curr.InnerException;
      }

      if (curr != null) {
        return (ParseErrorDetails) curr;
      }

      return null;
    }

    /// <summary>
    /// Gets the retrying context of the connection if it exists.
    /// </summary>
    /// <param name="command">The command that is being executed.</param>
    /// <returns></returns>
    private RetryingContext FindRetryingContext(IDatabase command) {
      if (command is ConnectionContext) {
        return RetryingContext.FindWrapper((ConnectionContext) command);
      }

      return null;
    }
  }
}
