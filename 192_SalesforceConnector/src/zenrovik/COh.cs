/*
 * Tracks the batches of a Salesforce bulk query job from batchInfo XML. BB and p GET the batch
 * list through client and pass it to parser, which is built with this object. aq, nB and nM then
 * collect each batch's id, state, message and counts into maps keyed by batch id. pendingCounts
 * holds a per-batch counter that is -1 until J sets it and s lowers it. BM returns a Completed
 * batch still at -1, and BE reports whether every batch has finished with every Completed one at
 * 0. b writes one status row per batch and throws when none succeeded.
 */
using System;
using System.Runtime.CompilerServices;

namespace zenrovik
{
	internal sealed class COh : hjY
	{
		private readonly object syncRoot;

		private XRV context;

		private COC client;

		private string baseUrl;

		private XZs parser;

		private string currentText;

		private string batchId;

		private string batchState;

		private string stateMessage;

		private string recordsFailed;

		private string recordsProcessed;

		/// <summary>
		/// These maps are filled in nM when a batchInfo element closes; a later parse overwrites
		/// values for the same id.
		/// </summary>
		private XTw<string, string> batchStates = new XTw<string, string>();

		private XTw<string, string> batchMessages = new XTw<string, string>();

		/// <summary>
		/// -1 marks a batch not yet claimed through BM and J. It is set only for a new id, so
		/// re-parsing never resets a count set by J.
		/// </summary>
		private XTw<string, int> pendingCounts = new XTw<string, int>();

		private XTw<string, int> processedCounts = new XTw<string, int>();

		private XTw<string, int> failedCounts = new XTw<string, int>();

		internal COh(XRV context, COC client, string baseUrl)
		{
			this.syncRoot = new object();
			this.context = context;
			this.client = client;
			this.baseUrl = baseUrl;
			this.parser = new XZs(this, this);
		}

		public string BM()
		{
			Xba iterator = fb.qB<string, string>(this.batchStates);
			while (iterator.jG())
			{
				string id = (string)iterator.jI();
				string state = this.batchStates.Pz(id);
				if (state.Equals("Completed"))
				{
					int pending = this.pendingCounts.Pz(id);
					// The same id keeps being returned until J changes its counter.
					if (pending == -1)
					{
						return id;
					}
				}
			}
			return null;
		}

		public void J(string id, int count)
		{
			this.pendingCounts.qS(id, count);
		}

		public void s(string id)
		{
			this.pendingCounts.qS(id, this.pendingCounts.Pz(id) - 1);
		}

		/// <summary>
		/// Polls baseUrl plus id, waiting through fb.C before each GET, until that batch reads
		/// NotProcessed, the state the original batch takes once PK chunking has split it. A
		/// timeout of -1 waits without limit; otherwise a dM is thrown after the deadline.
		/// </summary>
		public void p(string id, int timeout, int interval)
		{
			long deadline = Xbd.D() + (long)timeout;
			this.parser.Z();
			this.parser.e(false);
			string url = this.baseUrl + id;
			bool initialized = false;
			while (!initialized && (timeout == -1 || Xbd.D() <= deadline))
			{
				fb.C(this.syncRoot, interval);
				Xg request = this.client.p(url, null, this.context.yz());
				try
				{
					Cs reader = new Cs();
					this.parser.J(reader.Y(request));
					if (this.batchStates.ContainsKey(id) && this.batchStates.Pz(id).Equals("NotProcessed"))
					{
						initialized = true;
					}
				}
				finally
				{
					request.b();
				}
			}
			if (!initialized)
			{
				throw new dM("Salesforce", "Timed out waiting PK chunking to initialize.");
			}
		}

		public void BB()
		{
			this.parser.Z();
			this.parser.e(false);
			Xg request = this.client.p(this.baseUrl, null, this.context.yz());
			try
			{
				Cs reader = new Cs();
				this.parser.J(reader.Y(request));
			}
			finally
			{
				request.b();
			}
		}

		public bool BE()
		{
			Xba iterator = fb.qB<string, string>(this.batchStates);
			while (iterator.jG())
			{
				string id = (string)iterator.jI();
				string state = this.batchStates.Pz(id);
				// Any other state means the job is not finished. A Completed batch must be at
				// exactly 0, so one still at -1 also returns false; for example, J(id, 3) followed
				// by three s(id) calls reaches 0.
				bool finished = state.Equals("Completed") || state.Equals("Failed") || state.Equals("NotProcessed");
				if (!finished)
				{
					return false;
				}
				if (state.Equals("Completed"))
				{
					int pending = this.pendingCounts.Pz(id);
					if (pending != 0)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Each row has nine columns: success flag, code ('0', '1' or '2'), message, status,
		/// processed count, batch id, job id, source name and an empty column.
		/// </summary>
		public void b(Rd target, string sourceName, string jobId)
		{
			hXj writer = target.p();
			int succeeded = 0;
			Xba iterator = fb.qB<string, string>(this.batchStates);
			while (iterator.jG())
			{
				string id = (string)iterator.jI();
				string state = this.batchStates.Pz(id);
				string message = this.batchMessages.ContainsKey(id) ? this.batchMessages.Pz(id) : null;
				int processed = this.processedCounts.ContainsKey(id) ? this.processedCounts.Pz(id) : 0;
				int failed = this.failedCounts.ContainsKey(id) ? this.failedCounts.Pz(id) : 0;
				Xbw row = new Xbw(9);
				// Completed with failures is written as DROPPED but still counts as succeeded, as
				// does NotProcessed. Only other states, or an empty batch list, leave succeeded at
				// 0.
				if (state.Equals("Completed"))
				{
					succeeded++;
					if (failed == 0)
					{
						row.Add("true");
						row.Add("0");
						row.Add("");
						row.Add("READ");
						row.Add(string.Concat(processed));
						row.Add(id);
						row.Add(jobId);
						row.Add(sourceName);
						row.Add("");
					}
					else
					{
						string detail = (!fb.hL(message)) ? (": " + message) : "";
						row.Add("false");
						row.Add("1");
						// For example, 4 failures with message 'x' give '4 failed rows: x'.
						row.Add(string.Concat(failed + " failed rows", detail));
						row.Add("DROPPED");
						row.Add(string.Concat(processed));
						row.Add(id);
						row.Add(jobId);
						row.Add(sourceName);
						row.Add("");
					}
				}
				else if (state.Equals("NotProcessed"))
				{
					succeeded++;
					row.Add("true");
					row.Add("0");
					row.Add("Batch was canceled by Salesforce");
					row.Add("CANCELED");
					row.Add("0");
					row.Add(id);
					row.Add(jobId);
					row.Add(sourceName);
					row.Add("");
				}
				else
				{
					row.Add("false");
					row.Add("2");
					row.Add(message);
					row.Add("FAILED");
					row.Add("0");
					row.Add(id);
					row.Add(jobId);
					row.Add(sourceName);
					row.Add("");
				}
				try
				{
					writer.F(row);
				}
				catch (dM)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new dM("Salesforce", "Could not report status of bulk query: " + fb.qu(ex), ex);
				}
			}
			if (succeeded == 0)
			{
				throw new dM("Salesforce", "Could not execute bulk query, all batches were unsuccessful. Check LastResultInfo#TEMP for more information.");
			}
		}

		public void au(string value)
		{
		}

		public void aT(string value)
		{
		}

		public void Xw(int code, string message)
		{
		}

		public void Xa(string name, string[] values)
		{
		}

		public void aw(string value)
		{
		}

		public void aa(string value)
		{
		}

		public void ad(string value)
		{
		}

		public void Xd(string name, string value)
		{
		}

		public void XP(string name, string value)
		{
		}

		/// <summary>
		/// Keeps the latest element text; nM assigns it to the field named by the closing element.
		/// </summary>
		public void aq(string text)
		{
			this.currentText = text;
		}

		public void nB(string uri, string name, string qualifiedName, bool empty)
		{
			// Clearing the fields at each batchInfo start keeps one batch's values out of the
			// next.
			if (name.Equals("batchInfo"))
			{
				this.batchId = "";
				this.batchState = "";
				this.stateMessage = "";
				this.recordsProcessed = "";
				this.recordsFailed = "";
			}
		}

		public void nM(string uri, string name, string qualifiedName, bool empty)
		{
			if (name.Equals("batchInfo"))
			{
				if (!this.pendingCounts.ContainsKey(this.batchId))
				{
					this.pendingCounts.qS(this.batchId, -1);
				}
				this.batchStates.qS(this.batchId, this.batchState);
				this.batchMessages.qS(this.batchId, fb.ha(this.stateMessage, ""));
				try
				{
					// If fb.hf throws on the text, 0 is stored.
					this.processedCounts.qS(this.batchId, fb.hf(this.recordsProcessed, 0));
				}
				catch (Exception)
				{
					this.processedCounts.qS(this.batchId, 0);
				}
				try
				{
					this.failedCounts.qS(this.batchId, fb.hf(this.recordsFailed, 0));
				}
				catch (Exception)
				{
					this.failedCounts.qS(this.batchId, 0);
				}
			}
			else if (name.Equals("id"))
			{
				this.batchId = this.currentText;
			}
			else if (name.Equals("state"))
			{
				this.batchState = this.currentText;
			}
			else if (name.Equals("stateMessage"))
			{
				this.stateMessage = this.currentText;
			}
			else if (name.Equals("numberRecordsProcessed"))
			{
				this.recordsProcessed = this.currentText;
			}
			else if (name.Equals("numberRecordsFailed"))
			{
				this.recordsFailed = this.currentText;
			}
		}
	}
}
