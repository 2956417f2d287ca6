/*
 * Runs an asynchronous query: it posts the request, then polls the returned result URL until a
 * response carries none or the timeout passes. Meanwhile, as the hXq handler of hXC, it receives
 * column descriptions, data rows, chunk entries and chunk headers. Columns become schema rows and
 * fix the column map. Data rows are converted and appended to the rowset in base.a. Chunk data,
 * with its headers and converters, is published to the state store, and any error left in dkw is
 * thrown once the query ends.
 */
using System;

namespace owo230N
{
	internal class hXb : hXe, pp, ggr, hXq
	{
		private string resultUrl;

		public string pY()
		{
			return null;
		}

		public void nC(rlK m)
		{
			vj(m);

			RunQuery();

			if (dkw != null)
			{
				throw dkw;
			}
		}

		/// <summary>
		/// Appends the values from m.gw() as one row laid out by the column map, building the map
		/// on first use.
		/// </summary>
		public void pv(heX m)
		{
			if (columnMap == null)
			{
				columnMap = BuildColumnMap();
			}

			heX row = base.a.gI();
			row.kq(true);
			row.kr(columnMap);
			row.kM(m.gw());

			base.a.gY();
		}

		private void AddDataRow(hrp m)
		{
			// The map is built once from the columns known at the first data row; columns reported
			// after that are not added to it.
			if (columnMap == null)
			{
				columnMap = BuildColumnMap();
			}

			// Values are converted in place before the row is stored.
			ConvertValues(m);

			heX row = base.a.gI();
			row.kq(true);
			row.kr(columnMap);
			row.kM(m);

			base.a.gY();

			rowCount++;
		}

		private void AddSchemaRow(ColumnInfo m)
		{
			heX row = base.a.gI();
			row.kq(true);
			row.kr(schemaColumns);
			row.kM(BuildSchemaRow(m));

			base.a.gY();
		}

		private void RunQuery()
		{
			hhb url = new hhb();

			string baseUrl = E.kL("url");

			if (baseUrl[baseUrl.Length - 1] != '/')
			{
				baseUrl += "/";
			}

			string requestId = Guid.NewGuid().ToString();

			url.kE(baseUrl).kE("queries/v1/query-request").kE("?");
			url.kE("requestId=").kE(requestId);

			hXC responseHandler = new hXC(base.a, this);

			// The interval is in milliseconds and defaults to 3000; the timeout property is in
			// seconds, and 0 disables the deadline, so 30 gives a deadline 30000 ms after start.
			int pollInterval = OK.Ax(E.kL("asyncqueryinterval"), 3000);

			try
			{
				long deadline = 0;

				long started = hrm.D();

				int timeout = OK.Ax(E.kL("asyncquerytimeout"), 0) * 1000;

				if (timeout > 0)
				{
					deadline = started + timeout;
				}

				hhJ body = vk(E);

				string requestBody = hXe.vt(body);

				P(url.ToString(), requestBody, E.kL("_persist_sessiontoken"), responseHandler);

				// Finishing the parse hands any result URL to vI, and that decides whether polling
				// follows.
				responseHandler.S();

				if (!OK.ip(resultUrl))
				{
					bool expired = false;
					bool pending;

					do
					{
						// Each round waits first, so every poll costs at least one interval.
						System.Threading.Thread.Sleep(pollInterval);

						if (deadline > 0 && hrm.D() > deadline)
						{
							expired = true;

							break;
						}

						// The base URL is used without a trailing slash here, with the result URL
						// appended as-is and a fresh requestId on each poll.
						hhb pollUrl = new hhb();
						pollUrl.kE(E.kL("url"));

						if (pollUrl.O(pollUrl.W() - 1) == '/')
						{
							pollUrl.K(pollUrl.W() - 1, pollUrl.W());
						}

						responseHandler = new hXC(base.a, this);
						pollUrl.kE(resultUrl).kE("?").kE("requestId=").kE(Guid.NewGuid().ToString());

						// Cleared before the call so that only a URL returned by this poll keeps
						// the loop going; a response without one ends polling.
						resultUrl = null;

						B(pollUrl.ToString(), E.kL("_persist_sessiontoken"), responseHandler);

						responseHandler.S();

						pending = !OK.ip(resultUrl);
					}
					while (pending);

					if (expired)
					{
						// On expiry A gets the request id and SQL text before the timeout error is
						// raised.
						A(requestId, E.kL("sqltext"));

						string message = "The asynchronous query '{0}' has expired. You can increase the timeout by setting the AsyncQueryTimeout connection property to a higher value.";

						throw new IT("CoreException", OK.pW(message, new string[] { E.kL("sqltext") }));
					}
				}

				// When chunks.P() is false, trunkInfo receives the column map and converters, and
				// trunkinfo and chunknodes are stored only if absent, so an existing entry is
				// kept; the row total is logged only when chunknodes is stored.
				if (!chunks.P())
				{
					if (columnMap == null)
					{
						columnMap = BuildColumnMap();
					}

					trunkInfo.u(columnMap);
					trunkInfo.u(BuildConvertersByIndex(), convertersByName);

					gCw stateStore = (gCw)base.a.sw("statestore");

					if (stateStore.ag("trunkinfo") == null)
					{
						stateStore.Lv("trunkinfo", trunkInfo);
					}

					if (stateStore.ag("chunknodes") == null)
					{
						stateStore.Lv("chunknodes", chunks);

						Af connection = (Af)base.a.sw("connection");

						IJ logger = connection != null ? connection.Lg() : null;

						if (logger != null)
						{
							Th category = Th.B.D(connection.Mo());

							logger.r(2, (Tr)category, "{0} total rows reported in chunk data.", new string[] { rowCount.ToString() });
						}
					}
				}
			}
			catch (TU)
			{
				throw;
			}
			catch (Exception ex)
			{
				if (ex is IT)
				{
					throw;
				}

				throw new IT("CoreException", OK.pz(ex), ex);
			}
		}

		private hhN BuildSchemaColumns()
		{
			hhN columns = new hhN();

			// Each name is stored lower-cased with columns.V() at insertion as its position;
			// BuildSchemaRow places values by these positions.
			columns.l("BaseCatalogName".ToLower(), (object)columns.V());
			columns.l("BaseSchemaName".ToLower(), (object)columns.V());
			columns.l("TableName".ToLower(), (object)columns.V());
			columns.l("ColumnName".ToLower(), (object)columns.V());
			columns.l("DataTypeName".ToLower(), (object)columns.V());
			columns.l("NumericScale".ToLower(), (object)columns.V());
			columns.l("ColumnSize".ToLower(), (object)columns.V());
			columns.l("@isschema".ToLower(), (object)columns.V());
			columns.l("IsKey".ToLower(), (object)columns.V());
			columns.l("NumericPrecision".ToLower(), (object)columns.V());
			columns.l("internaltype".ToLower(), (object)columns.V());

			return columns;
		}

		private hhN BuildColumnMap()
		{
			hhN map = new hhN();

			for (int index = 0; index < columns.S(); index++)
			{
				ColumnInfo column = columns.R(index);
				string name = column.n;

				map.l(name.ToLower(), (object)map.V());
			}

			return map;
		}

		private hrp BuildSchemaRow(ColumnInfo b)
		{
			hrp row = new hrp();

			row.W(schemaColumns.V());
			row.i((int)schemaColumns.f("BaseCatalogName".ToLower()), (object)b.K);
			row.i((int)schemaColumns.f("BaseSchemaName".ToLower()), (object)b.V);
			row.i((int)schemaColumns.f("TableName".ToLower()), (object)b.G);
			row.i((int)schemaColumns.f("ColumnName".ToLower()), (object)b.n);
			row.i((int)schemaColumns.f("@isschema".ToLower()), (object)"True");

			// c fills the type-dependent columns from F, m and x; for types vg accepts, a
			// converter keyed by the lower-cased column name is recorded for later data rows.
			c(b.F, b.m, b.x, row, schemaColumns);
			row.i((int)schemaColumns.f("internaltype".ToLower()), (object)b.F);

			if (vg(b.F))
			{
				if (convertersByName == null)
				{
					convertersByName = new rVp<string, hmq>();
				}

				hmq converter = new hmq(b.F, b.m, b.x);
				converter.P = hmb.vn(b.F);

				convertersByName.nk(b.n.ToLower(), converter);
			}

			return row;
		}

		private void ConvertValues(hrp b)
		{
			// The index map is built lazily from convertersByName and the column map; with no
			// converters, values are left untouched.
			if (convertersByIndex == null)
			{
				if (convertersByName == null)
				{
					return;
				}

				convertersByIndex = BuildConvertersByIndex();
			}

			hhg iterator = convertersByIndex.O();

			while (iterator.vq())
			{
				int index = (int)iterator.va();

				hmq converter = convertersByIndex.V(index);

				// Positions beyond the row's length are skipped, so short rows are never extended.
				if (index < b.O())
				{
					b.i(index, (object)converter.P.ra((string)b.l(index), converter));
				}
			}
		}

		private rVp<int, hmq> BuildConvertersByIndex()
		{
			rVp<int, hmq> result = null;

			if (convertersByName != null && convertersByName.m() > 0)
			{
				result = new rVp<int, hmq>();

				hhg iterator = convertersByName.O();

				while (iterator.vq())
				{
					string name = (string)iterator.va();

					hmq converter = convertersByName.V(name);

					// Only converters with a P whose column is in the column map get a position;
					// the result stays null when there are no converters.
					if (converter.P != null && columnMap.ContainsKey((object)name))
					{
						int index = (int)columnMap.f(name);

						result.nk(index, converter);
					}
				}
			}

			return result;
		}

		public void vr(ColumnInfo b)
		{
			if (schemaColumns == null)
			{
				schemaColumns = BuildSchemaColumns();
			}

			AddSchemaRow(b);

			columns.Add((object)b);
		}

		public void va(hrp b)
		{
			AddDataRow(b);
		}

		public void vq(hmK b)
		{
			chunks.m(b);

			// rowCount adds q from each chunk plus each inline data row, giving the total RunQuery
			// logs.
			rowCount += b.q;
		}

		public void vM(rVp<string, string> b)
		{
			hhg iterator = b.O();

			while (iterator.vq())
			{
				string name = (string)iterator.va();

				trunkInfo.T(name, b.V(name));
			}
		}

		public void vI(string b)
		{
			// RunQuery clears this before every poll and reads it afterwards to decide whether to
			// continue.
			resultUrl = b;
		}

		private hhN columnMap = null;

		private hhN schemaColumns = null;

		/// <summary>
		/// Columns in arrival order; BuildColumnMap gives each its position in this order.
		/// </summary>
		private hrl<ColumnInfo> columns = new hrl<ColumnInfo>();

		private rVp<int, hmq> convertersByIndex = null;

		private rVp<string, hmq> convertersByName = null;

		private hmd chunks = new hmd();

		private hmp trunkInfo = new hmp();

		private int rowCount = 0;
	}
}
