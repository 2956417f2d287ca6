using System;

namespace BigQueryConnector
{
	/// <summary>
	/// Download data operation.
	/// </summary>
	internal abstract class RetryingRequestHandler : RequestUtilities, IMessageSource
	{
		/// <summary>
		/// Query object.
		/// </summary>
		protected internal BigQueryConnection config;

		/// <summary>
		/// Performs the operation.
		/// </summary>
		protected internal abstract void RunAttempt();

		/// <summary>
		/// Constructs the HTTP operation. 
		/// </summary>
		/// <param name="pluginQuery">The Query object.</param>
		protected internal RetryingRequestHandler(BigQueryConnection pluginQuery)
		{
			config = pluginQuery;
		}

		/// <summary>
		/// Progress is not supported.
		/// </summary>
		public string GetTag()
		{
			string tag = null;
			return tag;
		}

		/// <summary>
		/// Runs the operation.
		/// </summary>
		/// <param name="handler">The HTTP handler.</param>
		public void Execute(HttpHandler handler)
		{
			int attempt = 0;
			System.Exception th = null;
			int verbosity = StringUtils.ToInt(config.GetProperty("Verbosity"), 2);
			int maxRetries = RetrySettings.GetMaxRetries(config);
			int delay = RetrySettings.GetRetryDelay(config);
			while (true)
			{
				try
				{
					attempt++;
					// Perform the iteration, testing retry eligibility.
					RunAttempt();
					break;
				}
				catch (BigQueryException dx)
				{
					// Get the first level of rate limit exception in the stack, if it exists.
					BigQueryRateLimitException rateLimit = null;
					if (dx is BigQueryRateLimitException)
					{
						rateLimit = (BigQueryRateLimitException)dx;
					}
					else if (StringUtils.HasInnerException(dx, typeof(BigQueryRateLimitException)))
					{
						System.Exception inner = dx.InnerException;
						while (inner != null)
						{
							if (inner is BigQueryRateLimitException)
							{
								rateLimit = (BigQueryRateLimitException)inner;
								break;
							}
							inner = inner.InnerException;
						}
					}
					// CRITICAL ERRORS
					if (rateLimit == null)
					{
						throw;
					}
					if (attempt > maxRetries)
					{
						th = rateLimit;
						break;
					}
					// Otherwise, we either override the wait with a specified wait, log it (if applicable), and do another iteration.
					if (rateLimit.GetRetryAfter() > 0)
					{
						delay = rateLimit.GetRetryAfter();
					}
					if (config.GetLogger() != null)
					{
						config.GetLogger().Log(2, LogCategory.General, MessageFormat.Format("Retrying the request attempt number [{0}] after finding error: {1}", attempt, StringUtils.GetMessage(rateLimit)), new object[0]);
					}
				}
				System.Threading.Thread.Sleep(delay);
			}
			if (th != null)
			{
				throw th;
			}
		}
	}
}
