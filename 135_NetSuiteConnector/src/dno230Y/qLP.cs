/*
 * Builds paged query text for a key-ranged source reached through the /json/q path. T first asks M
 * whether the account's analytics feature is on, and if not it runs an aggregate min/max/count
 * query over a key column through pv. Large key ranges are split into page-width slices whose
 * counts are fetched in unioned batches, and the slices are packed into groups by row count. One
 * range-filtered query per page offset is then queued into queries. qLc separately decides which
 * columns, tables, expressions and functions pass, checking functions through a validator that Nx
 * creates.
 */
using System;

namespace dno230Y
{
internal class qLP
{
	/// <summary>
	/// A key range min..max with its row count and the raw response fields; the three-argument
	/// constructor supplies an empty field set.
	/// </summary>
	public sealed class pE
	{
		private readonly long min;

		public long f()
		{
			return min;
		}

		private readonly long max;

		public long g()
		{
			return max;
		}

		private readonly int count;

		public int W()
		{
			return count;
		}

		public pE(long start, long end, int rowCount)
			: this(start, end, rowCount, new qqe())
		{
		}

		public pE(long start, long end, int rowCount, qqe fields)
		{
			min = start;
			max = end;
			count = rowCount;
			this.values = fields;
		}

		private qqe values;

		public qqe l()
		{
			return values;
		}
	}

	public sealed class pN : Aey
	{
		private readonly AXI<pE> rows = new AXI<pE>();

		public AXI<pE> s()
		{
			return rows;
		}

		public pN()
		{
		}

		/// <summary>
		/// Each response adds exactly one pE: count, min and max default to 0 when missing, and
		/// every response field, including those three, is also copied as a string into values.
		/// </summary>
		public void GT(qeR response)
		{
			int count = wn.s(response.jQ("count"), 0);
			long min = wn.l(response.jQ("min"), 0);
			long max = wn.l(response.jQ("max"), 0);
			qqe values = new qqe();
			string[] names = response.yy();
			foreach (string name in names)
			{
				values.e(name, wn.eu(response.jQ(name), ""));
			}
			rows.Add(new pE(min, max, count, values));
		}
	}

	public sealed class pv : qmf
	{
		private readonly hKf handler;

		private readonly qeR request;

		private readonly uo settings;

		public pv(hKf handler, qeR request, uo settings)
		{
			this.handler = handler;
			this.request = request;
			this.settings = settings;
			s(handler, true);
		}

		protected override void TE(hKf value)
		{
		}

		/// <summary>
		/// Sets the url from the settings with the given batch and offset 0, then runs d with a
		/// fresh reader and parser, so the result holds one pE per parsed response.
		/// </summary>
		public AXI<pE> W(string query, int batch)
		{
			string path = new fJ("/json/q", query, fq.V, false).ToString();
			qLX.Y(request, settings, path);
			request.PP("url", qLX.X(settings.oG(qyP.T), batch, 0));
			qLw reader = new qLw();
			pN parser = new pN();
			d(reader, handler, request, parser);
			return parser.s();
		}
	}

	private readonly uo settings;
	private readonly Aty queries;
	private readonly int pageSize;
	private readonly int batchSize;
	private bool enabled;

	public void a(bool value)
	{
		enabled = value;
	}

	private AmK Aggregate(string name, AmA column)
	{
		return Aggregate(name, name, column);
	}

	private AmK Aggregate(string name, string alias, AmA column)
	{
		ARI<Ame> arguments = new ARI<Ame>();
		arguments.Add(column);
		return new AmK(name, alias, arguments);
	}

	public qLP(uo settings, Aty queries)
	{
		this.settings = settings;
		this.queries = queries;
		pageSize = qLX.O(settings);
		batchSize = qLX.k(settings);
	}

	/// <summary>
	/// Without the analytics feature and with a usable key column, pages are planned from key
	/// statistics rather than a single offset query; the probe through M runs on every call.
	/// </summary>
	public void T(Auq query, pv client, AmA keyColumn, int maxRows, int start, int step)
	{
		bool flag = M(client);
		if (flag || keyColumn == null || query.b().BD().H() > 0)
		{
			string value = u(M((Auq)query.hE(), null, keyColumn, false));
			queries.ic(qLX.O(value, start, true));
			return;
		}
		// When maxRows > 0 the aggregate only sees rows numbered from start up to maxRows.
		string text = u(a((Auq)query.hE(), null, keyColumn, true, maxRows, start));
		// Rendering double-quotes the lower-cased key name, and the quotes are stripped here
		// before the text is sent.
		if (text.Contains(keyColumn.W().ToLower()))
		{
			text = wn.tg(text, "\"" + keyColumn.W().ToLower() + "\"", keyColumn.W().ToLower());
		}
		// Only the first row of the aggregate result is used.
		pE range = client.W(text, 1).PR(0);
		AXI<AXI<pE>> groups;
		// With pageSize 1000, a range counting 800 rows becomes one group and needs no further
		// requests.
		if (range.W() <= pageSize)
		{
			groups = new AXI<AXI<pE>>();
			AXI<pE> single = new AXI<pE>();
			single.Add(range);
			groups.Add(single);
		}
		else
		{
			AXI<AuG> batches = a(range, query, keyColumn);
			AXI<pE> ranges = new AXI<pE>();
			foreach (AuG batch in batches)
			{
				string batchQuery = u(batch);
				foreach (pE item in client.W(batchQuery, batchSize))
				{
					ranges.Add(item);
				}
			}
			// Slices fetched across all batches are repacked so each group's count stays within
			// pageSize.
			groups = f(ranges);
		}
		foreach (AXI<pE> group in groups)
		{
			string pageQuery = u(M((Auq)query.hE(), group, keyColumn, false));
			int total = 0;
			foreach (pE item in group)
			{
				total += item.W();
			}
			// With maxRows 500 and a group total of 900, offsets stop at 500.
			if (maxRows > 0 && maxRows < total)
			{
				total = maxRows;
			}
			// The bound is inclusive: start 0, total 2500 and step 1000 queue offsets 0, 1000 and
			// 2000.
			for (int i = start; i <= total; i += step)
			{
				queries.ic(qLX.O(pageQuery, i, false));
			}
		}
	}

	public bool M(pv client)
	{
		bool flag = settings.iA("AccountSupportsSuiteAnalyticsConnect", false);
		// Auto-detection defaults on, while account support defaults off.
		bool flag2 = settings.iA("__autoDetectSuiteAnalyticsConnectEnabled", true);
		if (!flag && flag2)
		{
			try
			{
				string text = "SELECT CompanyFeatureSetup.isactive FROM CompanyFeatureSetup where id = 'SUITEANALYTICSCONNECT'";
				AXI<pE> rows = client.W(text, 1);
				if (rows.hw() > 0)
				{
					flag = wn.ee((string)rows.PR(0).l().J("isactive"), false);
				}
			}
			catch (DD ex)
			{
				// A failed probe is logged at level 5 when a logger exists, and the result stays
				// false.
				if (settings.oy() != null)
				{
					settings.oy().Lx(5, ex.t(), ex.p());
				}
			}
		}
		return flag;
	}

	/// <summary>
	/// Returns the first column that passes Vm(), matches the table name and has type code 11,
	/// bound to the table's alias; null when none match.
	/// </summary>
	public static AmA a(Auq query, Kf columns, int unused1, int unused2)
	{
		string tableName = query.k().Y();
		string alias = query.k().hV().O();
		AZb match = null;
		int index = 0;
		while (index < ((Iy<AZb>)columns).W())
		{
			AZb column = columns.a(index);
			if (column.Vm() && wn.er(column.O(), tableName) && column.b() == 11)
			{
				match = column;
				break;
			}
			index++;
		}
		if (match == null)
		{
			return null;
		}
		return new AJe(new AuR(null, null, match.O(), alias), match.X());
	}

	/// <summary>
	/// Slices the key range into pageSize-wide pieces and unions up to batchSize of their aggregate
	/// queries per batch. With min 1, max 2500, pageSize 1000 and batchSize 2, pieces 1-1000 and
	/// 1001-2000 form one batch and 2001-2500 another.
	/// </summary>
	public AXI<AuG> a(pE range, Auq query, AmA keyColumn)
	{
		AXI<AuG> batches = new AXI<AuG>();
		long start = range.f();
		int count = 0;
		AuX union = null;
		while (start <= range.g())
		{
			// Math.Min keeps the last slice from passing the range's max.
			long end = Math.Min(start + pageSize - 1, range.g());
			AXI<pE> pageRanges = new AXI<pE>();
			pageRanges.Add(new pE(start, end, -1));
			AuG page = M((Auq)query.hE(), pageRanges, keyColumn, true);
			if (union == null)
			{
				union = new AuX(page, new ARq());
				union.n(AyX.HV);
			}
			else if (union.t() == null)
			{
				union.J(page);
			}
			else
			{
				union = new AuX(union, new ARq());
				union.n(AyX.HV);
				union.J(page);
			}
			start = end + 1L;
			count++;
			if (count == batchSize || start > range.g())
			{
				// While t() is null the union holds a single page, so p() is added instead of the
				// union.
				if (union.t() == null)
				{
					batches.Add(union.p());
				}
				else
				{
					batches.Add(union);
				}
				count = 0;
				union = null;
			}
		}
		return batches;
	}

	/// <summary>
	/// Packs ranges in order while the running count stays within pageSize. Counts 600, 300, 500
	/// with pageSize 1000 give groups [600, 300] and [500].
	/// </summary>
	public AXI<AXI<pE>> f(AXI<pE> ranges)
	{
		AXI<AXI<pE>> groups = new AXI<AXI<pE>>();
		AXI<pE> group = new AXI<pE>();
		int total = 0;
		foreach (pE range in ranges)
		{
			// Ranges with no rows are dropped.
			if (range.W() != 0)
			{
				if (total + range.W() <= pageSize)
				{
					total += range.W();
					group.Add(range);
				}
				else
				{
					groups.Add(group);
					group = new AXI<pE>();
					group.Add(range);
					total = range.W();
				}
			}
		}
		if (group.hw() > 0)
		{
			groups.Add(group);
		}
		return groups;
	}

	public AuG M(Auq query, AXI<pE> ranges, AmA keyColumn, bool aggregate)
	{
		return this.a(query, ranges, keyColumn, aggregate, -1, -1);
	}

	public AuG a(Auq query, AXI<pE> ranges, AmA keyColumn, bool aggregate, int maxRows, int start)
	{
		// Works on a copy of the query's select, so the caller's query is left unchanged.
		AuG select = (AuG)query.k().hE();
		if (aggregate)
		{
			string alias = (wn.sT(select.hV().O()) ? select.hV().v() : select.hV().O());
			if (maxRows > 0)
			{
				// The row-number limit wraps the select twice: an inner select filters RN between
				// start and maxRows, and an outer one restores the original alias.
				select.hA().Clear();
				select.hA().Add(new AmX("RN", new Ayt(Ayf.PF, "ROWNUM")));
				select.hA().Add(keyColumn);
				Auq inner = Auq.f("select * from dummy");
				inner.k().QD(new AuR(select, null, null));
				AJe rowNumber = new AJe("RN");
				Amn lowerRow = new Amn(rowNumber, Acc.f, new AJw(start.ToString()));
				Amn upperRow = new Amn(rowNumber, Acc.T, new AJw(maxRows.ToString()));
				inner.b().QB(new AmG(lowerRow, AJs.e, upperRow));
				select = inner.b();
				Auq outer = Auq.f("select * from dummy");
				outer.k().QD(new AuR(select, null, alias));
				select = outer.b();
			}
			// The select list becomes min, max and count of the key column, and BB() is cleared.
			select.hA().Clear();
			select.hA().Add(Aggregate("min", keyColumn));
			select.hA().Add(Aggregate("max", keyColumn));
			select.hA().Add(Aggregate("count", keyColumn));
			select.BB().Clear();
		}
		// Each non-null range bounds the key by its min and max, and these bounds are chained with
		// the previous condition; null ranges are skipped.
		if (ranges != null)
		{
			AmG condition = null;
			foreach (pE range in ranges)
			{
				if (range != null)
				{
					Ame lower = new Amn(keyColumn, Acc.f, new Ayt(Ayf.CP, range.f().ToString()));
					Ame upper = new Amn(keyColumn, Acc.T, new Ayt(Ayf.CP, range.g().ToString()));
					AmG between = new AmG(lower, AJs.e, upper);
					if (condition == null)
					{
						condition = between;
					}
					else
					{
						condition = new AmG(condition, AJs.CP, between);
					}
				}
			}
			select.QK(condition);
		}
		return select;
	}

	/// <summary>
	/// Renders a statement with double-quoted identifiers and @-prefixed parameters; any failure is
	/// rethrown as DD with code "500".
	/// </summary>
	public static string u(ARX statement)
	{
		try
		{
			ARq options = new ARq();
			ARo quoting = new ARo("\"{0}\"", "@{0}", false, false, false, false, false);
			quoting.Y(true);
			options.Y(quoting);
			return ARR.f(options).PC(statement);
		}
		catch (Exception e)
		{
			throw new DD("500", wn.gC(e));
		}
	}
}
/// <summary>
/// Support checks for an AqZ pass; several expression kinds are accepted outright, while others
/// defer to the base class or to the validator.
/// </summary>
internal class qLc : AqZ
{
	private AqX validator = null;

	public override Ate Nx(hec context)
	{
		// The validator is null until Nx runs, so every function check depends on Nx having been
		// called first.
		validator = new AqX((uo)Y);
		P = AqZ.x;
		return base.Nx(context);
	}

	protected internal override bool Ny(Ame expression)
	{
		return true;
	}

	protected internal override bool NT(Ame expression)
	{
		return true;
	}

	protected internal override bool NQ(AJD expression)
	{
		return true;
	}

	protected internal override bool Nh(AmA column)
	{
		// AuP columns are rejected, function columns go through the validator, and all other
		// columns pass.
		if (!(column is AuP))
		{
			if (!(column is AmK))
			{
				return true;
			}
			return IsFunctionSupported((AmK)column);
		}
		return false;
	}

	protected internal override bool NB(AuR table)
	{
		// Tables flagged by Un() or Ug() are rejected before the base check runs.
		if (!table.Un() && !table.Ug())
		{
			return base.NB(table);
		}
		return false;
	}

	protected internal override bool NK(Ame expression)
	{
		if (!(expression is Amb) && !(expression is Amw))
		{
			return base.NK(expression);
		}
		return true;
	}

	protected internal override bool ND(AmD expression)
	{
		return true;
	}

	protected internal override bool Nw(Aue expression)
	{
		return IsSupported(expression.s());
	}

	protected internal override bool Nj(Ame expression)
	{
		if (!(expression is AmK))
		{
			return true;
		}
		return IsFunctionSupported((AmK)expression);
	}

	protected internal override bool Nc(Ame expression)
	{
		bool flag = true;
		if (expression is AmK)
		{
			AmK function = (AmK)expression;
			// A CASE function is handed to O and reported unsupported.
			if (wn.er(function.W(), "CASE"))
			{
				O(expression);
				return false;
			}
			flag = IsFunctionSupported(function);
		}
		if (flag)
		{
			return base.Nc(expression);
		}
		return false;
	}

	/// <summary>
	/// Recurses into function arguments and both operands of AJK, stopping at the first unsupported
	/// part.
	/// </summary>
	private bool IsSupported(Ame expression)
	{
		bool flag = true;
		if (expression is AmK)
		{
			AmK function = (AmK)expression;
			flag = IsNestedFunctionSupported(function);
			using (ARK<Ame> arguments = function.a().a())
			{
				while (arguments.MoveNext())
				{
					if (!flag)
					{
						break;
					}
					flag = IsSupported(arguments.Current);
				}
			}
		}
		else if (expression is AJK)
		{
			flag = IsSupported(((AJK)expression).O());
			if (flag)
			{
				flag = IsSupported(((AJK)expression).d());
			}
		}
		return flag;
	}

	/// <summary>
	/// Checks the function and then each direct argument that is itself a function, always passing
	/// the outer function's Bo(); checking stops at the first false.
	/// </summary>
	private bool IsFunctionSupported(AmK function)
	{
		bool flag = validator.Uj(function.Bo(), function);
		using (ARK<Ame> arguments = function.a().a())
		{
			while (arguments.MoveNext())
			{
				if (!flag)
				{
					break;
				}
				Ame item = arguments.Current;
				if (item is AmK)
				{
					flag = validator.Uj(function.Bo(), (AmK)item);
				}
			}
		}
		return flag;
	}

	private bool IsNestedFunctionSupported(AmK function)
	{
		return IsFunctionSupported(function);
	}
}
}
