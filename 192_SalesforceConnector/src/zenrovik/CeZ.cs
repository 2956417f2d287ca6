using zenrovik;
using System;

namespace zenrovik
{
	internal class CeZ : CLf, nu, wC, sL
	{
		public string uc()
		{
			string result = null; return result;
		}

		/// <summary>
		/// Used only for timed waits when no worker has a file ready.
		/// </summary>
		private readonly object waitLock = new object();

		/// <summary>
		/// Matched against the lower-cased object name for any API version.
		/// </summary>
		private static string[] AlwaysSupportedObjects = new string[]
				{
					"account",
					"campaign",
					"campaignmember",
					"case",
					"contact",
					"lead",
					"loginhistory",
					"opportunity",
					"task",
					"user"
				};

		/// <summary>
		/// Each ObjectsSinceV list applies only when the API version number is at least the one in
		/// its name.
		/// </summary>
		private static string[] ObjectsSinceV50 = new string[]
				{
					"accountcontactrelation",
					"accountteammember",
					"aivisitsummary",
					"asset",
					"b2bmktactivity",
					"b2bmktprospect",
					"candidateanswer",
					"casearticle",
					"casecomment",
					"conversationentry",
					"einsteinanswerfeedback",
					"emailmessage",
					"engagementscore",
					"event",
					"eventrelation",
					"feeditem",
					"individual",
					"leadinsight",
					"livechattranscript",
					"loyaltyledger",
					"loyaltymembercurrency",
					"loyaltymembertier",
					"loyaltypartnerproduct",
					"loyaltyprogrammember",
					"loyaltyprogrampartner",
					"note",
					"objectterritory2association",
					"opportunitycontactrole",
					"opportunityhistory",
					"opportunitylineitem",
					"opportunitysplit",
					"opportunityteammember",
					"pricebook2",
					"pricebookentry",
					"product2",
					"quicktext",
					"quote",
					"quotelineitem",
					"replytext",
					"scoreintelligence",
					"termdocumentfrequency",
					"transactionjournal",
					"userrole",
					"voicecall",
					"workorder",
					"workorderlineitem"
				};

		private static string[] ObjectsSinceV51 = new string[]
				{
					"claim",
					"claimparticipant",
					"contractlineitem",
					"customerproperty",
					"insurancepolicy",
					"insurancepolicyasset",
					"insurancepolicyparticipant",
					"productconsumed",
					"productrequired",
					"servicecontract"
				};

		private static string[] ObjectsSinceV53 = new string[]
				{
					"assignedresource",
					"conversationdefinitioneventlog",
					"linkedarticle",
					"mlretrainingfeedback",
					"taskrelation",
					"voicecallrecording",
					"webcart",
					"workloadunit"
				};

		private static string[] ObjectsSinceV54 = new string[]
				{
					"changerequest",
					"incident",
					"order",
					"orderitem",
					"problem",
					"workplan",
					"workplantemplate"
				};

		private static string[] ObjectsSinceV55 = new string[]
				{
					"contentdistribution",
					"contentdocument",
					"contentversion",
					"conversationreason",
					"conversationreasonexcerpt",
					"conversationreasongroup",
					"loyaltyaggrpointexprledger",
					"loyaltyprogrammbrpromotion",
					"loyaltyprogrampartnerledger",
					"voucher"
				};

		private string jobUrl;

		private COC bulkClient;

		private XZs xmlReader;

		private COX resultQueue;

		private string jobId;

		private string batchId;

		private COh batchTracker;

		/// <summary>
		/// Stored in milliseconds: the BulkQueryTimeout input in minutes times 60000.
		/// </summary>
		private int queryTimeout;
		private int pollingInterval;

		private VZ logger;

		private hkk<string> headerNames = new hkk<string>();

		private Xbe aliasMap = new Xbe();

		private System.Exception processingError;

		private ws csvReader;

		private int pageSize;

		private hfn pageBuffer;

		private hhe currentPage;

		private int columnIndex;

		/// <summary>
		/// Header positions where placeholder names are inserted before the column map is built.
		/// </summary>
		private int[] dummyFieldIndexes;

		/// <summary>
		/// Maps each CSV column to its page field index, skipping placeholder positions.
		/// </summary>
		private int[] columnMap;

		/// <summary>
		/// Set true at the start of each file so that its first record is treated as the header.
		/// </summary>
		private bool readingHeader;

		private long lastPollTime;

		private void Log(string s)
		{
			if (logger != null)
			{
				logger.Od(2, "[Salesforce|Batch] ", s);
			}
		}

		// Some objects are only supported for bulk query chunking in certain API versions.
		private bool IsChunkingSupported(string objectName)
		{
			if (objectName.EndsWith("__c")) return true;

			// The version comes from fb.hY with 55.0 as its second argument; the int cast
			// truncates, so 53.5 counts as 53.
			int num = (int)fb.hY(afo.Lw("APIVersion"), double.Parse("55.0"));

			foreach (string s in AlwaysSupportedObjects)
			{
				if (s.Equals(objectName))
				{
					return true;
				}
			}

			if (num >= 50)
			{
				foreach (string s in ObjectsSinceV50)
				{
					if (s.Equals(objectName))
					{
						return true;
					}
				}
			}

			if (num >= 51)
			{
				foreach (string s in ObjectsSinceV51)
				{
					if (s.Equals(objectName))
					{
						return true;
					}
				}
			}

			if (num >= 53)
			{
				foreach (string s in ObjectsSinceV53)
				{
					if (s.Equals(objectName))
					{
						return true;
					}
				}
			}

			if (num >= 54)
			{
				foreach (string s in ObjectsSinceV54)
				{
					if (s.Equals(objectName))
					{
						return true;
					}
				}
			}

			if (num >= 55)
			{
				foreach (string s in ObjectsSinceV55)
				{
					if (s.Equals(objectName))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Parses "key=value" pairs separated by ";" with lower-cased keys; "Name=FullName;Id=Key"
		/// maps name to FullName and id to Key.
		/// </summary>
		private Xbe ParseAliasMapping(string aliasMapping)
		{
			Xbe xbe = new Xbe();
			if (!fb.hL(aliasMapping))
			{
				string[] array = fb.nS(aliasMapping, true, ";");
				foreach (string text in array)
				{
					string[] array2 = fb.nS(text, true, "=");
					xbe.F(array2[0].ToLower(), array2[1]);
				}
			}

			return xbe;
		}

		/// <summary>
		/// Posts a jobInfo document and reads the job id, choosing queryAll or query and Parallel
		/// or Serial from flag. It then posts the query text as the CSV batch body and stores the
		/// batch id. A failure on either request is raised as a dM.
		/// </summary>
		private void CreateJob(bool flag)
		{
			string text = afo.Lw("objectname").ToLower();

			Xg xg = bulkClient.p(jobUrl, "application/xml; charset=UTF-8", afo.yz());
			Cs cs = new Cs();
			try
			{
				xmlReader.Z();
				xmlReader.s(true);
				bool flag2 = t(afo.yz(), (hLa)afo.Lf("query"));
				string text2 = (flag2 ? "queryAll" : "query");

				xg.g(fb.XZ("<jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\">\r\n  <operation>{0}</operation>\r\n  <object>{1}</object>\r\n  <concurrencyMode>{2}</concurrencyMode>\r\n  <contentType>CSV</contentType>\r\n</jobInfo>", new string[]
				{
					text2,
					text,
					flag ? "Parallel" : "Serial"
				}));
				xmlReader.J(cs.K(xg));

				xmlReader.o("/jobInfo/id");
				jobId = xmlReader.Bf();
			}
			catch (System.Exception ex)
			{
				// The response is parsed again as an error document so that its exceptionMessage
				// can go into the failure text.
				try
				{
					xmlReader.Z();
					xmlReader.J(cs.B());
					xmlReader.o("/error/exceptionMessage");
					throw new dM("QueryBulk", "Failed to create job: " + xmlReader.Bf());
				}
				catch (System.Exception ex2)
				{
					throw new dM("QueryBulk", "Failed to create job: " + fb.qu(ex) + ": " + fb.qu(ex2));
				}
			}
			finally
			{
				xg.b();
			}

			xg = bulkClient.p(jobUrl + jobId + "/batch/", "text/csv; charset=UTF-8", afo.yz());
			try
			{
				cs.s();
				xg.g(afo.Lw("query"));

				xmlReader.Z();
				xmlReader.J(cs.K(xg));
				xmlReader.o("/batchInfo/id");
				batchId = xmlReader.Bf();
			}
			catch (System.Exception ex)
			{
				throw new dM("QueryBulk", "Failed to create batch: " + fb.qu(ex));
			}
			finally
			{
				xg.b();
			}
		}

		/// <summary>
		/// Reads a batch's result list, queues "batch|result|url" for each "result" child, and
		/// returns the count for the tracker.
		/// </summary>
		private int EnqueueBatchResults(string s)
		{
			string location = jobUrl + "" + jobId + "/batch/" + s + "/result";
			this.Log("Fetching results of batch " + s);
			Xg xg = bulkClient.p(location, null, afo.yz());
			string text = new Cs().Y(xg);
			xg.b();
			xmlReader.Z();
			xmlReader.s(true);
			xmlReader.J(text);
			xmlReader.o("/result-list");
			int num = 0;
			for (int i = 0; i < xmlReader.BB(); i++)
			{
				// Children are addressed 1-based, and the reader goes back to the list node after
				// each one.
				xmlReader.o("/result-list/[" + (i + 1) + "]");
				if (fb.he("result", xmlReader.Bw()))
				{
					string text2 = xmlReader.Bf();
					this.Log("Enqueuing result " + text2 + " for batch " + s);
					resultQueue.t(s + "|" + text2 + "|" + location + "/" + text2);
					num++;
				}
				xmlReader.o("/result-list");
			}
			this.Log("Batch " + s + " had " + num + " results");

			return num;
		}

		private void PollBatches()
		{
			long currentTimeMillis = Xbd.D();
			// Throttles polling: with an interval of 500, a last poll at 1000 and now at 1300, it
			// returns without polling.
			if (currentTimeMillis - lastPollTime < pollingInterval)
			{
				return;
			}

			lastPollTime = currentTimeMillis;
			// BB refreshes the tracker, then BM yields batch ids one at a time until null, each
			// getting its results enqueued.
			batchTracker.BB();

			while (true)
			{
				string bm = batchTracker.BM();
				if (bm == null)
				{
					break;
				}

				int num = EnqueueBatchResults(bm);
				batchTracker.J(bm, num);
			}
		}

		/// <summary>
		/// Closes the job by posting state Closed and returns the response text.
		/// </summary>
		public string N()
		{
			Xg xg = bulkClient.p(jobUrl + jobId, "application/xml; charset=UTF-8", afo.yz());
			string result = null;
			try
			{
				xg.g("<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><state>Closed</state></jobInfo>");
				result = new Cs().K(xg);
			}
			finally
			{
				xg.b();
			}

			return result;
		}

		private void ReadDownloadedResults(XVw[] workers)
		{
			// A zero last-poll time makes the first PollBatches run immediately.
			lastPollTime = 0L;

			int num = 0;
			XRi xri = null;
			byte[] array = new byte[8192];
			csvReader = new ws((wC)this);

			fg fg = null;
			try
			{
				this.PollBatches();
				while (!batchTracker.BE())
				{
					this.PollBatches();
					XVs xvs = null;
					for (int j = 0; j < workers.Length; j++)
					{
						// The index advances before each check, so the scan resumes after the last
						// worker chosen; with 3 workers and num 0, worker 1 is tried first.
						num = (num + 1) % workers.Length;
						XVw xvw = workers[num];
						if (xvw.yX(0))
						{
							xvs = xvw.jk();
							break;
						}
					}

					if (xvs == null)
					{
						// No worker has output, so wait one polling interval before looping.
						fb.C(waitLock, pollingInterval);
					}
					else
					{
						string text = xvs.LS("filename");
						xri = (XRi)QO.p(afo, text, 0);
						// Each file begins with a header record, gets a fresh decoder and starts
						// with no error.
						readingHeader = true;
						fg = new fg("utf-8", (sL)this);
						processingError = null;
						this.Log("Got next file from download worker, reading file " + text);

						while (true)
						{
							try
							{
								// Reading stops on end of file or on an error from the read, the
								// decoder, or the nG and nr callbacks.
								if (processingError != null)
								{
									break;
								}

								int num2 = xri.C(array);
								if (num2 <= 0)
								{
									break;
								}

								fg.D(array, 0, num2);
							}
							catch (System.Exception ex)
							{
								if (processingError == null)
								{
									processingError = ex;
								}
							}
						}

						// A partly filled page is emitted at the end of each file rather than
						// carried into the next one.
						if (currentPage != null && currentPage.aa() > 0)
						{
							pageBuffer.Tz(currentPage);
							afo.jh();
							currentPage = null;
						}

						try
						{
							fg.K(false);
						}
						catch (System.Exception ex2)
						{
						}

						fg = null;
						csvReader.y();

						this.Log("Current file completed, deleting " + text);
						try
						{
							xri.yG();
						}
						catch (System.Exception ex3)
						{
						}

						// The downloaded file is deleted and its batch is marked through s before
						// any processing error is raised.
						fb.Oj(text);
						batchTracker.s(xvs.LS("batchid"));
						if (processingError != null)
						{
							if (processingError is dM)
							{
								throw (dM)processingError;
							}
							throw new dM("Salesforce", "Could not process data in batch file (" + text + "): " + fb.qu(processingError), processingError);
						}
					}
				}
			}
			finally
			{
				// Cleanup runs on success and failure alike: reader, decoder and file are closed
				// with errors swallowed, then the job is closed through N.
				try
				{
					csvReader.j();
				}
				catch (System.Exception ex4)
				{
				}

				try
				{
					if (fg != null)
					{
						fg.K(true);
					}
				}
				catch (System.Exception ex5)
				{
				}

				try
				{
					if (xri != null)
					{
						xri.yG();
					}
				}
				catch (System.Exception ex6)
				{
				}

				N();
			}
		}

		public void qG(XRV xrv)
		{
			afo = xrv;

			R(xrv);

			string text = afo.Lw("batchdownloaddir");
			string objectName = afo.Lw("objectname").ToLower();

			bool flag = fb.hk(afo.Lw(""), false);
			bool flag2 = fb.hk(afo.Lw("allowparallel"), true);
			// Chunking needs both a supported object and a bulkQuerySupportsChunking input that is
			// not false.
			bool flag3 = IsChunkingSupported(objectName) && fb.hk(afo.Lw("bulkQuerySupportsChunking"), true);

			int num = afo.LT("bulkquerydummyfields");
			if (num > 0)
			{
				dummyFieldIndexes = new int[num];
				for (int i = 0; i < num; i++)
				{
					dummyFieldIndexes[i] = fb.hf(afo.TP("bulkquerydummyfields", i), 0);
				}
			}

			bulkClient = new COC(m, flag, flag3, afo.Lw("chunkSize"));
			xmlReader = new XZs(null, this);
			aliasMap = ParseAliasMapping(afo.Lw("aliasmapping"));

			aj ajVar = (aj)xrv.Lf("connection");
			logger = ajVar.Xq();
			hhZ hhZVar = (hhZ)xrv.Lf("statestore");
			Rd rd = ((eT)(object)ajVar).Xc();

			pageSize = fb.hf(afo.Lw("BulkPageSize"), 2000);
			// The default of 20 minutes gives 1,200,000 ms.
			queryTimeout = fb.hf(afo.Lw("BulkQueryTimeout"), 20) * 60000;
			// The worker count comes from MaxThreads (default 5) and is forced to 1 when
			// allowparallel is false.
			int num2 = fb.hf(ajVar.hy("MaxThreads"), 5);
			if (!flag2)
			{
				num2 = 1;
			}

			pollingInterval = fb.hf(afo.Lw("BulkPollingInterval"), 500);
			XVw[] array = new XVw[num2];

			pageBuffer = (hfn)afo.Lf("QueryPageBuffer");

			jobUrl = CLf.C(djb);

			// The job must exist first, because its id names the worker sessions and the tracker
			// URL.
			CreateJob(flag2);

			try
			{
				resultQueue = new COX();
				for (int i = 0; i < array.Length; i++)
				{
					// Every worker shares the same queue and bulk client and writes into
					// batchdownloaddir.
					COi qd = new COi(i, resultQueue, text, bulkClient);
					XVw xvw = xrv.TM(qd, xrv.yz());
					xvw.yT(5);
					xvw.ya(queryTimeout);
					xvw.yw(1);

					hTR httpSession = new hTR();
					httpSession.O = xvw;
					// Each worker is registered in the state store under "<jobId>-worker-<i>".
					hhZVar.hI(jobId + "-worker-" + i, httpSession);

					xvw.yX(0);
					array[i] = xvw;
				}

				string text2 = jobUrl + jobId + "/batch/";
				// When bulkClient.i() is false, the tracker URL points at the single created batch
				// instead of the job's batch list.
				if (!bulkClient.i())
				{
					text2 += batchId;
				}

				batchTracker = new COh(afo, bulkClient, text2);
				if (flag2 && bulkClient.i())
				{
					this.Log("Waiting for dummy batch " + batchId + " to initialize");
					// Waits for the first batch, using the query timeout and the polling interval.
					batchTracker.p(batchId, queryTimeout, pollingInterval);
				}

				ReadDownloadedResults(array);
			}
			finally
			{
				if (resultQueue != null)
				{
					// The shared queue is signalled through s(), and then each worker is shut down
					// with jL.
					resultQueue.s();
				}

				XVw[] array2 = array;
				foreach (XVw xvw2 in array2)
				{
					xvw2.jL();
				}

				batchTracker.b(rd, objectName, jobId);
			}
		}

		/// <summary>
		/// Decoder callback that forwards decoded characters to the CSV reader.
		/// </summary>
		public void I(char[] cbuf, int off, int len)
		{
			csvReader.B(cbuf, off, len);
		}

		/// <summary>
		/// Field callback. For the header, names are collected with case-insensitive alias
		/// substitution, unless pageBuffer.D() is already true. For data, the first field starts a
		/// new row through aP, and each value is stored at its mapped column, with empty values
		/// stored as null.
		/// </summary>
		public void nG(string s)
		{
			if (processingError != null)
			{
				return;
			}

			if (readingHeader)
			{
				if (!pageBuffer.D())
				{
					var objectValue = s;
					if (aliasMap.ContainsKey(s.ToLower()))
					{
						objectValue = (string)aliasMap.i(s.ToLower());
					}

					headerNames.Add(objectValue);
				}
			}
			else
			{
				try
				{
					if (columnIndex == 0)
					{
						currentPage.aP();
					}

					currentPage.hy(columnMap[columnIndex], fb.hL(s) ? null : s);
					columnIndex++;
				}
				catch (dM ex)
				{
					processingError = ex;
				}
			}
		}

		/// <summary>
		/// Record callback. After the header it inserts placeholders, builds the column map and
		/// sets up the page buffer. After every record it starts a new page when there is none or
		/// the current one is full.
		/// </summary>
		public void nr()
		{
			if (processingError != null)
			{
				return;
			}

			if (readingHeader)
			{
				if (!pageBuffer.D())
				{
					int num = headerNames.dS();
					if (dummyFieldIndexes != null)
					{
						for (int i = 0; i < dummyFieldIndexes.Length; i++)
						{
							headerNames.g(dummyFieldIndexes[i], "evdefen$dummy");
						}
					}

					int num2 = 0;
					int num3 = 0;
					columnMap = new int[num];

					// columnMap[k] is the position of the k-th non-placeholder name; if the list
					// reads A, placeholder, B, C, the map is 0, 2, 3.
					foreach (string text in headerNames)
					{
						if (!text.Equals("evdefen$dummy"))
						{
							columnMap[num2] = num3;
							num2++;
						}

						num3++;
					}

					string[] fieldNames = headerNames.K();

					try
					{
						// Capacity counts every header field, placeholders included, so 2000 rows
						// of 4 fields gives 8000.
						pageBuffer.hB(pageSize * headerNames.dS(), fieldNames);
					}
					catch (System.Exception ex)
					{
						processingError = ex;
						return;
					}

					headerNames = null;
				}

				readingHeader = false;
			}

			// The column position resets at each record end, so the next field goes to column 0.
			columnIndex = 0;
			if (currentPage == null || currentPage.ar())
			{
				try
				{
					// Polling here keeps batch discovery going while a long file is parsed; the
					// full page is emitted before the next one is taken.
					PollBatches();
					if (currentPage != null)
					{
						pageBuffer.Tz(currentPage);
						afo.jh();
					}

					currentPage = pageBuffer.aj();
				}
				catch (dM ex)
				{
					processingError = ex;
				}
			}
		}
	}
}
