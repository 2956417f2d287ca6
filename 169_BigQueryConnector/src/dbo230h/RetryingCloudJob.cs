/*
 * Base for jobs that retry their Execute step after retryable Nb errors. wj rethrows at once any
 * PP that yields no Nb. Exceptions that are not PP are not caught at all. Between attempts it
 * sleeps for wait_interval milliseconds and, when Verbosity is 2 or more and a logger exists, logs
 * the retry.
 */
using System;

namespace dbo230h
{

  internal abstract class RetryingCloudJob : CloudRequestBase, KZ
  {

    public String o()
    {
      String result = null;
      return result;
    }

    public void wj(Sxa worker)
    {

      int attempt = 0;
      Exception failure = null;

      int verbose = aa.PP(this.settings.fD("Verbosity"), 2);
      int tries = SCO.G(this.settings);
      int wait_interval = SCO.Q(this.settings);

      while (true)
      {
        attempt++;

        try
        {
          Execute();
          break;
        }
        catch (PP error)
        {
          Nb retryable = null;

          if (error is Nb)
          {
            retryable = (Nb)error;
          }
          else
          {
            // The inner chain is searched only when aa.Rc returns true, and the first Nb found is
            // used.
            if (aa.Rc(error, typeof(Nb)))
            {
              Exception inner = error.InnerException;
              while (inner != null)
              {
                if (inner is Nb)
                {
                  retryable = (Nb)inner;
                  break;
                }

                inner = inner.InnerException;
              }
            }
          }

          if (retryable == null)
          {
            throw;
          }
          else if (attempt > tries)
          {
            failure = (Exception)retryable;
            break;
          }

          // A positive Q replaces the interval for this wait and every later one, since
          // wait_interval is never reset.
          if (retryable.Q() > 0)
          {
            wait_interval = retryable.Q();
          }

          if (this.settings.fa() != null && verbose >= 2)
          {
            this.settings.fa().wq(2, "CloudJob ", Zu.F("Retrying the request attempt number [{0}] after finding error: {1}", attempt, aa.KD(retryable)));
          }

          System.Threading.Thread.Sleep(wait_interval);
        }
      }

      if (failure != null)
      {
        throw failure;
      }

    }

    protected internal YS settings;

    protected internal RetryingCloudJob(YS settings)
    {
      this.settings = settings;
    }

    protected internal abstract void Execute();

  }

}
