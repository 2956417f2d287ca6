using System;
using System.Threading;

namespace DataProvider {
  /// <summary>
  /// Retries the calls for a command.
  /// </summary>
  internal class RetryInvokerProvider : ConnectionProxyBase {

    /// <summary>
    /// Sets the interceptor of this instance.
    /// </summary>
    public override void CreateInterceptor() {
      if (Inner is IFaultPolicy) {
        Interceptor = new RetryInvoker(Inner, (IFaultPolicy) Inner, Host);
      } else {
        Interceptor = null;
      }
    }

    /// <summary>
    /// Retrying command proxy
    /// </summary>
    internal sealed class RetryInvoker : DelegateInvoker {

      /// <summary>
      /// The backoff amount of time in milliseconds used in case of retrying.
      /// </summary>
      private int backoff;

      /// <summary>
      /// The maximum requests tried.
      /// </summary>
      private int retries;

      /// <summary>
      /// The connection.
      /// </summary>
      private IStatementBuilder connection;

      /// <summary>
      /// The command.
      /// </summary>
      private IFaultPolicy policy;

      /// <summary>
      /// The command that is executing.
      /// </summary>
      private IDatabase command;

      /// <summary>
      /// Initializes a new instance of the <see cref="RetryInvoker"/> class.
      /// </summary>
      /// <param name="connection">The connection.</param>
      /// <param name="cmd">The command.</param>
      /// <param name="command">The command that is being executed.</param>
      public RetryInvoker(IStatementBuilder connection, IFaultPolicy cmd, IDatabase command) {
        this.connection = connection;
        policy = cmd;
        this.command = command;
        backoff = RetryingExecutor.GetRetryWaitTime(command);
        retries = RetryingExecutor.GetMaxRetries(command);
      }

      /// <summary>
      /// Executes the specified command method.
      /// </summary>
      /// <param name="method">The invoked method.</param>
      /// <param name="args">The method arguments.</param>
      /// <returns>The result of the specified method execution.</returns>
      public override object Invoke(Delegate method, object[] args) {
        object result = null;
        int tries = 0;
        int wait = backoff;
        System.Exception methodException = null;
        System.Exception rootCause = null;

        while (true) {
          try {
            tries++;
            result = method.DynamicInvoke(args);
            methodException = null;
          } catch (System.Exception reason) {
            // The call is not retried after the retry count is passed or when the error is neither
            // a parse error nor a fatal one; the inner exception, if any, is reported and
            // rethrown.
            if (tries > retries || !(StringUtil.CU(reason, typeof(ParseErrorDetails)) || StringUtil.CU(reason, typeof(FatalException)))) {
              if (reason.InnerException != null) {
                policy.R(reason.InnerException);
                methodException = reason.InnerException;
              } else {
                policy.R(reason);
                methodException = reason;
              }

              break;
            } else {
              // Only a parse error can set the wait from its positive length; unlike
              // RetryingExecutor the wait here never doubles.
              rootCause = StringUtil.Ct(reason, typeof(ParseErrorDetails));

              if (rootCause != null) {
                if (((ParseErrorDetails) rootCause).GetLength() > 0) {
                  wait = ((ParseErrorDetails) rootCause).GetLength();
                }
              } else {
                rootCause = StringUtil.Ct(reason, typeof(FatalException));
              }

              if (rootCause != null) {
                if (command.GetEventLog() != null) {
                  Logger log = command.GetEventLog();
                  log.a(1, LogEntry.CoreLog, LocalizedMessages2.Format("Retrying the request attempt number [{0}] after finding error: {1}",
                    tries, StringUtil.xB(rootCause)));
                }

                Thread.Sleep(wait);

                // The policy decides whether this cause may be retried; if not, the unwrapped
                // exception is rethrown after the wait.
                if (!this.policy.d(rootCause)) {
                  if (reason.InnerException != null) {
                    methodException = reason.InnerException;
                  } else {
                    methodException = reason;
                  }

                  break;
                }
              } else {
                // No matching cause was found, so the error is reported but the loop ends with a
                // null result and nothing is thrown.
                policy.R(reason);
                break;
              }
            }

            continue;
          }

          break;
        }

        if (methodException != null) {
          throw methodException;
        }

        return result;
      }
    }
  }
}
