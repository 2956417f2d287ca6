using System.Threading;

#pragma warning disable 1591

namespace DataProvider
{
  /// <summary>
  /// Wraps another column source and repeats its execution after ErrorItem failures, waiting longer
  /// after each one. Retry count and wait time are never reset, so one instance shares a single
  /// retry budget across all calls.
  /// </summary>
  internal class RetryingExecutor : IColumnSource
  {
    ///////////////////////////
    /// Private fields
    ///
    private IDataSource dataSource;
    private int retryCount = 0;
    private int retryWaitTime;
    private int maxRetries;
    private IColumnSource inner;
    private ItemList<ErrorItem> errors;

    /// <summary>
    /// Constructor
    /// <param name="ext">extension</param>
    /// <param name="aggregating">the aggregating adaptor</param>
    /// </summary>
    public RetryingExecutor(IDataSource ext, IColumnSource aggregating)
    {
      dataSource = ext;
      inner = aggregating;
      errors = new ItemList<ErrorItem>();
      retryCount = 0;
      retryWaitTime = AccuRetryWaitTime();
      maxRetries = AccuMaximumRequestRetries();
    }

    /// <summary>
    /// Executes the given adaptor, retrying on failure.
    /// </summary>
    public void ExecuteWithRetry()
    {
      bool done = false;
      // With maxRetries of 4 the inner call runs at most four times; only the first three failures
      // get a wait before the next try. The fourth failure is recorded and the loop then ends.
      while (!IsAllowedRetryExceeded())
      {
        try
        {
          inner.ExecuteWithRetry();
          done = true;
          break;
        }
        catch (ErrorItem ex)
        {
          System.Threading.Thread.Sleep(retryWaitTime);
          AccumulateForRetry(ex);
          continue; // retry until the retry limit is reached.
        }
      }
      // Errors are kept only when every attempt failed, so GetErrors then returns one entry per
      // failed attempt.
      if (done)
        errors.Clear();
    }

    /// <summary>
    /// Executes the given adaptor.
    /// </summary>
    public void ExecuteOnce()
    {
      inner.ExecuteWithRetry();
    }

    /// <summary>
    /// Provides access to the results of this execution.
    /// </summary>
    /// <returns>the results</returns>
    public ItemList<IPropertyBag> ExecuteReader()
    {
      bool done = false;
      ItemList<IPropertyBag> results = null;
      while (!IsAllowedRetryExceeded())
      {
        try
        {
          results = inner.ExecuteReader();
          done = true;
          break;
        }
        catch (ErrorItem ex)
        {
          System.Threading.Thread.Sleep(retryWaitTime);
          AccumulateForRetry(ex);
          // The inner adaptor is re-executed before reading again, since a failed read may leave
          // it without results. An ErrorItem thrown here is not caught and leaves this method.
          ExecuteOnce(); // Execute the inner adaptor again.
          continue; // retry until the retry limit is reached.
        }
      }
      if (done)
        errors.Clear();

      // Stays null when all attempts failed.
      return results;
    }

    public ItemList<ErrorItem> GetErrors()
    {
      return errors;
    }

    /// <summary>
    /// Is the retry limit reached.
    /// </summary>
    /// <returns><c>true</c>, if no more retry attempts are allowed, <c>false</c> otherwise.</returns>
    private bool IsAllowedRetryExceeded()
    {
      return retryCount >= maxRetries;
    }

    /// <summary>
    /// Counts a retry attempt, doubles the wait time and logs the error.
    /// </summary>
    /// <param name="ex">Ex.</param>
    private void AccumulateForRetry(ErrorItem ex)
    {
      retryCount += 1;
      // With the default 2000 the waits run 2000, 4000, 8000 ms. Repeated doubling of int can
      // overflow to a negative value for high retry counts.
      retryWaitTime *= 2;
      errors.Add(ex);
      if (dataSource is MongoConnection)
      {
        MongoConnection connection = (MongoConnection)dataSource;
        connection.Log(MessageFormatter.j("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { retryCount, NameUtil.Ag(ex) }), 2);
      }
    }

    private int AccuRetryWaitTime()
    {
      int waitTime = 0;
      try
      {
        waitTime = NameUtil.l(dataSource.GetSetting("RetryWaitTime"), -1);
      }
      catch (DataAccessException)
      {
        waitTime = -1;
      }
      // A negative or unreadable setting falls back to the configured default, then to 2000 ms.
      // Zero is a valid value and means no wait.
      return (waitTime > -1) ? waitTime : (ProviderBootstrap.Settings.C(ConfigKey.RETRYWAITTIMEDEFAULT) > -1 ? ProviderBootstrap.Settings.C(ConfigKey.RETRYWAITTIMEDEFAULT) : 2000);
    }

    private int AccuMaximumRequestRetries()
    {
      int retries = 0;
      try
      {
        retries = NameUtil.l(dataSource.GetSetting("MaximumRequestRetries"), -1);
      }
      catch (DataAccessException)
      {
        retries = -1;
      }
      retries = (retries > -1) ? retries : (ProviderBootstrap.Settings.C(ConfigKey.MAXIMUMREQUESTRETRIESDEFAULT) > -1 ? ProviderBootstrap.Settings.C(ConfigKey.MAXIMUMREQUESTRETRIESDEFAULT) : 4);
      // At least one attempt is always made, even when retries is set to 0.
      retries = retries > 0 ? retries : 1;
      return retries;
    }
  }
}
