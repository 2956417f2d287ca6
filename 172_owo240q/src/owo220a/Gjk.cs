/*
 * Downloads every chunk node listed in the state store, one after another, and hands the rows to a
 * shared row buffer as fixed-size pages. cS requires the "trunkinfo" column layout and logs each
 * node. For each node it calls Download, which retries t on IG failures, and parsed rows reach EV,
 * which copies, converts and adds them to the current page. PushPage hands a page to the buffer
 * and starts the next one at the running row index. cS pushes any partial page after each node, so
 * no page spans two nodes.
 */
using System.Threading;
using System.Collections;

using System.Security.Cryptography;

namespace owo220a {
	internal class Gjk : Gom, mI, GoC {

		private VCN columns;

		private GdA rowBuffer;

		private Gdk pageFactory;

		private GjZ currentPage;

		private int rowIndex;

		private int pageSize;
		
		private LU connection;

		public string PB() {
			return null;
		}



		public void cS(VTd parameters) {

			p(parameters);

		
			connection = (LU)parameters.Hn("connection");

			pageSize = IF.z(parameters.HY("PageSize"), 5000);
			XEY store = (XEY)N.Hn("statestore");

			GoF page = (GoF)store.Tl("trunkinfo");
			if(page == null) {
				throw new Ad("CoreException", "The trunk page info is missing.");
			}

			rowBuffer = (GdA)store.Tl("rowbuffer");
			pageFactory = rowBuffer.t();

			rowIndex = 0;
			currentPage = pageFactory.o(0, pageSize);

			columns = page.D();
			converters = page.v();

			dG TK = (dG)N.Hn("connection");
			GoA nodes = ((GoA)store.Tl("chunknodes")).I();
			LogChunks(TK, nodes);

			for(; nodeIndex < nodes.D(); nodeIndex++) {

				long time = VCk.a();

				Goh node = nodes.y(nodeIndex);

				string url = node.c;

				extraTicks = 0L;
				pushedPages = 0;
				// Used only in log lines; it is integer division plus one, so 12,000 rows with
				// pageSize 5000 log 3 pages.
				pageCount = node.u / pageSize + 1;
				double size = node.y / 1024L;
				VCR scriptLog = new VCR();
				scriptLog.AT("[Download Begin] #").AT(nodeIndex).AT(" ").AT(size.ToString("#.00")).AT("(KB) ").AT(pageCount).AT("(pages) ").AT(node.u).AT("(rows)");
				GoY.j(TK, 5, scriptLog.ToString());

				Download(url, page, this);

				if(currentPage.b() > 0)
					PushPage();

				scriptLog.I(0);
				long time_end = VCk.a();
				double cost_time = (time_end - time)/1000.0;
				double bandwidth = node.y/1024/cost_time;
				scriptLog.AT("[Download End] #").AT(nodeIndex).AT(" ").AT(bandwidth.ToString("#.00")).AT("(KB/S)")
							.AT(" extra: ").AT(extraTicks).AT("(ms)");
				GoY.j(TK, 5, scriptLog.ToString());




			}

			if(currentPage.b() > 0)
				PushPage();
			


		}

		private void LogChunks(dG _connection, GoA _nodes) {
			for (int index = 0; index < _nodes.D(); index++) {
				Goh node = _nodes.y(index);
				string data = "Query Chunk [" + node.c + "] - Row Count: " + node.u;
				GoY.j(_connection, 2, data);
			}
		}

		private void Download(string _chunkURL, GoF _trunkInfo, GoC _parser) {
			int switchToCurrent = 0;

			int MaxRetry = XBV.e(connection);
			int retryInterval = XBV.M(connection);

			// switchToCurrent counts attempts, so with MaxRetry 3 the fourth failure is rethrown.
			// An IG with a positive v() replaces the wait for this and later retries of this call,
			// and exception types other than IG escape at once.
			while (true) {
				try {
					switchToCurrent++;
					t(_chunkURL, _trunkInfo, this);
					break;
				} catch(IG e) {
					if( switchToCurrent > MaxRetry) {
						throw e;
					}
					if(e.v() > 0) {
						retryInterval = e.v();
					}
					if(!IF.Uq(cze)) {
						AE.F(cze).I(1, Ws.j("Retrying the request attempt number [{0}] after finding error: {1}",
							switchToCurrent,  IF.nW(e)));
					}
					Thread.Sleep(retryInterval);
				}
			}


		}

		public void EV(VCG row) {
			long time = VCk.a();

			// Full pages are pushed before the new row is added, so a page pushed from here holds
			// exactly pageSize rows.
			if(currentPage.b() >= pageSize) {
				PushPage();
			}

			VCG raw = new VCG(row.I());
			for(int index = 0; index < row.I(); index++) {
				raw.Add(row.k(index));
			}
			row.Clear();

			ApplyConverters(raw);

			currentPage.p(raw);

			// rowIndex counts rows across all nodes, so each new page starts at the absolute index
			// of its first row.
			rowIndex++;

			extraTicks += VCk.a() - time;


		}





		private void PushPage() {

			rowBuffer.y(currentPage);

			// The next page is created only after the handoff, so EV never adds rows to a page the
			// buffer already holds.
			currentPage = pageFactory.o(rowIndex, pageSize);

			N.Ef();

			pushedPages++;

			VCR scriptLog = new VCR();
			scriptLog.AT("[Download push] #").AT(nodeIndex).AT(" ").AT(pushedPages).AT("/").AT(pageCount).AT("(pages)");
			GoY.j((dG)connection, 5, scriptLog.ToString());


		}

		/// <summary>
		/// Kept as a field so PushPage can log which node its pages came from.
		/// </summary>
		private int nodeIndex = 0;

		private VBG<int, GoU> converters = null;
		private int pageCount = 0;
		private int pushedPages = 0;
		private long extraTicks = 0L;
		private void ApplyConverters(VCG _source) {
			if(converters == null) {
				return;
			}
			System.Collections.IDictionaryEnumerator en = converters.GetEnumerator();
			while (en.MoveNext()) {		
				int index = (int) en.Key;
				GoU converter = (GoU) en.Value;
				if (index < _source.I()) {
					_source.r(index, converter.s.JY((string) _source.k(index), converter));
				}
			}
		}
	}
}
