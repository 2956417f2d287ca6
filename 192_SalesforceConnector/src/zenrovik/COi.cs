/*
 * Runs one download worker that takes entries from a shared result queue until the queue's Y()
 * reports true. Each entry is split on "|" into batch id, result id and result URL. The result is
 * streamed into a numbered CSV file in the download directory, with the f and n callbacks
 * receiving data and errors while the request runs. After each successful download it emits a row
 * naming the file, batch and result. The first recorded error is thrown once that download has
 * finished.
 */
using System;

namespace zenrovik
{
	internal sealed class COi : nu, Cd
	{
		private COX resultQueue;

		private COC bulkClient;

		private string downloadDir;

		private XRi output;

		private System.Exception downloadError;

		private VZ logger;

		private int workerId;

		/// <summary>
		/// Counts completed downloads and, with workerId, names the files; worker 2's fourth file
		/// is "2_3.csv".
		/// </summary>
		private long fileCount;

		public COi(int num, COX bin, string text, COC tin)
		{
			workerId = num;
			fileCount = 0L;
			resultQueue = bin;
			downloadDir = text;
			bulkClient = tin;
		}

		public string uc()
		{
			string result = null;
			return result;
		}

		private void Log(string s)
		{
			if (logger != null)
			{
				logger.Od(2, "[Salesforce|Batch] ", s);
			}
		}

		public void qG(XRV vp)
		{
			aj ajVar = (aj)vp.Lf("connection");
			logger = ajVar.Xq();

			while (!resultQueue.Y())
			{
				// K waits up to 250 ms; a null entry is skipped and the loop re-checks whether the
				// queue is finished.
				string text = resultQueue.K(250L);
				if (text == null)
				{
					continue;
				}

				// Entries come from CeZ.EnqueueBatchResults as "batch|result|url", so index 2 is
				// the full result URL.
				string[] array = fb.XT(text, "|");
				string text2 = array[0];
				string text3 = array[1];
				string text4 = array[2];
				text = fb.R(downloadDir, "" + workerId + "_" + fileCount + ".csv");

				Log("Starting download of result " + text4 + " into file " + text);
				output = (XRi)QO.C(vp, text, 0, false);
				try
				{
					Xg xg = bulkClient.p(text4, null, vp.yz());
					// Registers this object as the receiver, so f and n get the request's events
					// while M() runs.
					xg.e(this);
					try
					{
						xg.M();
					}
					catch (System.Exception ex)
					{
						// Keeps the first error, since a callback may already have recorded one
						// during M().
						if (downloadError == null)
						{
							downloadError = ex;
						}
					}
					finally
					{
						xg.b();
					}
				}
				finally
				{
					try
					{
						// The output file is closed even after a failure; close errors are
						// swallowed so they cannot replace the download error.
						output.yG();
					}
					catch (System.Exception ex2)
					{
					}
				}

				if (downloadError != null)
				{
					// dM errors are rethrown unchanged; any other error is wrapped in a dM that
					// keeps it as the inner exception.
					if (downloadError is dM)
					{
						throw (dM)downloadError;
					}

					throw new dM("Salesforce", "Could not download bulk query response data: " + fb.qu(downloadError), downloadError);
				}

				// The counter advances only after a successful download.
				fileCount++;
				Log("Result " + text3 + " written into file " + text);
				// CeZ reads "filename" and "batchid" from this row to find the file and mark the
				// batch.
				vp.Tr("filename", text);
				vp.Tr("batchid", text2);
				vp.Tr("resultid", text3);
				vp.jh();
			}
		}

		public void f(int event_Renamed, string data)
		{
			// Event 0 is ignored; any other event turns its text into the download error, unless
			// an error is already set.
			if (event_Renamed == 0 || downloadError != null)
			{
				return;
			}

			downloadError = new dM("Salesforce", "Could not download bulk query response data: " + data);
		}

		public void n(int event_Renamed, byte[] data, int offset, int len)
		{
			if (downloadError != null)
			{
				return;
			}

			// Only event 1 chunks are written, and writing stops once an error is recorded.
			if (event_Renamed == 1)
			{
				try
				{
					output.C(data, offset, len);
				}
				catch (System.Exception ex)
				{
					downloadError = ex;
				}
			}
		}

#pragma warning disable
		public void k(int event_Renamed, string nodeName)
		{
		}

		public void a(string fileName, int num, string mediaType)
		{
		}

		public void L(int event_Renamed, string elementName)
		{
		}

		public void y(string variableName, string namespaceUrl)
		{
		}

		public void d(int event_Renamed, string nodeName, string namespaceUrl)
		{
		}

		public void j(string name, bool[] defaults)
		{
		}

		public void O(string text, string bidiTextLevelsNamespaceAlias, string bidiTextLevelsOriginalNamespaceAlias, string bidiTextLevelsOriginalName, string bidiTextLevelsName, bool bidiTextLevelsDefault)
		{
		}

		public void n(byte[] data, string namespaceAlias, string originalNamespaceAlias, string originalName, bool[] shifts)
		{
		}

		public void k(string name)
		{
		}

		public void f(int num)
		{
		}

		public void r(int num)
		{
		}

		public void P(string expression, int lineNumber, string columnNumber)
		{
		}

#pragma warning restore
	}
}
