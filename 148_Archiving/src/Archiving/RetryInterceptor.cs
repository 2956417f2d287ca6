/*
 * Wraps a ConnectionCore so that delegates run through its invoker are retried on recognized
 * errors. Open installs a RetryingInvoker only when the core also implements IQueryHost, and
 * otherwise sets the invoker to null. The constructor sets inner and context before calling Open,
 * which reads both. The invoker runs the delegate and, on an error that ExceptionFactory
 * classifies as detailed or filtered, sleeps and tries again up to the connection's retry limit,
 * consulting the host after each pause.
 */
using System;

namespace Archiving
{
	internal class RetryInterceptor : DispatchingDataAccess
	{
		public RetryInterceptor(DbConnection2 s, ConnectionCore intf)
		{
			this.inner = intf;
			this.context = s;
			this.Open();
		}

		public override void Open()
		{
			bool flag = this.inner is IQueryHost;
			if (flag)
			{
				this.invoker = new RetryInterceptor.RetryingInvoker(this.inner, (IQueryHost)this.inner, this.context);
			}
			else
			{
				this.invoker = null;
			}
		}

		internal sealed class RetryingInvoker : Invoker
		{
			private int waitTime;
			private int maxRetries;
			private ConnectionCore core;
			private IQueryHost host;
			private DbConnection2 connection;

			public RetryingInvoker(ConnectionCore dh, IQueryHost ch, DbConnection2 s)
			{
				this.core = dh;
				this.host = ch;
				this.connection = s;
				this.waitTime = RetryPolicy.GetWaitTime(s);
				this.maxRetries = RetryPolicy.GetMaxRetries(s);
			}

			public override object Invoke(Delegate method, object[] args)
			{
				object result = null;
				int num = 0;
				// The wait starts at the connection's configured value. A positive subcode from a
				// detailed error replaces it for the current pause and every later one.
				int num2 = this.waitTime;
				Exception ex = null;
				LogException lastError = null;
				while (true)
				{
					try
					{
						num++;
						// DynamicInvoke wraps exceptions thrown by the method in
						// TargetInvocationException, which is why the inner exception is preferred
						// whenever the loop rethrows.
						result = method.DynamicInvoke(args);
						ex = null;
					}
					catch (Exception ex2)
					{
						LogException detailed = ExceptionFactory.GetDetailedException(ex2);
						LogException filtered = ExceptionFactory.GetFilteredException(ex2);
						bool flag = detailed != null || filtered != null;
						// The counter includes the first call. With maxRetries 4, attempts 1 to 4
						// may retry and an error on attempt 5 ends the loop, so the delegate runs
						// at most 5 times.
						bool flag2 = num <= this.maxRetries && flag;
						if (flag2)
						{
							bool flag3 = detailed != null;
							if (flag3)
							{
								bool flag4 = ExceptionFactory.GetDetailSubcode(detailed) > 0;
								if (flag4)
								{
									num2 = ExceptionFactory.GetDetailSubcode(detailed);
								}
								lastError = detailed;
							}
							else
							{
								lastError = filtered;
							}
							bool flag5 = this.connection.GetTracer() != null;
							if (flag5)
							{
								int level = 1;
								LogEntry category = LogEntry.CoreGeneral;
								string format = "Retrying the request attempt number [{0}] after finding error: {1}";
								object[] array = new object[2];
								array[0] = num;
								array[1] = StringUtil.GetExceptionMessage(lastError);
								this.connection.GetTracer().dd(level, category, MessageTemplates.Format(format, array), new object[0]);
							}
							System.Threading.Thread.Sleep(num2);
							// If the host's QB returns false for the error, retrying stops and the
							// inner exception, or the caught one when there is no inner exception,
							// is thrown.
							bool flag6 = this.host.QB(lastError);
							if (!flag6)
							{
								bool flag7 = ex2.InnerException != null;
								if (flag7)
								{
									ex = ex2.InnerException;
								}
								else
								{
									ex = ex2;
								}
								break;
							}
							continue;
						}
						else
						{
							bool flag8 = ex2.InnerException != null;
							if (flag8)
							{
								ex = ex2.InnerException;
							}
							else
							{
								ex = ex2;
							}
							// Errors that are not retried are handed to the host's QN before being
							// thrown.
							this.host.QN(ex);
						}
					}
					break;
				}
				bool flag10 = ex != null;
				if (flag10)
				{
					throw ex;
				}
				return result;
			}
		}
	}
}
