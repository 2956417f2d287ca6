/*
 * Runs a request's operation and retries it. Execute reads the request from its arguments, and Run
 * sends it on either as a call definition or as a named command. A failure is retried when it is a
 * RetryableException or has one in its inner chain; the sleep before the next attempt is taken
 * from the error or doubled each time. Initialize binds the connection and sets the starting delay
 * and the attempt budget from it; without it only one attempt is made. ReleasableHandle holds one
 * collection handle, and Release calls oS on it and then drops it.
 */
using ConnectionProperties;
using System;
using System.Threading;
namespace ConnectionProperties
{
	internal class ReleasableHandle : HandleBase
	{
		public void Release()
		{
			// Setting the handle to null after oS makes a second Release do nothing.
			bool flag = this.Handle != null;
			if (flag)
			{
				this.Handle.oS();
				this.Handle = null;
			}
		}
		public ItemCollectionBase Handle = null;
	}
	internal class RetryingRequest : RetryBase
	{
		public RetryingRequest(string target, IItem item) : base()
		{
			this.item = item;
			this.target = target;
			this.attempt = 0;
			this.transientRetries = 0;
			this.maxAttempts = 1;
		}
		public void Execute(ExecutionArgs args)
		{
			bool flag = false;
			OperationHost.Request request = (OperationHost.Request)args.Ie();
			// Each call starts with a full budget of attempts and no error from an earlier call;
			// maxAttempts is 1 until Initialize sets it to the configured retry count plus one.
			this.attempt = 0;
			this.lastError = null;
			while (this.attempt < this.maxAttempts)
			{
				RetryableException ex = null;
				try
				{
					this.Run(request);
					this.attempt = 0;
					// A success restores the configured starting delay, which undoes any doubling
					// from earlier failures.
					this.delay = RetryCalculator.g((ConnectionInfo)this.Context);
					flag = true;
					break;
				}
				catch (RetryableException em)
				{
					ex = em;
				}
				catch (QueueException ex2)
				{
					System.Exception ex3 = PropertyNameValidator.TG(ex2, typeof(ErrorType));
					// A matching ErrorType is rerun once more directly, but only while fewer than
					// two such reruns have happened; the count carries over between calls to
					// Execute. Otherwise the inner chain is searched for a retryable error, and if
					// none is found the original exception is rethrown.
					bool flag2 = ex3 == null || this.transientRetries >= 2;
					if (flag2)
					{
						ex = this.FindRetryable(ex2);
						flag2 = ex == null;
						if (flag2)
						{
							throw;
						}
					}
					else
					{
						flag2 = (ex3 is TransientError);
						if (flag2)
						{
							new FailureReporter(this.Context, null).D(FailureKind.ep);
						}
						// This rerun is outside the try, so any exception it throws leaves Execute
						// with no further retries.
						this.Run(request);
						this.transientRetries++;
						flag = true;
						break;
					}
				}
				bool flag3 = ex != null;
				if (flag3)
				{
					// A positive value from the error replaces the delay for this sleep and for
					// later ones.
					bool flag4 = ex.s() > 0;
					if (flag4)
					{
						this.delay = ex.s();
					}
					System.Threading.Thread.Sleep(this.delay);
					this.RecordFailure(ex);
				}
			}
			// Leaving the loop without a success rethrows the last retryable error.
			bool flag5 = !flag;
			if (flag5)
			{
				bool flag6 = this.lastError != null;
				if (flag6)
				{
					throw this.lastError;
				}
			}
		}
		public string GetTarget()
		{
			string target = this.target;
			return target;
		}
		internal void Initialize(SchemaConnection connection)
		{
			this.Context = connection;
			this.delay = RetryCalculator.g((ConnectionInfo)this.Context);
			this.maxAttempts = RetryCalculator.E(this.Context) + 1;
		}
		private void Run(OperationHost.Request request)
		{
			// Only CallDefinition and string operations are supported; any other type throws.
			bool flag = request.M is CallDefinition;
			if (flag)
			{
				this.RunCommand((CallDefinition)request.M, request);
			}
			else
			{
				flag = (request.M is string);
				if (flag)
				{
					this.RunNamed((string)request.M, request);
				}
				else
				{
					throw MessageFormatter.M("CoreException", "Unsupported operation.", new object[0]);
				}
			}
		}
		private void RunCommand(CallDefinition command, OperationHost.Request request)
		{
			request.cjq.InvokeWithItem(command, this.item);
		}
		private void RunNamed(string name, OperationHost.Request request)
		{
			NamedCommand command = request.cjr.g(name);
			bool flag = command == null;
			if (flag)
			{
				throw MessageFormatter.M("CoreException", "Unsupported operation.", new object[0]);
			}
			IItem input = request.cjq.GetInputItem();
			((Old)input).SetWritable(true);
			PropertyNameValidator.fE(this.item, input, false);
			((Old)input).SetWritable(false);
			flag = PropertyNameValidator.aE(command.D);
			if (flag)
			{
				request.cjq.Invoke(command.H);
			}
			else
			{
				FileOperation operation = new FileOperation(null);
				RequestContext context = ((CallBuilder)request.cjq).GetContext();
				operation.c(command.B, command.M, command.D, null, null);
				operation.CV(context);
			}
		}
		private void RecordFailure(RetryableException error)
		{
			this.attempt++;
			// A negative value doubles the delay, so 100 ms becomes 200 and then 400 on later
			// failures; zero keeps it unchanged.
			bool flag = error.s() < 0;
			if (flag)
			{
				this.delay *= 2;
			}
			this.lastError = error;
			flag = this.Context != null;
			if (flag)
			{
				this.Context.Yl(2, LogLevel.R, MessageFormatter2.U("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
				{
					this.attempt,
					PropertyNameValidator.rO(error)
				}), new object[0]);
			}
		}
		private RetryableException FindRetryable(QueueException error)
		{
			System.Exception innerException = error.InnerException;
			RetryableException result;
			// The search starts at the inner exception, so the outer error itself is never
			// returned, and the first retryable one in the chain wins.
			while (innerException != null)
			{
				bool flag = innerException is RetryableException;
				if (flag)
				{
					result = (RetryableException)innerException;
					return result;
				}
				innerException = innerException.InnerException;
			}
			result = null;
			return result;
		}
		private int attempt;
		/// <summary>
		/// Milliseconds passed to Thread.Sleep between attempts.
		/// </summary>
		private int delay;
		private int maxAttempts;
		private int transientRetries;
		private string target;
		private IItem item;
		private System.Exception lastError;
		protected internal SchemaConnection Context;
	}
}
