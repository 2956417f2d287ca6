/*
 * Builds a bulk-load command once, at construction, from the target table, the chosen columns and
 * the rows, and stores it as the statement text through the base class's f. The quoted table name
 * is made here, and the rest of the command comes from the subclass's q. JS sends that text as a
 * Copy request.
 */
using System;

namespace frp220H
{
internal abstract class CQZ : CQi
{
	private TQO<TQO<Object>> rows;

    public abstract int Tb(int p0);

	protected internal abstract GiQ q(int p0, TQO<TQO<Object>> p1, String p2, Tbw<Tba> p3, Cbf p4);

	protected internal CQZ(int c, TQO<TQO<Object>> e, Tbw<Tba> m, Cbf n, CbS p) : base(null, n, p)
	{
		rows = e;

		// q is a virtual call made from this constructor, so a derived override runs before the
		// derived constructor's own body.
		f(BuildCommand(c, e, p.qP().B(), m, n));
	}

	private String BuildCommand(int c, TQO<TQO<Object>> e, Tbj m, Tbw<Tba> n, Cbf p)
	{
		TOj table = m.cZ();
		GiQ w = new GiQ();
		// The schema is added only when present. Names are wrapped in double quotes and embedded
		// quotes are doubled, giving "schema"."table".
		if (!kN.YB(table.y())) {
			w.Yu('"').Yu(table.y().Replace("\"", "\"\"")).Yu("\".");
        }
		w.Yu('"').Yu(table.r().Replace("\"", "\"\"")).Yu('"');
        var tableName = w.ToString();

        var command = this.q(c, e, tableName, n, p).ToString();

        return command;
	}

	protected internal override COi JS(CSb c, bool e, bool m)
	{
		COi n = new CSN(CSb.Copy, e, m, Q(), a(), this, "");

		return n;
	}

    public virtual int qn()
	{
		int c = rows.cv();
		return c;
	}
}
}
