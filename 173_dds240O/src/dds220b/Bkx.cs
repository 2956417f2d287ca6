/*
 * Runs a parallel scan as background work that outlasts a single call. N finds or creates a worker
 * around ParallelScan, kept in the state store under "mti", and polls it for a bounded number of
 * rounds. ParallelScan.qf first records key column types and column indexes, then runs a
 * single-page scan of segment 0. It gives a worker to each segment still open, with segment 0
 * resuming from that first scan's start key. RunWorkers polls the workers in turn until all are
 * done.
 */
using System;

namespace dds220b
{
	internal class Bkx
	{
		public Bkx(BEJ producer, qd r, OTf t, BEY v)
		{
			this.producer = producer;
			this.scan = new Bkx.ParallelScan(producer, r, t, v);
		}

		public void N()
		{
			OnY context = this.producer.o();
			CEG stateStore = (CEG)context.Yq("statestore");
			fU connection = (fU)context.Yq("connection");
			// Because the worker is kept under "mti", a later call on the same statement resumes
			// polling the same scan instead of starting another.
			CRx state = (CRx)stateStore.OH("mti");
			if (state == null)
			{
				state = new CRx();
				state.i = context.OY(scan, context.EI());
				state.i.Ep(connection.JJ("timeout", 60));
				state.i.YI(10000);
				stateStore.Av("mti", state);
			}
			this.PollUntilDone(state.i, context);
		}

		private void PollUntilDone(OYv worker, OnY context)
		{
			int count = 0;
			// Polling stops when Tn() fails or after 2000 rounds. At the limit, a new Guid goes to
			// producer.Q().Lm, the call BkY uses to pass on a continuation token.
			while (worker.Tn() && count < 2000)
			{
				count++;
				worker.Yd(context);
				if (count == 2000)
				{
					this.producer.Q().Lm(Guid.NewGuid().ToString());
				}
			}
		}

		private readonly BEJ producer;

		private readonly Bkx.ParallelScan scan;

		internal sealed class ParallelScan : qR
		{
			public ParallelScan(BEJ producer, qd result, OTf dictionary, BEY schema)
			{
				this.producer = producer;
				this.table = result;
				this.columnMap = dictionary;
				this.schema = schema;
			}

			public string bX()
			{
				return null;
			}

			public void qf(OnY context)
			{
				int segmentCount = Bks.U(this.producer.D());
				OYv[] workers = new OYv[segmentCount];
				ORv<string, OTR<string>> keyTypes = new ORv<string, OTR<string>>();
				// Only columns for which table.iw holds are recorded, keyed by full path with
				// their other:dynamodatatype; Bkq uses these to read LastEvaluatedKey.
				for (int i = 0; i < this.table.a(); i++)
				{
					if (this.table.iw(i))
					{
						string value = this.table.JX(i, "other:fullpath");
						string value2 = this.table.JX(i, "other:dynamodatatype");
						OTR<string> freeList = new OTR<string>();
						freeList.Add(value2);
						keyTypes.qH(value, freeList);
					}
				}
				int columnIndex = 0;
				context.Ez().YT(true);
				OTG hashEnumerator = columnMap.TI();
				while (hashEnumerator.Td())
				{
					// Each mapped name is lowercased and given the next index, with a null added
					// to Tk() at each step. Every segment scan receives this same table.
					context.Ez().Tr().Add((object)((string)this.columnMap.D(hashEnumerator.Tf())).ToLower(), columnIndex);
					context.Ez().Tk().Add(null);
					columnIndex++;
				}
				Bkq first = new Bkq(this.producer.D(), keyTypes, this.columnMap, this.schema);
				first.x(true);
				context.YJ(first);
				int finished = 0;
				for (int j = 0; j < segmentCount; j++)
				{
					// With 4 segments and no start key left by the first scan, segment 0 counts as
					// finished and gets no worker, while segments 1 to 3 get one each.
					if (j == 0 && Hq.gk(first.i()))
					{
						finished++;
					}
					else
					{
						Bkq segmentScan = new Bkq(this.producer.D(), keyTypes, this.columnMap, this.schema);
						segmentScan.g(context.Ez().Tr());
						segmentScan.i(j);
						if (j == 0 && !Hq.gk(first.i()))
						{
							segmentScan.R(first.i());
						}
						workers[j] = context.OY(segmentScan, context.EI());
						workers[j].Ep(this.producer.D().JJ("timeout", 60));
						workers[j].YI(2000);
					}
				}
				try
				{
					this.RunWorkers(context, workers, finished);
				}
				catch (Exception ex)
				{
					throw new UP("500", Hq.Tx(ex));
				}
			}

			private void RunWorkers(OnY context, OYv[] workers, int finished)
			{
				for (int i = 0; i < workers.Length; i++)
				{
					// The loop runs in turn: at the last slot i is set to -1 so it starts over. It
					// ends only when finished equals the worker count, and empty slots belong to
					// finished segments.
					if (finished == workers.Length)
					{
						break;
					}
					int count = 0;
					if (workers[i] == null)
					{
						if (i == workers.Length - 1)
						{
							i = -1;
						}
						continue;
					}
					//poll each segment at most 500 times,
					//if after that, the sync is not done, move on to the next one
					while (workers[i].Yf(0) && count < 500)
					{
						count++;
						workers[i].Yd(context);
					}
					// A finished worker gets Ts(), counts as finished, and its slot is cleared so
					// later rounds skip it.
					if (workers[i].TE())
					{
						workers[i].Ts();
						finished++;
						workers[i] = null;
					}
					if (i == workers.Length - 1)
					{
						i = -1;
					}
				}
			}

			private readonly BEJ producer;

			private readonly qd table;

			private readonly OTf columnMap;

			private readonly BEY schema;
		}
	}
}
