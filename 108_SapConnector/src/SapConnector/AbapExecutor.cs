/*
 * Runs ABAP code through the connection set up by AbapConnector.Configure and turns the text it
 * returns into rows of Column# values on the context. The code goes in through Writer.U and
 * Writer.R. The text read back from Writer.w() is split into rows by RowSeparator and then into
 * columns. Writer.h() runs at the end whether or not the run failed.
 */
using System;

namespace SapConnector
{
	internal class AbapExecutor : AbapConnector, IOperation
	{
		/**
		 * Return an xml string indicating how this object is configured.
		 * 
		 */
		public string Describe()
		{
			string info = "<rsb:info desc='Get columns and data from a table.'>" +
				 ConnectorBase.M +
				"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
				"<input name='ABAPCode'        desc='The full text of the ABAP Code.' required='true' />" +
				"<input name='ColumnSeparator' desc='The single character column separator to use. Defaults to ,' default=',' />" +
				"<input name='RowSeparator'    desc='The row separator to use. Defaults to newline' />" +
				 "<output name='Column#'       desc='Represents data in the xth column.'/>" +
				"</rsb:info>";

			return info;
		}

		public void Run(ActionContext context)
		{
			try
			{
				Configure(context);

				this.Writer.U(context.Sr("ABAPCode"));
				this.Writer.R();
				
				string output = this.Writer.w();

				char columnSeparator = ',';

				if (!HttpUtil.AK(context.Sr("ColumnSeparator")))
				{
					if (context.Sr("ColumnSeparator").Length > 1)
					{
						throw MessageCatalog.CreateException("Execute ABAP","Only single characters are supported as a column separator at this time.");
					}

					columnSeparator = context.Sr("ColumnSeparator")[0];
				}

				string rowSeparator = "\r\n";
				if (!HttpUtil.AK(context.Sr("RowSeparator")))
				{
					rowSeparator = context.Sr("RowSeparator");
				}

				string[] rows = StringUtil.G(output,rowSeparator);

				int i;
				for (i = 0;i < rows.Length;i++)
				{
					string row = rows[i];

					string column = "";

					char previous = '.';
					int k;
					for (k = 0;k < row.Length;k++)
					{
						char current = row[k];
						// A column ends only at a separator directly preceded by a space, so "A,B"
						// stays one column. While the column is empty, the character right after a
						// separator is dropped. Trace "A , B , C": at the first separator "A "
						// loses one trailing space and "A" is emitted, the next space is skipped,
						// and so on, giving A, B, C. Empty columns are never emitted.
						if (current != columnSeparator || previous != ' ')
						{
							if (previous != columnSeparator || column.Length > 0)
							{
								column += current;
							}
						}
						else
						{
							if (column.Length > 0 && column.EndsWith(" "))
							{
								column = StringUtil.A(column,0,column.Length - 1);
							}

							if (column.Length > 0)
							{
								context.au("Column#", column);
							}

							column = "";
						}

						previous = current;
					}

					if (column.Length > 0)
					{
						context.au("Column#",column);
						column = "";
					}

					context.HS();
				}
			}
			catch (Exception ex)
			{
				string message = ex.Message;
				// The stored status builds the message only when no RFCUrl is given. Otherwise, or
				// with no status recorded, the exception's own message goes out as a
				// TestFailureException.
				if (this.HasStatus && !HttpUtil.AK(context.Sr("RFCUrl")))
				{
					throw MessageCatalog.CreateException("Execute ABAP","ERROR: {0}. Message: {1}",this.StatusCode,this.StatusText);
				}

				throw new TestFailureException(message);
			}
			finally
			{
				this.Writer.h();
			}

		}

	}
}
