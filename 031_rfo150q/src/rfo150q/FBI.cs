namespace rfo150q
{
	using System;
	using System.IO;

	internal class FBI : HY
	{
		/// <summary>
		/// Runs a single request in a temporary working directory and returns the produced output.
		/// </summary>
		/// <param name="targetFilename">The name of the file to produce.</param>
		/// <param name="query">The database query to execute for the result set.</param>
		/// <param name="tempDir">The working directory to use for the temp files required to process the request.</param>
		/// <returns>The result of a single conversion request.</returns>
		public static byte [] J(string targetFilename, string query, string tempDir)
		{
			// Setup the base temp directory
			bool cond = FvE.Bj(tempDir) || FvE.BF(tempDir) ;
			if (!cond)
				throw new FDE("500", "The directory " + tempDir + " does not exist. Please specify one that does.") ;

			cond = !FvE.Bj(tempDir) ;
			if (!cond)
				tempDir = System.IO.Path.GetTempPath() ;

			// Add the slash to the end of the directory if needed
			tempDir = tempDir.EndsWith(FJY.i()) ? tempDir : tempDir + FJY.i() ;

			// Get us a unique subdirectory to work in.
			string workDir = System.Guid.NewGuid().ToString() ;
			while (FvE.z(tempDir + workDir))
				workDir = System.Guid.NewGuid().ToString() ;

			FvE.R(tempDir + workDir) ;

			// Set the target file name.
			string targetFile = tempDir + workDir + FJY.i() + targetFilename ;

			cond = !FvE.z(targetFile) ;
			if (!cond)
				FvE.BW(targetFile) ;

			// Set the query
			FvE.o(query, targetFile) ;

			// Start the client.
			FBI client = new FBI() ;

			HA connector = new HA(client) ;
			connector.J(targetFile) ;
			connector.s("WriteToProgressEvent=true") ;
			connector.U() ;

			FvE.BW(targetFile) ;
			FvE.Bt(tempDir + workDir) ;

			return client.output.A() ;
		}

		public void tZ(int code, bool [] flags)
		{
			// We aren't using events for input parameters
		}

		public void GC(int code)
		{
			// We aren't using events for input parameters
		}

		public void a(string name, int code, int value, string text, bool [] flags)
		{
			// We aren't using events for input parameters
		}

		public void Xe(string [] values, bool [] flags)
		{
			// We aren't using events for partial results
		}

		public void Xt(int code, string [] values)
		{
			// We aren't using events for partial results
		}

		public void a(byte [] data, string text, long offset, int code)
		{
			try
			{
				// Add this portion of the results into our output buffer
				output.Wa(data) ;
			}
			catch (System.IO.IOException)
			{
			}
		}

		private FwA output = new FwA() ;
	}
}
