/*
 * Scans one segment of a table page by page. qf stores the context, hands a shared column-index
 * table to its parser when one was given, and runs RunPage. RunPage runs a CRL request built
 * around this object, and uH performs Scan. Pages repeat while startKey is set, unless singlePage
 * is on. Scan posts a Scan request with the segment, total segments, optional ExclusiveStartKey
 * and Limit, passes rows through Bkk using the column map, and rebuilds startKey from
 * LastEvaluatedKey through the key types. R and i let a caller seed or read the start key, as Bkx
 * does after a first single-page scan.
 */
using System;

namespace dds220b
{
	internal sealed class Bkq : Cia, qR
	{
		private readonly fU connection;

		private readonly OTf columnMap;

		private readonly BEY tableName;

		private readonly ORv<string, OTR<string>> keyTypes;

		private int totalSegments;

		private OnY context;

		private int segment = 0;

		//used for paging through rows
		private string startKey = null;

		private bool singlePage = false;

		private int limit = -1;

		private System.Collections.Hashtable columnIndexes = null;

		private BkC rowHandler = null;

		private Bki rowListener = null;

		public Bkq(fU connection, ORv<string, OTR<string>> v, OTf r, BEY v2)
		{
			this.connection = connection;
			this.keyTypes = v;
			this.columnMap = r;
			this.tableName = v2;
			// The segment count and page limit start from connection settings; P and W can
			// override them.
			this.totalSegments = Bks.U(connection);
			this.limit = Bks.c(connection);
		}

		public void qf(OnY context)
		{
			this.context = context;

			// The shared index table is installed before the first page, so rows from every
			// segment use the same column positions.
			if (this.columnIndexes != null)
			{
				this.context.Ez().YT(true);
				this.context.Ez().YH(this.columnIndexes);
			}

			this.RunPage();
			
			// singlePage stops after one page and leaves startKey for the caller to read through
			// i(); otherwise pages run until Scan leaves startKey empty.
			while (!this.singlePage && !Hq.gk(this.startKey))
			{
				this.RunPage();
			}
		}

		private void RunPage()
		{

			CRL request = new CRL(this.connection, this);
			try
			{
				request.uH();
			}
			catch (UP error)
			{
				throw error;
			}
			catch (Exception ex)
			{
				throw new UP("DynamoDBScan", Hq.Tx(ex));
			}

			CER<HL> errors = request.i();

			if (errors.kH() > 0)
			{
				throw new UP("DynamoDBScan", Hq.Tx(errors.uE(0)));
			}
		}

		private void Scan()
		{
			JH jh = new JH();
			jh.D("/json/TableName", tableName.V(), BT<Bz>.w);
			jh.h("/json/Segment", string.Concat(this.segment));
			jh.h("/json/TotalSegments", string.Concat(this.totalSegments));
			if (!Hq.gk(this.startKey))
			{
				jh.h("/json/ExclusiveStartKey", this.startKey);
			}
			// Limit is sent only when positive, so the default of -1 sends none.
			if (this.limit > 0)
			{
				jh.h("/json/Limit", string.Concat(this.limit));
			}
			jh.h("/json/ConsistentRead", Hq.gn(Bks.D(this.connection)).ToLower());
			BU bu = Bks.x(this.connection);
			// The segment number is appended to bu.t()'s value before fw, so that value differs
			// for each segment's request.
			bu.fw(string.Concat(bu.t(), this.segment));
			bu.wD(Bks.g(this.connection));
			Bks.D(bu, this.connection, "post", jh.ToString(), "Scan");

			Bkk pu = new Bkk(this.context);
			pu.P();
			pu.R(Bks.W(this.connection));
			pu.h(Bks.F(this.connection));
			pu.F(Bks.a(this.connection));
			pu.j(this.columnMap);
			pu.a(tableName.D());
			pu.g(this.rowHandler);
			pu.y(this.rowListener);

			OTf dictionary = new OTf();
			OTG hashEnumerator = this.keyTypes.t();
			string key;
			while (hashEnumerator.Td())
			{
				key = (string)hashEnumerator.Tf();
				OTR<string> freeList = this.keyTypes.j(key);
				string text = freeList.N(0);
				// For key column id with type t, "json.LastEvaluatedKey.id.t" is mapped to
				// "$json.id.t", which rebuilds the key in the shape ExclusiveStartKey expects.
				string key2 = new OdB().EG("json").EG(".").EG("LastEvaluatedKey").EG(".").EG(key).EG(".").EG(text).ToString();
				string value = new OdB().EG("$json").EG(".").EG(key).EG(".").EG(text).ToString();

				dictionary.W(key2, value);
			}
			pu.W(dictionary);
			// startKey is cleared before the request, so a response without LastEvaluatedKey ends
			// the paging loop in qf.
			this.startKey = null;

			BRd rud = new BRd(bu, pu);
			rud.c(jh.ToString());
			rud.S("POST");

			JH jh2 = new JH();
			jh2.h(false);
			// The values gathered by those mappings are written into a new JSON object, which
			// becomes the next start key only when it is non-empty.
			hashEnumerator = pu.l().TI();
			while (hashEnumerator.Td())
			{
				string name = (string)hashEnumerator.Tf();
				jh2.D(name, (string)pu.l().D(name), BT<Bz>.w);
			}

			if (jh2.ToString().Length > 0)
			{
				this.startKey = jh2.ToString();
			}
		}

		public void uH()
		{
			this.Scan();
		}

		public CER<OYL> um()
		{
			CER<OYL> result = null;
			return result;
		}

		public string bX()
		{
			string result = null;
			return result;
		}

		public void F(BkC handler)
		{
			this.rowHandler = handler;
		}

		public void h(Bki listener)
		{
			this.rowListener = listener;
		}

		public void g(System.Collections.Hashtable hashtable)
		{
			this.columnIndexes = hashtable;
		}

		public void i(int segment)
		{
			this.segment = segment;
		}

		public void P(int totalSegments)
		{
			this.totalSegments = totalSegments;
		}

		public void x(bool boo)
		{
			this.singlePage = boo;
		}

		public string i()
		{
			string result = this.startKey;
			return result;
		}

		public void R(string value)
		{
			this.startKey = value;
		}

		public void W(int num)
		{
			this.limit = num;
		}
	}
}
