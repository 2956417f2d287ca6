/*
 * Turns rows into a COPY command ending in FROM STDIN WITH DELIMITER ',' QUOTE '''' CSV NULL AS
 * '…'. It also queues each row as one comma-separated line for Hei to send. The buffer is built in
 * ej, during base construction, so it already exists when Mk later runs.
 */
using System;
using System.Collections.Generic;

namespace fpp240k
{
	internal sealed class NAO : NAH
	{
		private static char RowTerminator = '\n';

		private static string Delimiter = ",";

		private static string TimestampFormat = "yyyy-MM-dd HH:mm:ss.fffzzz";

		private Queue<string> buffer;

		public NAO(int mode, LpZ<LpZ<object>> rows, NBq connection, NGy context)
			: base(mode, rows, connection, context)
		{
		}

		protected internal override string rY()
		{
			return base.rY();
		}

		protected internal override string ri()
		{
			return "COPY ";
		}

		protected internal override string rZ()
		{
			// Inside a SQL literal, '''' is one single quote, so that character is the CSV quote.
			return " FROM STDIN WITH DELIMITER '" + NAO.Delimiter + "' QUOTE '''' CSV";
		}

		protected internal override NpD ej(int mode, LpZ<LpZ<object>> rows, string tableName, LGe<LAT> columns, NBq connection)
		{
			NpD builder = base.ej(mode, rows, tableName, columns, connection);
			// The null marker is the first 10 characters of rF() with hyphens removed. rF() must
			// therefore be at least 10 characters long, or Substring throws.
			string nullText = this.rF().Substring(0, 10).Replace("-", "");
			builder.bY(" NULL AS '").bY(nullText).bY("'");
			this.buffer = new Queue<string>();
			this.BufferRows(rows, connection, nullText, NAO.Delimiter);
			return builder;
		}

		/// <summary>
		/// Consumes the input. Each row becomes one terminated line, is cleared after use, and the
		/// outer list is emptied at the end.
		/// </summary>
		private void BufferRows(LpZ<LpZ<object>> rows, NBq connection, string nullText, string delimiter)
		{
			NpD line = new NpD();
			for (int i = 0; i < rows.Pc(); i++)
			{
				LpZ<object> row = rows.ck(i);
				line = NqM.Q(connection, line, row, NAO.TimestampFormat, nullText, delimiter);
				line.bY(NAO.RowTerminator);
				this.buffer.Enqueue(line.ToString());
				line.y(0);
				rows.R(i, null);
				row.Clear();
			}
			rows.Clear();
			if (line.E() > 0)
			{
				this.buffer.Enqueue(line.ToString());
			}
		}

		protected internal override HeH Mk(Hey kind, bool keep, bool direct)
		{
			// The cast selects NAL.H(), the connection, instead of NAN's int-returning H().
			return new Hei(keep, direct, this.Qs(), this.buffer, ((NAL)this).H(), this);
		}
	}
}
