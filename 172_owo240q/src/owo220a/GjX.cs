/*
 * Downloads one chunk of rows and stores them, page by page, in the chunk buffer kept in the state
 * store. cS reads the chunk settings and the column layout and converters saved under "trunkinfo",
 * then calls t with this object as the GoC, so parsed rows arrive through EV. EV copies, converts
 * and appends each row, flushing full pages under consecutive page indexes. cS stores the last
 * page after t returns and logs throughput.
 */
using System;

using System.Security.Cryptography;

namespace owo220a {
	internal class GjX : Gom, mI, GoC {

		private int rowCount;
		private long extraTicks = 0L;
		/// <summary>
		/// Number of pages EV has already flushed; the next page is stored at startPageIndex +
		/// pageOffset.
		/// </summary>
		private int pageOffset;
		private int chunkSize;

		private VCN columns;

		private int chunkIndex;
		private int startPageIndex;
		private int pageSize;

		private VBG<int, GoU> converters = null;

		private XXj chunkBuffer;

		public string PB() {
			return null;
		}



		public void cS(VTd parameters) {
            
			p(parameters);
			string url = N.HY("chunkurl");
            
			rowCount = IF.z(N.HY("rowcount"), 0);
			chunkSize = IF.z(N.HY("chunksize"), 0);
			chunkIndex = IF.z(N.HY("chunkindex"), 0);
			startPageIndex = IF.z(N.HY("pageindex"), 0);
			pageSize = IF.z(N.HY("PageSize"), 5000);

			dG TK = (dG)N.Hn("connection");

			VCR scriptLog = new VCR();
			scriptLog.AT("[Download Begin] #").AT(chunkIndex).AT(" ").AT(" Total Rows [").AT(rowCount).AT("], start page index [").AT(startPageIndex).AT("].");
			GoY.j(TK, 2, scriptLog.ToString());

			XEY store = (XEY)N.Hn("statestore");
			GoF page = (GoF)store.Tl("trunkinfo");
			if(page != null) {
				columns = page.D();
				converters = page.v();
			}
			
			chunkBuffer = (XXj)store.Tl("chunkbuffer");

			rows = new XEA<VWX>(pageSize);

			long time = VCk.a();

			t(url, page, this);

			long time_end = VCk.a();

			// Stores whatever EV has not flushed yet under the next page index; if no row arrived,
			// this is an empty page at startPageIndex.
			chunkBuffer.XV(startPageIndex + pageOffset, rows);

			scriptLog = new VCR();
			// chunkSize / 1024 is integer division done before the double divide: 2,097,152 over a
			// time difference of 2000 gives 2048 / 2.0 = 1024.00.
			double cost_time = (time_end - time)/1000.0;
			scriptLog.AT("[Download End] #").AT(chunkIndex).AT(" ")
						.AT((chunkSize / 1024 / cost_time).ToString("#.00")).AT("(KB/S)")
						.AT(" extra: ").AT(extraTicks).AT("(ms)");
			GoY.j(TK, 2, scriptLog.ToString());


		}

		private XEA<VWX> rows;
		public void EV(VCG row) {
			// The check runs before the new row is added, so with pageSize 5000 and startPageIndex
			// 10, rows 1 to 5000 are stored as page 10 only when row 5001 arrives.
			if(rows.WQ() >= pageSize) {
				chunkBuffer.XV(startPageIndex + pageOffset, rows);
				rows = new XEA<VWX>();
				
				pageOffset++;
			}

			long time = VCk.a();

			// The parser clears and reuses the row it passes in, so the values are copied before
			// row.Clear().
			VCG raw = new VCG(row.I());
			for(int index = 0; index < row.I(); index++) {
				raw.Add(row.k(index));
			}
			row.Clear();

			ApplyConverters(raw);

			VmZ news = new VmZ(false, columns, raw, null);
			VQp vInlineData = new VQp(null, news);
			rows.Add(new VWV(vInlineData));

			extraTicks += VCk.a() - time;
		}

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
    
	internal sealed class GjV {
	}
	internal sealed class GjG {
		String value;
		public GjG(String a) {
			value=a;
		}
		public String j() {
			return value;
		}
	}
	internal sealed class Gjh : CB {

		private XEA<VWX> rows = new XEA<VWX>();
		private int count = 0;
		/// <summary>
		/// Casts each record to VWV, so any other VWX type throws InvalidCastException, then marks
		/// it with I(true) before keeping it.
		/// </summary>
		public void PA(VWX a) {

			VWV a1=(VWV)a;
			a1.I(true);
			rows.Add(a1);
			count++;
		}
		internal XEA<VWX> C() {
			return rows;
		}
	}

	internal class GjA {

		public String O;
		public String j;
		public String S;
		public String u;
		public int Q;
		public String v;
		public int i;
		public String W;
		public Boolean m;
		public String Y;
	}
}
