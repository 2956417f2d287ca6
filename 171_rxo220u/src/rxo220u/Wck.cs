/*
 * Represents one cell comment: its cell position, author index, optional shape id, raw commentPr
 * markup, a list of WcZ text runs and an optional separate author run. V parses a cell reference
 * into row and column. l(int, int) and q shift those positions when columns or rows are inserted
 * or deleted. Y() and i() then write the comment XML and its VML shape from the current values.
 */
namespace rxo220u
{
using WWV;
 
sealed class Wck
{
	private string reference;
	private int authorIndex;
	private string shapeId;
	private string commentPr;
	private int row;
	private int column;
	private cup runs;
	private string authorPrefix;
	private WcZ authorRun;
	private WWV.Dn drawing;
	public Wck()
	{
		runs = new cup();
	}
	/// <summary>
	/// Joins the W text of the ordinary runs only; the author run set through w is left out of this
	/// text.
	/// </summary>
	public string S()
	{
		ckS ckS1 = new ckS();
		for (int i = 0; i < runs.O(); ++i)
		{
			WcZ wczm = (WcZ)runs.C(i);
			ckS1.Mg(wczm.W);
		}

		string ret = ckS1.ToString();
		return ret;
	}
	public int x()
	{
		int ret = this.authorIndex;
		return ret;
	}
	public int A()
	{
		int ret = column;
		return ret;
	}
	public int d()
	{
		int ret = this.row;
		return ret;
	}
	public string U()
	{
		string ret = authorPrefix;
		return ret;
	}
	/// <summary>
	/// WSd.G packs the reference into a long with the column in the low 32 bits and the row in the
	/// high 32 bits; e.g. a result of (5L &lt;&lt; 32) | 3 gives column 3 and row 5.
	/// </summary>
	public void V(string cellRef)
	{
		reference = cellRef;
		long def = WSd.G(cellRef);
		column = (int)def;
		this.row = (int)(def >> 32 & 4294967295L);
	}
	public void l(int a)
	{
		this.authorIndex = a;
	}
	public void G(string a)
	{
		shapeId = a;
	}
	public void b(string a)
	{
		commentPr = a;
	}
	public void E(string a)
	{
		authorPrefix = a;
	}
	public void w(WcZ a)
	{
		authorRun = a;
	}
	public void U(WWV.Dn a)
	{
		drawing = a;
	}
	/// <summary>
	/// Positions before start stay put, while those at or after start move by count, so column 4
	/// with start 2 and count 3 becomes 7; a negative count shifts left, and any drawing is shifted
	/// with the same values.
	/// </summary>
	public void l(int start, int count)
	{
		if (column >= start)
		{
			column += count;
		}
		if (drawing != null)
		{
			drawing.p(start, count);
		}
	}
	public void q(int start, int count)
	{
		if (this.row >= start)
		{
			this.row += count;
		}
		if (drawing != null)
		{
			drawing.C(start, count);
		}
	}
	public void m(WcZ a)
	{
		runs.Add(a);
	}
	public int V()
	{
		int ret = runs.O();
		return ret;
	}
	public string Y()
	{
		ckS ckS1 = new ckS();
		ckS1.Mg(WSd.A("<comment authorId=\"{0}\"", WSd.A(this.authorIndex)));
		if (!pO.YF(shapeId))
		{
			ckS1.Mg(WSd.A(" shapeId=\"{0}\"", shapeId));
		}

		ckS1.Mg(WSd.A(" ref=\"{0}\">", WSd.E(this.row, column)));
		ckS1.Mg("<text>");
		// The author run is written before the ordinary runs, so a comment read by Wcu keeps its
		// author prefix first.
		if (authorRun != null)
		{
			ckS1.Mg(authorRun.h());
		}

		for (int i = 0; i < runs.O(); ++i)
		{
			WcZ wczm = (WcZ)runs.C(i);
			ckS1.Mg(wczm.h());
		}

		ckS1.Mg("</text>");
		if (!pO.YF(commentPr))
		{
			ckS1.Mg(commentPr);
		}

		ckS1.Mg("</comment>");
		string ret = ckS1.ToString();
		return ret;
	}
	/// <summary>
	/// Without a drawing, a fixed hidden note shape is emitted, and only this comment's row and
	/// column vary in it.
	/// </summary>
	public string i()
	{
		if (drawing != null)
		{
			string ret = drawing.G();
			return ret;
		}
		ckS ckS1 = new ckS();
		ckS1.Mg(" </v:shape><v:shape id=\"_x0000_s1032\" type=\"#_x0000_t202\" style='position:absolute;\n  margin-left:107.25pt;margin-top:97.5pt;width:108pt;height:59.25pt;z-index:3;\n  visibility:hidden' fillcolor=\"#ffffe1\" o:insetmode=\"auto\">");
		ckS1.Mg("<x:ClientData ObjectType=\"Note\">");
		ckS1.Mg("<x:Row>").Mg((object)this.row).Mg("</x:Row>");
		ckS1.Mg("<x:Column>").Mg((object)column).Mg("</x:Column>");
		ckS1.Mg("</x:ClientData>");
		ckS1.Mg("</v:shape>");
		string ret = ckS1.ToString();
		return ret;
	}
}
}
