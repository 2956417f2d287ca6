/*
 * Keeps the state of one statement on top of CQl's row buffer: its SQL text, parameters, mode,
 * statement and portal names, and output parameters. When the server reports a completed command,
 * AD turns the command tag into pseudo metadata and an update count. nA reads a column by name and
 * fetches the first row if nothing has been read yet. TJ hands the statement name back to the
 * connection so that the next named call makes a fresh one.
 */
using System;

namespace frp220H
{
internal abstract class CQi : CQl, bf
{
    private int mode;
    private String sqlText;
    private TUw parameters;
    private GMw<string, int> columnIndex;
    private CbS statementInfo;
    private string statementName;
    private string portalName;
    private bool fetchStarted;
    private TQO<TUa> outputParameters;
    /// <summary>
    /// Set once AD has built pseudo metadata from a command tag. AD uses it to tell that metadata
    /// apart from metadata that came with real rows.
    /// </summary>
    private bool resultCreated = false;

    protected internal CQi(string c, Cbf e, CbS m) : this(c, null, 0, e, m)
    {
    }

    protected internal CQi(String c, TUw e, int m, Cbf n, CbS p) : base(n)
    {
        this.sqlText = c;
        this.parameters = e;
        this.mode = m;
        this.statementInfo = p;
    }

    protected internal String Q(bool named)
    {
        // The name is made on the first named request only, and only when a().MN() holds, as "ST"
        // plus a().W(). After that it is reused even when named is false. Until then the method
        // returns null.
        if (statementName == null && named && a().MN())
        {
            statementName = "ST" + a().W();
        }

        var name = this.statementName;
        return name;
    }

   protected internal String x(bool named)
	{
		// Same pattern for the portal, but a name is made only while a().YB() is 0.
		if (this.portalName == null && named && a().YB() == 0) {
			this.portalName = "P" + a().W();
		}

		String name = this.portalName;
		return name;
	}

	protected internal void f(String c)
	{
		this.sqlText = c;
    }

	protected internal String Q()
	{
		String c = this.sqlText;
		return c;
	}

	protected internal TUw x()
	{
		TUw c = this.parameters;
		return c;
	}

	protected internal int f()
	{
		int c = this.mode;
		return c;
	}

	protected internal void E(TQO<TUa> c)
	{
		outputParameters = c;
	}

	public override bool eq()
	{
		// Set before fetching so that nA sees a row as already requested and does not fetch again.
		fetchStarted = true;
		bool c = base.eq();
		return c;
	}

	protected internal override bool hZ()
    {
        var result = this.statementInfo != null && this.statementInfo.TD(((PE) this.a().Mv()).Jb());
        return result;
    }

	protected internal override bool qi()
	{
        var result = this.statementInfo != null && this.statementInfo.qM();
        return result;
    }

	protected internal override void Tw(long[] c)
	{
    }

	protected internal override int[] hM()
	{
        int[] counts = null;
        return counts;
    }

	/**
     * create the metadata for row count output
     */
	private void V(string[] values, string tableName, String firstColumnName)
	{
		// Does nothing once metadata exists. Otherwise it makes one column per tag word, each with
		// type code 16 and an all-zero mask. Column 0 takes firstColumnName and the rest are Tip1,
		// Tip2 and so on. For example, {"INSERT","0","5"} gives the columns Operation, Tip1 and
		// Tip2.
		if (this.eP() == null)
		{

			TUd[] columns = new TUd[values.Length];
            short[] mask = new short[values.Length];
            for (var i = 0; i < values.Length; i++)
            {
                var flag = i == 0;
                var str = !flag ? ("Tip" + i) : firstColumnName;
                columns[i] = new TUd(i, "", "", tableName, tableName, str, str, 16, 0, 100, 0, 0, false,
                    false, false, false, false, false, false, "", "", null);
            }

            this.E(CQl.I(columns, true), mask);
        }
    }

	/// <summary>
	/// Returns the last word as an int, or e when there is a single word or the last word holds no
	/// digit. For example, {"INSERT","0","5"} gives 5 and {"BEGIN"} gives e.
	/// </summary>
	private int ParseTrailingCount(string[] c, int e)
	{
		bool n;
		int p;
		if (c.Length <= 1)
		{
			p = e;
		}
		else
		{
			string m = c[c.Length - 1];
			n = System.Text.RegularExpressions.Regex.IsMatch(m, "\\d+");
			if (!n)
			{
				p = e;
			}
			else
			{
				p = int.Parse(c[c.Length - 1]);
			}
		}
		return p;
	}

	/// <summary>
	/// c holds the words of a command tag and e an error message. CQl.B stores the return value as
	/// updateCount. The tag is handled first, then the error, and otherwise the method makes sure
	/// some metadata exists.
	/// </summary>
	protected internal override int AD(string[] c, string e)
    {

        try
		{

            if (c != null)
            {
                // Metadata already came with real rows, so the method answers -1, the same value
                // hK gives when metadata exists.
                bool flag = !resultCreated && this.eP() != null;
                if (flag)
                {
                    return -1;
                }
                resultCreated = true;
                this.V(c, "pseudo", "Operation");
                int count = this.ParseTrailingCount(c, 0);
                return count;
            }

            if (e != null)
            {
                this.V(new string[1] {e}, "pseudo", "Error");
                return 0;
            }
            if (this.eP() == null)
            {
                // Leaves empty but non-null metadata, so eP() no longer returns null.
                this.E(CQl.I(new TUd[0], true), new short[0]);
            }
            return 0;


        }
        catch (Exception)
		{
			return 0;
        }


    }

    protected internal override int hK()
    {
        int num;
        try
        {
            if (this.eP() != null)
                num = -1;
            else
                num = 0;
        }
        catch (Exception)
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// With true, the statement name goes back to the connection through V and is forgotten, so the
    /// next Q(true) makes a new one.
    /// </summary>
    protected internal override void TJ(bool c)
    {
        bool f = c;
        if (f)
        {
            this.a().V(this.statementName, this);
            this.statementName = null;
        }
    }

    public TUa[] wu()
	{
        var params_ = this.outputParameters == null ? new TUa[0] : this.outputParameters.O();
        return params_;
    }

	/// <summary>
	/// An empty name gives null. The lowercased name-to-index map is built from eP() on the first
	/// call and is not rebuilt afterwards. Lookups are lowercased too, so matching ignores case.
	/// </summary>
	public object nA(String c, int e)
	{
        if (kN.YB(c))
        {
            return null;
        }

        if (columnIndex == null)
        {
            GMw<string, int> index = new GMw<string, int>();
            int num = 0;
            foreach (TrO column in eP())
            {
                index.wh(column.t().ToLower(), num);
                num++;
            }
            columnIndex = index;
        }

        if (!fetchStarted)
        {
            eq();
        }

        var value = this.uK(this.columnIndex.d(c.ToLower()), e);
        return value;
    }



	public override bool wi()
	{
        bool force = true;
        return force;
	}

	public object eZ(int c)
	{
		// Type code 13 returns the statement itself. Any other code converts column 0 through uK.
		object result = c == 13 ? (object) this : this.uK(0, c);
		return result;
	}

    protected internal override string qu()
	{
        var text = this.statementInfo.qD();
		return text;
	}

    protected internal override COi AP(bool c, bool e)
    {
        COi c1 = null;
        return c1;
    }

    protected internal override void hD()
	{
	}
}
}
