/*
 * Loads rows by staging them as a compressed CSV file in Amazon S3. q writes a COPY command that
 * names that file, the region and the key settings, and uploads the data before returning.
 * BuildCsvData takes rows from the front of the shared list until the size limit, so the rows left
 * over go to the next batch. Each row taken is counted through a(), which qn reports.
 */
using System;
using System.Text;

namespace frp220H
{
internal sealed class CxT : Cxv
{
	private static char lineSeparator = '\n';
	private static string s3Prefix = "s3://";
	private static string timestampFormat = "yyyy-MM-dd HH:mm:ss.fffzzz";

	protected internal CxT(int c, TQO<TQO<object>> e, Cbf m, CbS n) : base(c, e, m, n)
	{
	}

	/// <summary>
	/// Quotes are removed and the batch number is padded to six digits, so "s"."t" with batch 7
	/// gives s.t_000007.
	/// </summary>
	private string BuildFileName(string tableName, int batch)
	{
		tableName = tableName.Replace("\"", "");
		string suffix = string.Format("_{0:D6}", batch);
		string name = tableName + suffix;
		return name;
	}

	private static string Escape(string value)
	{
		// Doubles single quotes so the value can sit inside a quoted literal; null stays null.
		return value == null ? null : value.Replace("'", "''");
	}

	protected internal override string qu()
	{
		string c = base.qu();
		return c;
	}

	protected internal override string qe()
	{
		string c = "COPY ";
		return c;
	}

	protected internal override string qJ()
	{
		string c = " FROM ";
		return c;
	}

	protected internal override GiQ q(int batch, TQO<TQO<object>> rows, string tableName, Tbw<Tba> columns, Cbf connection)
	{
		GiQ builder = base.q(batch, rows, tableName, columns, connection);
		GHf data = BuildCsvData(rows, connection);
		string fileName = BuildFileName(tableName, batch);
		PH settings = connection.Mv();
		string bucket = connection.MB();
		string folder = connection.Mc();
		builder.Yu("'").Yu(s3Prefix).Yu(Escape(bucket)).Yu("/");
		if (!kN.YB(folder))
		{
			builder.Yu(Escape(folder)).Yu("/");
		}
		builder.Yu(Escape(fileName)).Yu("' ");
		string region = settings.eo("AWSRegion");
		if (!kN.YB(region))
		{
			builder.Yu("REGION '").Yu(CaZ.j(region)).Yu("' ");
		}
		builder.Yu("access_key_id '").Yu(Escape(settings.eo("AWSAccessKey"))).Yu("' ");
		builder.Yu("secret_access_key '").Yu(Escape(settings.eo("AWSSecretKey"))).Yu("' ");
		// NULL AS 'null' and the single-quote QUOTE character describe the file BuildCsvData
		// writes.
		builder.Yu(" FORMAT CSV GZIP QUOTE '''' DELIMITER ',' DATEFORMAT AS 'auto' NULL AS 'null'");
		// The uploader is taken from the S3 factory entry and copied through qw(). The connection
		// goes in before AK uploads the file, and qb() follows.
		Cxj uploader = (Cxj)Cbk.F.W(Cbk.yV.AmazonS3);
		uploader = uploader.qw();
		uploader.TA(connection);
		uploader.AK(fileName, data);
		uploader.qb();
		return builder;
	}

	/// <summary>
	/// Each row goes to the builder and is then removed from the list; a() counts it. sizer.t
	/// recomputes the limit before each row. The first row is always kept, because start is 0. A
	/// later row that pushes the size past the limit is cut off with U(start) and stays in the
	/// list.
	/// </summary>
	private GHf BuildCsvData(TQO<TQO<object>> rows, Cbf connection)
	{
		GiQ builder = new GiQ();
		int limit = connection.B();
		int index = 0;
		CwZ sizer = new CwZ(limit, connection.Yl());
		while (rows.cv() > 0)
		{
			int start = builder.r();
			limit = sizer.t(builder, index++);
			TQO<object> row = rows.AX(0);
			Cxi.r(connection, builder, row, timestampFormat);
			builder.Yu(lineSeparator);
			if (builder.r() > limit && start > 0)
			{
				builder.U(start);
				break;
			}
			a();
			rows.RemoveAt(0);
		}
		string text = builder.ToString();
		GHf data = new GiP(f(Encoding.GetEncoding(connection.Yl()).GetBytes(text)));
		return data;
	}

	protected internal override COi JS(CSb c, bool e, bool m)
	{
		COi n = base.JS(c, e, m);
		return n;
	}

	/// <summary>
	/// Compresses the whole byte array through NUi into a Gix buffer and returns that buffer's
	/// bytes.
	/// </summary>
	protected internal static byte[] f(byte[] c)
	{
		NUi compressor = new NUi();
		Gix output = new Gix();
		compressor.s(4);
		compressor.d(0);
		compressor.j(output);
		compressor.k(c, 0, c.Length);
		compressor.d();
		byte[] result = output.t();
		return result;
	}
}
}
