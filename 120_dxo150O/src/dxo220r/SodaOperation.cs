namespace dxo220r
{
    /// <summary>
    /// Operation that executes a request and retries it when it fails.
    /// </summary>
    internal class SodaOperation 
        : Dhv
    {
        /// <summary>
        /// Number of failed attempts performed so far
        /// </summary>
        private int attempt;

        /// <summary>
        /// The timeout that will be used by the request
        /// </summary>
        private int timeout;

        /// <summary>
        /// Maximum attempts to perform a request
        /// </summary>
        private int maxAttempts;

        /// <summary>
        /// Retries performed after a recoverable service error
        /// </summary>
        private int retries;

        /// <summary>
        /// Query to be executed by the operation
        /// </summary>
        private string query;

        /// <summary>
        /// Fields to be used for the fields/values evaluation
        /// </summary>
        private XAX fields;

        /// <summary>
        /// Exception received when performing the request
        /// </summary>
        private System.Exception lastException;
        
        /// <summary>
        /// Connection used for the settings and the logging
        /// </summary>
        protected internal LX connection;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_query">Query to be executed by the operation</param>
        /// <param name="_fields">Fields to be used for the fields/values evaluation</param>
        public SodaOperation(string _query, XAX _fields)
            : base()
        {
            fields = _fields;
            this.query = _query;

            attempt = 0;
            this.retries = 0;
            this.maxAttempts = 1;
        }

        /// <summary>
        /// This method performs the request, retrying it when it fails
        /// </summary>
        /// <param name="_rp"></param>
        public void Execute(
            DDA _rp)
        {
            // Set only when a command completes without throwing; if it stays false the last
            // recorded failure is rethrown after the loop.
            bool flag = false;

            DBA.fh wm = (DBA.fh)_rp.Hk();

            // maxAttempts starts at 1 and Configure replaces it, so without Configure the request
            // gets one attempt and a failure leaves lastException null. Each call starts with a
            // full budget of attempts and no error from an earlier call.
            attempt = 0;
            this.lastException = null;
            while (this.attempt < this.maxAttempts)
            {
                nS ex = null;

                try
                {
                    ExecuteCommand(wm);

                    // A success clears the failure count and restores the configured delay, so a
                    // later Execute call on this operation starts from scratch.
                    attempt = 0;
                    this.timeout = DTD.X((uB)this.connection);

                    flag = true;
                    break;
                }
                catch (nS odata_exception)
                {
                    ex = odata_exception;
                }
                catch (BL bm)
                {
                    System.Exception exc = nG.Bj(
                        bm, typeof(BJ)
                    );

                    // At most two re-runs per operation across all calls, since retries is never
                    // reset; they happen immediately, without sleeping or counting as an attempt.
                    if (exc != null && this.retries < 2)
                    {
                        // For this error type the connection re-authenticates before the command
                        // is re-run.
                        if (exc is rM)
                        {
                            vY uw = new vY(connection, null);

                            uw.i(vn.DzpXS);
                        }

                        // This re-run is outside the try block, so a failure here propagates
                        // straight to the caller instead of being retried.
                        ExecuteCommand(wm);

                        this.retries++;

                        flag = true;
                        break;
                    }
                    else
                    {
                        // Once recoverable re-runs are used up, only a wrapped OData error is
                        // retried with a delay; anything else is rethrown with its original stack.
                        ex = FindODataException(bm);

                        if (ex == null)
                        {
                            throw;
                        }
                    }
                }

                if (ex != null)
                {
                    // A positive delay from the service replaces the current one, so the next wait
                    // follows the service instead of the doubling sequence.
                    if (ex.X() > 0)
                    {
                        this.timeout = ex.X();
                    }

                    // The wait happens before the attempt count goes up, so the final failed
                    // attempt still sleeps before the loop exits.
                    System.Threading.Thread.Sleep(this.timeout);

                    HandleException(ex);
                }
            }

            if (!flag)
            {
                if (this.lastException != null)
                {
                    // Reached when every attempt failed with an OData error; the most recent one
                    // is rethrown.
                    throw this.lastException;
                }
            }
        }

        /// <summary>
        /// Retrieves the query string that will be executed by the operation
        /// </summary>
        /// <returns>Query to be executed</returns>
        public string getQuery()
        {
            return this.query;
        }

        /// <summary>
        /// This method configures the current query operation
        /// </summary>
        /// <param name="_probe">Instance of the current connection object</param>
        internal void Configure(
            LX _probe)
        {
            this.connection = _probe;
            // The configured delay is the starting point for backoff and the value restored after
            // each success.
            this.timeout = DTD.X((uB)connection);
            this.maxAttempts = DTD.i((uB)this.connection);
        }

        /// <summary>
        /// This method tries to execute the native command on soda
        /// </summary>
        /// <param name="_cmd">Command object that has to be evaluated</param>
        private void ExecuteCommand(
            DBA.fh _cmd)
        {
            // The command payload selects the path: table info goes to ExecuteInfo, a query string
            // to ExecuteQuery, any other type is rejected.
            bool flag = _cmd.U is Jr;
            if (flag)
            {
                this.ExecuteInfo((Jr)_cmd.U, _cmd);
            }
            else
            {
                flag = _cmd.U is string;
                if (flag)
                {
                    this.ExecuteQuery((string)_cmd.U, _cmd);
                }
                else
                {
                    throw Aq.F("CoreException",
                        "Unsupported operation.", new object[0]);
                }
            }
        }

        private void ExecuteInfo(
            Jr _info,
            DBA.fh _cmd)
        {
            _cmd.q.St(_info, this.fields);
        }

        private void ExecuteQuery(
            string _query,
            DBA.fh _cmd)
        {
            Au tab = _cmd.x.d(_query);

            if (tab == null)
            {
                throw Aq.F("CoreException",
                    "Unsupported operation.", new object[0]);
            }

            XAX jsonArrayReader = _cmd.q.kA();
            ((XAS)(object)jsonArrayReader).J(true);

            nG.yw(this.fields, jsonArrayReader, false);

            ((XAS)(object)jsonArrayReader).J(false);

            // The check on tab.r picks between sending tab.E directly and building an extended
            // request from the table parts.
            if (nG.FR(tab.r))
            {
                _cmd.q.mq(tab.E);
            }
            else
            {
                XJB mExtendedService = new XJB((string)null);

                XJv adoUtilityConnection = ((XWW)(object)_cmd.q).kZ();

                mExtendedService.E(tab.X, tab.i, tab.r, null, null);
                mExtendedService.nl(adoUtilityConnection);
            }
        }
        
        /// <summary>
        /// Exception handling when the request fails
        /// </summary>
        /// <param name="ex">Exception that has been thrown</param>
        private void HandleException(
            nS ex)
        {
            attempt++;
            
            //If the exception gives no delay, the timeout is doubled
            if (!(ex.X() >= 0))
            {
                //Double the timeout
                this.timeout *= 2;
            }

            this.lastException = ex;

            if (this.connection != null) 
            {
                this.connection.q(AA.Pu("Retrying the request attempt number [{0}] after finding error: {1}",
                    new object[] { this.attempt, nG.BE(ex) }),
                    2, "INFO", "Connec");
            }
        }

        /// <summary>
        /// Exception handling
        /// </summary>
        /// <param name="_pex">Exception that has been thrown</param>
        /// <returns>OData exception wrapped inside the given exception, or null</returns>
        private nS FindODataException(
            BL _pex)
        {
            // The outer exception itself is skipped; only its inner chain is searched, and the
            // first OData error found wins.
            for (System.Exception ssd = _pex.InnerException; ssd != null; ssd = ssd.InnerException) 
            {
                if (ssd is nS) 
                {
                    return (nS)ssd;
                }
            }
            
            return null;
        }
    }
}
