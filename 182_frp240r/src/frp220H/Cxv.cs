/*
 * Writes the head of a load command: qe(), the quoted table name, an optional list of quoted
 * column names, then qJ(). For example, "COPY " with "s"."t" and columns a and b gives COPY
 * "s"."t" ("a","b") FROM . It also counts the rows a subclass takes; qn reports that count, and Tb
 * always returns 1.
 */
using System;

namespace frp220H
{
internal abstract class Cxv : CQZ
{
	private int rowCount;

	protected internal abstract string qe();

	protected internal abstract string qJ();

	protected internal Cxv(int c, TQO<TQO<object>> e, Cbf m, CbS n) : base(c, e, n.qP().B().Xi(), m, n)
	{
	}

	/// <summary>
	/// Hides CQl.a(), which returns the connection; calls made through Cxv or a subclass count one
	/// row instead.
	/// </summary>
	protected internal new void a()
	{
		rowCount++;
	}

	protected internal override GiQ q(int batch, TQO<TQO<object>> rows, string tableName, Tbw<Tba> columns, Cbf connection)
	{
		GiQ builder = new GiQ();
		builder.Yu(qe()).Yu(tableName);
		if (columns.x() > 0)
		{
			builder.Yu(" (");
			bool separated = false;
			TbO<Tba> entries = columns.t();
			try
			{
				while (entries.MoveNext())
				{
					Tba column = entries.Current;
					if (separated)
					{
						builder.Yu(",");
					}
					builder.Yu('"').Yu(column.Xo()).Yu('"');
					separated = true;
				}
			}
			finally
			{
				if (entries != null)
				{
					((IDisposable)entries).Dispose();
				}
			}
			builder.Yu(")");
		}
		builder.Yu(qJ());
		return builder;
	}

	public override int qn()
	{
		int c = rowCount;
		return c;
	}

	public override int Tb(int c)
	{
		int e = 1;
		return e;
	}
}
}
