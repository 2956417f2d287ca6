/*
 * Runs a paged table scan for one segment and streams its rows into an OOg target. Setters supply
 * the listener, row processor, parameters, segment, limit, start key and document column before Mp
 * is called. Mp fetches one page, or keeps fetching while startKey holds a continuation key. Each
 * page goes through FetchPage, which runs an LFg executor over this object and turns any failure
 * into a kR. SendScanRequest builds the Scan body, reads the response through OAB and stores the
 * next start key back into startKey, the state every page shares.
 */
using System;
using System.Collections;

namespace dds240O
{
	internal sealed class OAP : Lgj, AU
	{
		private readonly    nX                  connection;
		/// <summary>
		/// Segment number sent with the request and also added to the HTTP object's x() value; it
		/// defaults to 0.
		/// </summary>
		private             int                 segment = 0;
		/// <summary>
		/// Continuation key. It is read as ExclusiveStartKey before each request and overwritten
		/// after it with the response's last key, or null when there is none. B can seed it to
		/// resume a scan.
		/// </summary>
		private             string              startKey = null;
		private             bool                singlePage = false;
		/// <summary>
		/// Starts from OAm.J(connection); F overrides it.
		/// </summary>
		private             int                 totalSegments;
		/// <summary>
		/// Only values above 0 are sent as Limit; the constructor replaces the -1 default with
		/// OAm.m(connection).
		/// </summary>
		private             int                 limit = -1;
		private             Hashtable           parameters = null;
		private             OAO                 resultListener = null;
		private             OAg                 rowProcessor = null;
		private             OOg                 output;
		private             string              documentColumn = null;
		private readonly    gUk<string, Okm<string>> keyColumns;
		private readonly    Oky                 columnMap;
		private readonly    Osy                 tableName;


		public OAP(nX connection, gUk<string, Okm<string>> keyColumns, Oky columnMap, Osy tableName)
		{
			this.connection = connection;
			this.keyColumns = keyColumns;
			this.columnMap = columnMap;
			this.tableName = tableName;
			totalSegments = OAm.J(connection);
			limit = OAm.m(connection);
		}

		public void Q(OAO listener)
		{
			resultListener = listener;
		}

		public void k(OAg processor)
		{
			rowProcessor = processor;
		}

		public void l(Hashtable values)
		{
			parameters = values;
		}

		public void v(int value)
		{
			segment = value;
		}

		public void F(int value)
		{
			totalSegments = value;
		}

		public void d(bool value)
		{
			singlePage = value;
		}

		public string T()
		{
			string result = startKey;
			return result;
		}

		public void B(string value)
		{
			startKey = value;
		}

		public void E(int value)
		{
			limit = value;
		}

		public void n(string value)
		{
			documentColumn = value;
		}

		public void Mp(OOg target)
		{
			output = target;
			// Parameters are written to the output only when set, and before any page is read.
			bool skip = parameters == null;
			if (!skip)
			{
				output.eM().WL(true);
				output.eM().WD(parameters);
			}
			FetchPage();
			// With singlePage set, only the first page is fetched. Otherwise the loop runs until
			// startKey passes jd.tP; SendScanRequest sets it to null when the response carries no
			// key.
			skip = singlePage;
			if (!skip)
			{
				while (!jd.tP(startKey))
				{
					FetchPage();
				}
			}
		}

		private void FetchPage()
		{
			LFg executor = new LFg((mI)connection, this);
			// kR errors are rethrown unchanged so they are not wrapped twice; any other exception
			// becomes a kR tagged DynamoDBScan.
			try
			{
				executor.Kf();
			}
			catch (kR)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new kR("DynamoDBScan", jd.wi(ex));
			}
			LCd<CX> errors = executor.jM();
			// Errors the executor collected without throwing still fail the page; only the first
			// one is reported.
			bool ok = errors.jD() <= 0;
			if (!ok)
			{
				throw new kR("DynamoDBScan", jd.wi(errors.rc(0)));
			}
		}

		private void SendScanRequest()
		{
			WA      request = new WA();

			request.k("/json/TableName", tableName.P(), WC<WH>.aiv);
			request.F("/json/Segment", segment.ToString());
			request.F("/json/TotalSegments", totalSegments.ToString());

			// ExclusiveStartKey is added only when continuing from a previous page.
			bool    skip = jd.tP(startKey);
			if (!skip)
			{
				request.F("/json/ExclusiveStartKey", startKey);
			}
			skip = limit <= 0;
			if (!skip)
			{
				request.F("/json/Limit", limit.ToString());
			}
			// ConsistentRead carries OAm.o(connection) as lowercase text.
			request.F("/json/ConsistentRead", jd.tw(OAm.o(connection)).ToLower());
			skip = jd.Ws(connection.LM("skipconsumedcapacity"), false);
			if (!skip)
			{
				request.k("/json/ReturnConsumedCapacity", "TOTAL", WC<WH>.aiv);
			}
			Oy http = OAm.n(connection);
			http.qw(http.x() + segment);
			http.Cg(OAm.i(connection));
			
			OAm.F(http, connection, "post", request.ToString(), "Scan");
			OAB reader = new OAB(output);
			reader.E();
			reader.m(OAm.h(connection));
			reader.J(OAm.C(connection));
			reader.C(OAm.T(connection));
			
			reader.B(columnMap);
			reader.h(tableName.Q());
			reader.g(resultListener);
			reader.R(rowProcessor);
			reader.U(documentColumn);

			// Maps each key attribute of LastEvaluatedKey to a $json path so the reader collects
			// it. For key id whose first listed type is S, json.LastEvaluatedKey.id.S maps to
			// $json.id.S. Consumed capacity fields are collected under TableName and
			// CapacityUnits.
			Oky mappings = new Oky();
			Oke keys = keyColumns.l();
			while (keys.GO())
			{
				string          key = (string) keys.GX();
				Okm<string>     types = keyColumns.T(key);
				string          type = types.R(0);
				OFj             source = new OFj().WW("json").WW(".").WW("LastEvaluatedKey").WW(".").WW(key).WW(".").WW(type);
				OFj             target = new OFj().WW("$json").WW(".").WW(key).WW(".").WW(type);
				mappings.T(source.ToString(), target.ToString());
			}
			mappings.T("json.ConsumedCapacity.TableName", "TableName");
			mappings.T("json.ConsumedCapacity.CapacityUnits", "CapacityUnits");
			reader.x(mappings);
			
			OsF sender = new OsF(http, reader);
			sender.n(request.ToString());
			sender.T("POST");
			
			// The capacity entries are removed from the collected values so that only key
			// attributes remain to build the next start key.
			string  consumedTable = (string) reader.v().l("TableName");
			string  consumedUnits = (string) reader.v().l("CapacityUnits");
			reader.v().Remove("TableName");
			reader.v().Remove("CapacityUnits");
			WA      nextKey = new WA();
			nextKey.T(false);
			keys = reader.v().C();
			while (keys.GO())
			{
				string name = (string) keys.GX();
				nextKey.k(name, (string) reader.v().l(name), WC<WH>.aiv);
			}
			// An empty key document leaves startKey null, which is the value Mp's loop tests.
			startKey = null;
			skip = nextKey.ToString().Length <= 0;
			if (!skip)
			{
				startKey = nextKey.ToString();
			}
			// Capacity is logged only when both values came back and connection.LX() is set.
			skip = jd.tP(consumedTable) || jd.tP(consumedUnits) || connection.LX() == null;
			if (!skip)
			{
				connection.LX().j(2, FR.s, "Consumed capacity for this operation on table [" + consumedTable + "] is " + consumedUnits);
			}
		}

		public void Kf()
		{
			SendScanRequest();
		}

		public LCd<OWV> KI()
		{
			LCd<OWV> result = null;
			return result;
		}

		public string MO()
		{
			string result = null;
			return result;
		}
	}
}
