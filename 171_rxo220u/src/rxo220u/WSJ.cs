/*
 * Produces the package content-types XML for a workbook and can also collect Default extension
 * entries from existing content-types markup. Wt gathers each Default element's Extension and
 * ContentType into two lists kept at matching indexes. R emits the fixed defaults and overrides,
 * then per-sheet overrides through U, pivot cache overrides through p, and the remaining fixed
 * overrides. It then adds, through G, any collected extensions not already written, and finally
 * the vml default before closing Types.
 */
namespace rxo220u
{
using System;
using WWV;

class WSJ : WcO
{
	/// <summary>
	/// Parallel to contentTypes: entry i here pairs with entry i there, since Wt adds to both in
	/// one step and G reads both by the same index.
	/// </summary>
	private cup extensions;
	private cup contentTypes;
	internal static char[] rB;
	public WSJ()
	{
		this.extensions = new cup();
		contentTypes = new cup();
	}
	public string R(cup sheets, cup pivotCaches)
	{
		ckS ckS1 = new ckS(2048);
		ckS1.Mg("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">").Mg("\r\n");
		ckS1.Mg("  <Default Extension=\"bin\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings\" />").Mg("\r\n");
		ckS1.Mg("  <Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\" />").Mg("\r\n");
		ckS1.Mg("  <Default Extension=\"xml\" ContentType=\"application/xml\" />").Mg("\r\n");
		ckS1.Mg("  <Override PartName=\"/xl/theme/theme1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.theme+xml\" />").Mg("\r\n");
		ckS1.Mg("  <Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\" />").Mg("\r\n");
		ckS1.Mg("  <Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\" />").Mg("\r\n");
		ckS1.Mg("  <Override PartName=\"/docProps/app.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.extended-properties+xml\" />").Mg("\r\n");
		this.U(sheets, ckS1);
		this.p(pivotCaches, ckS1);
		ckS1.Mg("  <Override PartName=\"/xl/sharedStrings.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml\" />").Mg("\r\n");
		ckS1.Mg("  <Override PartName=\"/docProps/core.xml\" ContentType=\"application/vnd.openxmlformats-package.core-properties+xml\" />").Mg("\r\n");
		// Runs after the fixed bin, rels and xml Defaults so G can skip them, and before the vml
		// Default, which is why G skips vml as well.
		this.G(ckS1);
		ckS1.Mg("  <Default Extension=\"vml\" ContentType=\"application/vnd.openxmlformats-officedocument.vmlDrawing\" />").Mg("\r\n");
		ckS1.Mg("</Types>");
		string ret = ckS1.ToString();
		return ret;
	}
	private void U(cup sheets, ckS c)
	{
		// Sheet parts are numbered from 1 by position, so the sheet at index 0 gets sheet1.xml,
		// and its comments and drawing parts reuse that number, e.g. comments1.xml and
		// drawing1.xml.
		for (int i = 0; i < sheets.O(); ++i)
		{
			c.Mg(WSd.A("<Override PartName=\"/xl/worksheets/sheet{0}.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>", WSd.A(i + 1)));
			c.Mg("\r\n");
			WSI wsi = (WSI)sheets.C(i);
			if (wsi.Tu() > 0)
			{
				c.Mg(WSd.A("<Override PartName=\"/xl/comments{0}.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml\"/>", WSd.A(i + 1)));
				c.Mg("\r\n");
			}

			if (wsi.TP())
			{
				c.Mg(WSd.A("<Override PartName=\"/xl/drawings/drawing{0}.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.drawing+xml\"/>", WSd.A(i + 1)));
				c.Mg("\r\n");
				int num = wsi.Td();
				for (int j = 0; j < num; ++j)
				{
					WcG wcg = wsi.Py(j);
					// Chart part names from wcg.G() are placed after /xl/charts/ as given, so that
					// value must already carry the file name and extension.
					c.Mg(WSd.A("<Override PartName=\"/xl/charts/{0}\" ContentType=\"application/vnd.openxmlformats-officedocument.drawingml.chart+xml\"/>", wcg.G()));
					c.Mg("\r\n");
				}
			}
			int num2 = wsi.Ts();
			if (num2 > 0)
			{
				for (int k = 0; k < num2; ++k)
				{
					int num3 = wsi.Pb(k);
					// Table numbers come from wsi.Pb(k) rather than from the loop index, and a
					// value of 0 or less adds no Override, so table numbers need not match sheet
					// numbers.
					if (num3 > 0)
					{
						c.Mg(WSd.A("<Override PartName=\"/xl/tables/table{0}.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml\"/>", WSd.A(num3)));
						c.Mg("\r\n");
					}
				}
			}
			// Pivot table part names from wsf.i() are placed after /xl/pivotTables/ unchanged.
			cup msc = wsi.TK();
			for (int l = 0; l < msc.O(); ++l)
			{
				WSf wsf = (WSf)msc.C(l);
				c.Mg(WSd.A("<Override PartName=\"/xl/pivotTables/{0}\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.pivotTable+xml\"/>", wsf.i()));
				c.Mg("\r\n");
			}
		}
	}
	private void G(ckS a)
	{
		for (int i = 0; i < this.extensions.O(); ++i)
		{
			string text = (string)this.extensions.C(i);
			// These four extensions already get fixed Default entries in R, so writing them here
			// would repeat the same extension twice.
			if (text.Equals("bin") || text.Equals("vml") || text.Equals("rels") || text.Equals("xml"))
			{
				continue;
			}

			a.Mg("  <Default Extension=\"").Mg(text).Mg("\" ContentType=\"");
			a.Mg((string)contentTypes.C(i)).Mg("\" />").Mg("\r\n");
		}
	}
	/// <summary>
	/// Each pivot cache adds two Overrides under /xl/pivotCache/: a definition named by wwh.m() and
	/// a records part named by wwh.T(), both used verbatim.
	/// </summary>
	private void p(cup pivotCaches, ckS c)
	{
		for (int i = 0; i < pivotCaches.O(); ++i)
		{
			WWh wwh = (WWh)pivotCaches.C(i);
			c.Mg(WSd.A("<Override PartName=\"/xl/pivotCache/{0}\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheDefinition+xml\"/>", wwh.m()));
			c.Mg("\r\n");
			c.Mg(WSd.A("<Override PartName=\"/xl/pivotCache/{0}\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheRecords+xml\"/>", wwh.T()));
			c.Mg("\r\n");
		}
	}
	/// <summary>
	/// Only the name "Default" is acted on: the values d returns for Extension and ContentType are
	/// added together, keeping both lists aligned, and other names such as Override are ignored.
	/// </summary>
	protected internal override void Wt(string a, string c, string e, bool g)
	{
		if (c.Equals("Default"))
		{
			this.extensions.Add(d("Extension"));
			contentTypes.Add(d("ContentType"));
		}
	}
	protected internal override void WP(string a, string c, string e, bool g)
	{
	}
}
}
