namespace alviNor
{
	/*
	 * Submits one request per parameter, keeping up to a configurable
	 * number of jobs running at the same time, and hands the resulting
	 * rows back to the callback in the order of the parameters.
	 */
	class AYe<T>
    {
        int threadCount;
        int readTimeout;
        int pageSize;

        /// <summary>
        /// readTimeoutSeconds and pageSize are applied unchanged to every job; a threadCount of
        /// zero would make the job array empty.
        /// </summary>
        public AYe(int threadCount, int readTimeoutSeconds, int pageSize)
        {
            this.threadCount = threadCount;
            this.readTimeout = readTimeoutSeconds;
            this.pageSize = pageSize;
        }

        public void f(WWY batch, WFQ requestTemplate, AYu<T> onThreadCallback, RCR<T> parameters)
        {
            //Keep a list of all the jobs we create & schedule
            WFO[] jobs = new WFO[threadCount];

            int i = 0; //counter of all jobs submitted
            int j = 0; //the counter of the base job for each loop
            try
            {
                // Jobs are kept in a ring of threadCount slots; slot i % threadCount is reused
                // only after job j in it has been drained, so at most threadCount jobs are in
                // flight.
                while (j < parameters.iU())
                {
                    //Submit several requests ahead...
                    while (i < j + threadCount && i < parameters.iU())
                    {
                        WFQ requestData = batch.Xb();
                        sR.KX(requestTemplate, requestData, false);
                        T parameterToUse = parameters.tX(i);
                        onThreadCallback.iF(requestData, parameterToUse);
                        WFO job = batch.tb(new AYs<T>(onThreadCallback), requestData);
                        job.WW(readTimeout);
                        job.Wl(pageSize);
                        job.Wd(1);
                        job.Wr(0);
                        jobs[i % threadCount] = job;

                        i++;
                    }

                    T parameterToUse2 = parameters.tX(j);

                    //Get responses from the base job
                    while (jobs[j % threadCount].Xl())
                    {
                        WFQ responseData = jobs[j % threadCount].Xd();
                        onThreadCallback.iH(responseData, parameterToUse2);
                    }

                    j++;
                }
            }
            finally
            {
                //Time to clean up the jobs
                WFO[] array = jobs;
                // Runs on success and on failure, so every job still in the ring is closed; slots
                // never filled stay null.
                for (int i2 = 0; i2 < array.Length; i2++)
                {
                    WFO job = array[i2];
                    if (job == null) { continue; } //May occur if there was an error

                    // A failure while closing one job must not stop the others from being closed
                    // or hide the original exception.
                    try { job.XX(); }
                    catch (Mu) {  }
                }
            }
        }
    }

	sealed class AYs<T> : LP
	{
		private AYu<T> callback;

		public AYs(AYu<T> callback)
		{
			this.callback = callback;
		}

		public string Uy()
		{
			string result = null;
			return result;
		}

		/// <summary>
		/// Runs inside the job and forwards the job's request data to the callback that performs
		/// the actual read.
		/// </summary>
		public void Ug(WWY batch)
		{
			callback.iS(batch, batch.XA());
		}
	}
}
