/*
 * Reads a sheet's comments markup into Wck objects keyed by cell and writes it back, keeping keys
 * in step when rows or columns move. Wt and WP drive a state machine in which 1 means inside
 * authors, 2 inside commentList, 3 inside extLst, 4 inside a run and 0 elsewhere. Author names go
 * into authors, runs into the open comment, and each finished comment into comments under the key
 * WSd.n builds from its row and column. C() and j() then write the comments part and the joined
 * VML shapes of all comments.
 */
namespace rxo220u
{
using System;
using WWV;

class Wcu : WcO
{
	private cup authors;
	private Wck currentComment;
	private WcZ currentRun;
	private string extensionXml;
	private WQZ<long, Wck> comments;
	private WSI sheet;
	private int state = 0;
	private string vendor = "nsoftware";
	public Wcu(WSI a)
	{
		sheet = a;
		state = 0;
		authors = new cup();
		comments = new WQZ<long, Wck>();
	}
	public void E()
	{
		state = 0;
		authors.Clear();
		comments.G();
		currentComment = null;
		extensionXml = null;
	}
	public int m()
	{
		int c = comments.A();
		return c;
	}
	public bool m(long key)
	{
		bool c = comments.A(key);
		return c;
	}
	public void f(long key)
	{
		if (comments.A(key))
		{
			comments.f(key);
		}
	}
	public string T(long key)
	{
		if (comments.A(key))
		{
			Wck wck = comments.S(key);
			return wck.S();
		}
		else
		{
			return "";
		}
	}
	public void E(long key, WWV.Dn drawing)
	{
		if (comments.A(key))
		{
			Wck wck = comments.S(key);
			wck.U(drawing);
		}
	}
	/// <summary>
	/// With no comments, none of this markup is produced, not even the comments root; authors are
	/// written in list order, which keeps the authorId indexes read in Wt valid.
	/// </summary>
	public string C()
	{
		ckS ckS1 = new ckS();
		if (comments.A() > 0)
		{
			ckS1.Mg("<comments xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\">");
			ckS1.Mg("<authors>");
			for (int i = 0; i < authors.O(); ++i)
			{
				ckS1.Mg(WSd.A("<author>{0}</author>", authors.C(i).ToString()));
			}
			ckS1.Mg("</authors>");
			ckS1.Mg("<commentList>");
			foreach (Wck wck in comments.h())
			{
				ckS1.Mg(wck.Y());
			}
			ckS1.Mg("</commentList>");
			if (!pO.YF(extensionXml))
			{
				ckS1.Mg(extensionXml);
			}

			ckS1.Mg("</comments>");
		}
		
		string ret = ckS1.ToString();
		return ret;
	}
	public string j()
	{
		ckS ckS1 = new ckS();
		foreach (Wck wck in comments.h())
		{
			ckS1.Mg(wck.i());
		}

		string ret = ckS1.ToString();
		return ret;
	}
	/// <summary>
	/// Keys are built from row and column, so after each Wck moves, the map is rebuilt under new
	/// keys; keeping the old map would file comments under their former cells.
	/// </summary>
	public void R(int column, int count)
	{
		if (count <= 0 || comments.A() <= 0)
		{
			return;
		}
		WQZ<long, Wck> def = new WQZ<long, Wck>();
		foreach (Wck wck in comments.h())
		{
			wck.l(column, count);
			def.i(WSd.n(wck.d(), wck.A()), wck);
		}
		comments = def;
	}
	/// <summary>
	/// Comments in the deleted range [column, column + count) are dropped and the rest move by
	/// -count; e.g. column 3 and count 2 drop columns 3 and 4, keep column 2 as is and move column
	/// 6 to 4.
	/// </summary>
	public void m(int column, int count)
	{
		if (count <= 0 || comments.A() <= 0)
		{
			return;
		}
		WQZ<long, Wck> def = new WQZ<long, Wck>();
		foreach (Wck wck in comments.h())
		{
			int num = wck.A();
			if (num < column || num >= column + count)
			{
				wck.l(column, -count);
				def.i(WSd.n(wck.d(), wck.A()), wck);
			}
		}
		
		comments = def;
	}
	public void n(int row, int count)
	{
		if (count <= 0 || comments.A() <= 0)
		{
			return;
		}
		WQZ<long, Wck> def = new WQZ<long, Wck>();
		foreach (Wck wck in comments.h())
		{
			wck.q(row, count);
			def.i(WSd.n(wck.d(), wck.A()), wck);
		}
		
		comments = def;
	}
	/// <summary>
	/// Same as the column deletion but on rows, using q to move positions.
	/// </summary>
	public void T(int row, int count)
	{
		if (count <= 0 || comments.A() <= 0)
		{
			return;
		}
		WQZ<long, Wck> def = new WQZ<long, Wck>();
		foreach (Wck wck in comments.h())
		{
			int num = wck.d();
			if (num < row || num >= row + count)
			{
				wck.q(row, -count);
				def.i(WSd.n(wck.d(), wck.A()), wck);
			}
		}
		
		comments = def;
	}
	protected internal override void Wt(string a, string c, string d, bool e)
	{
		if (c.Equals("authors"))
		{
			state = 1;
			return;
		}
		if (c.Equals("commentList"))
		{
			state = 2;
			return;
		}
		if (c.Equals("extLst"))
		{
			state = 3;
			Y();
			return;
		}
		if (c.Equals("comment") && state == 2)
		{
			currentComment = new Wck();
			try
			{
				// Any failure while reading authorId is rethrown wrapped in WWf.
				currentComment.l(pO.Qw(R("authorId"), 0));
			}
			catch (Exception inner)
			{
				throw new WWf(inner);
			}
			currentComment.V(R("ref"));
			currentComment.G(R("shapeId"));
			// authorId indexes the authors list read earlier, so authors must come before
			// commentList in the input; the author name plus a colon becomes the prefix used to
			// recognise the author run.
			currentComment.E(authors.C(currentComment.x()) + ":");
			return;
		}
		if (c.Equals("r") && state == 2)
		{
			state = 4;
			currentRun = new WcZ();
			return;
		}
		if (c.Equals("rPr") && state == 4)
		{
			Y();
			return;
		}
		if (c.Equals("commentPr") && state == 2)
		{
			Y();
			return;
		}
	}
	protected internal override void WP(string a, string c, string d, bool e)
	{
		if (c.Equals("authors"))
		{
			state = 0;
			return;
		}
		if (c.Equals("commentList"))
		{
			state = 0;
			return;
		}
		if (c.Equals("extLst"))
		{
			// The text q() returns here, after Y() was called when extLst opened, is kept and
			// written back unchanged by C().
			extensionXml = q();
			state = 0;
			return;
		}
		if (c.Equals("author") && state == 1)
		{
			authors.Add(R());
			return;
		}
		if (c.Equals("comment") && state == 2)
		{
			long key = WSd.n(currentComment.d(), currentComment.A());
			comments.i(key, currentComment);
			sheet.Av(currentComment.d(), currentComment.A());
			return;
		}
		if (c.Equals("commentPr") && state == 2)
		{
			currentComment.b(q());
			return;
		}
		if (c.Equals("r") && state == 4)
		{
			// Only the first run, and only if its text equals the author prefix, becomes the
			// separate author run, so T() and S() return the comment text without that prefix.
			if (currentComment.V() <= 0 && currentComment.U().Equals(currentRun.W))
			{
				currentComment.w(currentRun);
			}
			else
			{
				currentComment.m(currentRun);
			}

			state = 2;
			return;
		}
		if (c.Equals("t") && state == 4)
		{
			currentRun.W = R();
			return;
		}
		if (c.Equals("rPr") && state == 4)
		{
			currentRun.n = q();
			return;
		}
	}
}
}
