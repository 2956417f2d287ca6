namespace rfo150q
{
	using System;


	// This class handles taking CSV formatted text and creating the relevant Collection objects

	internal class FBv
	{
		public void N(FJA columns)
		{
			selectedColumns = columns;
		}

		public bool g()
		{
			bool result = allRows.J() > 0 ;
			return result ;
		}

		public bool J()
		{
			return hasHeader ;
		}

		public int U()
		{
			bool header = hasHeader ;
			int result = header ? 1 : 0 ;
			return result ;
		}

		// Generic CSV
		public FBv(string text, string delimiter, bool hasHeader): this(text, delimiter, FBv.K, hasHeader)
		{
		}

		private string delimiter = "," ;
		private string lineSeparator = FBv.K;
		public FBv (string text, string delimiter, string lineSeparator, bool hasHeader)
		{
			this.delimiter = delimiter;
			this.lineSeparator = lineSeparator;
			this.text = text;
			this.hasHeader = hasHeader ;

			// Generate a Collection object based on the CSV text
			bool cond = this.delimiter.Length != 1 || !(this.lineSeparator.Length == 1) ;
			if (!cond)
				allRows = M(text, this.delimiter[0], this.lineSeparator[0]) ;
			else
				allRows = h(text, this.delimiter, this.lineSeparator) ;

			this.columnNames = o(allRows) ;
		}

		private string text;

		// First row - column names
		private FJA columnNames;

		// Holds all the rows of a CSV file
		private FJA allRows;

		// The filters applied to the rows
		private FJA filters = new FJA();

		// The indexes of the columns to return
		private FJA selectedColumns = new FJA();

		// The order-by columns to be sorted on.
		private FJA sortOrders = new FJA() ;

		// Whether the first row is a header row
		private bool hasHeader = true ;

		// Generate the column names of the selected columns
		public FJA Y()
		{
			FJA result = new FJA() ;

			// Without a column selection, return all column names
			bool cond = selectedColumns.J() <= 0 ;
			if (!cond)
			{
				for (int index = 0 ; index < selectedColumns.J() ; index++)
					result.Add(this.columnNames.k(FBl.U(selectedColumns.k(index))));

				return result;
			}
			else
				return this.columnNames;
		}

		// Return the rows after filtering, sorting, column selection and range trimming
		public FJA N(int start, int end)
		{
			bool cond = g();
			if (!cond)
				return null ;

			FJA rows = new FJA() ;

			// Cache of converted values used for comparisons
			FJw cache = new FJw() ;

			// Apply the row filters
			cond = filters.J() > 0 ;
			if (!cond)
				rows.M(allRows);
			else
			{
				cond = !J();
				if (!cond)
				{
					for (int index = 0 ; index < U() ; index++)
						rows.Add(allRows.k(index)) ;
				}
				for (int index = U() ; index < allRows.J() ; index++)
				{
					FJA row = (FJA)allRows.k(index) ;

					int filterIndex = 0 ;
					bool matches = true ;
					while (filterIndex < filters.J() && (matches = ((FBP)filters.k(filterIndex)).h((string)row.k(((FBP)filters.k(filterIndex)).o()), cache)))
						filterIndex++;

					if (matches)
						rows.Add(row);
				}
			}

			// Sort the rows
			cond = rows.J() > U() + 1 && sortOrders.J() > 0 ;
			if (cond)
			{
				int count = rows.J();
				int pass;
				for (pass = U() ; pass <= count - 1 - U() ; pass++)
				{
					for (int index = count - 1 ; index > pass ; index--)
					{
						for (int orderIndex = 0 ; orderIndex < sortOrders.J() ; orderIndex++)
						{
							ColumnSortOrder order = (ColumnSortOrder)sortOrders.k(orderIndex);
							string current = (string)((FJA)rows.k(index)).k(order.p());
							string previous = (string)((FJA)rows.k(index - 1)).k(order.p());
							int comparison = FBl.N(current, previous, cache);
							if (comparison != 0)
							{
								if (order.U() && comparison < 0 || !order.U() && comparison > 0)
								{
									FJA swap = (FJA)rows.k(index) ;
									rows.U(rows.k(index - 1), index) ;
									rows.U(swap, index - 1) ;
								}
								break ;
							}
						}
					}
				}
			}

			// Keep only the selected columns
			cond = rows.J() > U() && selectedColumns.J() > 0 ;
			if (cond)
			{
				for (int index = 0 ; index < rows.J() ; index++)
				{
					FJA selected = new FJA();

					for (int column = 0 ; column < selectedColumns.J() ; column++)
						selected.Add(((FJA)rows.k(index)).k(FBl.U(selectedColumns.k(column)))) ;
					rows.U(selected , index) ;
				}
			}

			// Trim the rows before the start of the range
			cond = start == 0 ;
			if (!cond)
			{
				cond = start < 0 || start >= rows.J() - U();
				if (!cond)
				{
					for (int index = U() ; index < U() + start ; index++)
						rows.L(U()) ;
				}
				else
					return null;
			}

			// Trim the rows after the end of the range
			cond = end > -1 && end < rows.J() - U();
			if (cond)
			{
				while (end < rows.J() - U())
					rows.L(rows.J() - 1) ;
			}
			else
			{
				cond = end >= -1 ;
				if (!cond)
					return null;
			}

			// all done!
			return rows ;
		}

		// Build unique column names from the first row
		private FJA o(FJA rows)
		{
			bool cond = rows.J() > 0 ;
			if (!cond)
				return new FJA() ;

			// Repeated names get a numeric suffix
			FJA names = new FJA();
			FJw counts = new FJw();
			for (int index = 0 ; index < ((FJA)rows.k(0)).J() ; index++)
			{
				string name ;

				// Use the header row names when there is a header
				cond = !J() ;
				if (!cond)
				{
					string header = (string) ((FJA)rows.k(U() - 1)).k(index) ;
					name = FBl.V(header) ? "c" + (index + 1) : header ;
					name = name.ToLower();
				}
				else
					name = "c" + (index + 1) ;

				cond = !counts.ContainsKey(name) ;
				if (!cond)
				{
					names.Add(name + counts.B(name)) ;
					counts.V(name, FBl.U(counts.B(name)) + 1) ;
				}
				else
				{
					names.Add(name) ;
					counts.V(name, (int)1) ;
				}
			}

			return names ;
		}

		// Generic CSV
		private static FJA h(string text, string delimiter, string lineSeparator)
		{
			FJA result = new FJA() ;
			bool cond = !FBl.V(text) ;
			if (!cond)
				return result ;

			FJA record = new FJA() ;
			FwY buffer = new FwY() ;
			bool quoted = false ;

			// Metrics
			int maxColumns = -1 ;

			int quoteLength = "\"".Length;
			int lineLength = lineSeparator.Length;
			int delimiterLength = delimiter.Length;

			cond = text.EndsWith(lineSeparator) ;
			if (!cond)
				text += lineSeparator ;

			for (int index = 0 ; index < text.Length ; index++)
			{
				buffer.vf(text[index]);

				// Check for scenarios where a quote is the last
				// character in the element
				cond = buffer.o() >= quoteLength && "\"".Equals(FwG.h(buffer, buffer.o() - quoteLength, buffer.o())) ;
				if (cond)
				{
					// A doubled quote inside a quoted element is a literal quote
					cond = !quoted || text.Length < index + 1 + quoteLength || !"\"".Equals(FwG.s(text, index + 1, index + 1 + quoteLength)) ;
					if (!cond)
					{
						index += quoteLength ;
					}
					else
					{
						// Otherwise strip the quote and toggle the quoted state
						buffer.A(buffer.o() - quoteLength, buffer.o());
						quoted = !quoted;
					}
				}
				// Check for end of element completion
				else
				{
					// End of element
					cond = quoted || buffer.o() < delimiterLength || !delimiter.Equals(FwG.h(buffer, buffer.o() - delimiterLength, buffer.o())) ;
					if (!cond)
					{
						buffer.A(buffer.o() - delimiterLength, buffer.o()) ;
						record.Add(buffer.ToString()) ;

						// Reset the buffer
						buffer.Y(0) ;
					}

					// End of line
					else
					{
						cond = quoted || buffer.o() < lineLength || !lineSeparator.Equals(FwG.h(buffer, buffer.o() - lineLength, buffer.o())) ;
						if (!cond)
						{
							buffer.A(buffer.o() - lineLength, buffer.o());
							record.Add(buffer.ToString()) ;
							result.Add(record) ;
							maxColumns = System.Math.Max(maxColumns, record.J()) ;

							// Reset the element
							record = new FJA(maxColumns) ;

							// Reset the buffer
							buffer.Y(0) ;
						}
					}
				}
			}

			// Pad shorter rows to the widest row

			for (int index = 0 ; index < result.J() ; index++)
			{
				FJA row = (FJA)result.k(index) ;

				while (row.J() < maxColumns)
					row.Add(null) ;
			}

			return result ;
		}

		// Generic CSV
		private static FJA M(string text, char delimiter, char lineSeparator)
		{
			FJA result = new FJA() ;
			bool cond = !FBl.V(text) ;
			if (!cond)
				return result ;

			FJA record = new FJA();
			FwY buffer = new FwY() ;
			bool quoted = false ;

			// Metrics
			int maxColumns = -1 ;

			cond = text.EndsWith(lineSeparator + "") ;
			if (!cond)
				text += lineSeparator ;

			for (int index = 0 ; index < text.Length ; index++)
			{
				char current = text[index];

				cond = !(current == '"') ;
				if (!cond)
				{
					cond = !quoted || text.Length < index + 2 || !('"' == text[index+1]) ;
					if (!cond)
					{
						index++ ;
						buffer.vf(current) ;
					}
					else
						quoted = !quoted ;
				}
				else
				{
					cond = quoted || !(current == delimiter) ;
					if (!cond)
					{
						record.Add(buffer.ToString()) ;
						buffer.Y(0) ;
					}
					else
					{
						cond = quoted || !(current == lineSeparator) ;
						if (!cond)
						{
							record.Add(buffer.ToString()) ;
							result.Add(record) ;
							maxColumns = System.Math.Max(maxColumns, record.J()) ;

							// Reset the element
							record = new FJA(maxColumns) ;

							// Reset the buffer
							buffer.Y(0) ;
						}
						else
							buffer.vf(current) ;
					}
				}
			}

			// Pad shorter rows to the widest row

			for (int index = 0 ; index < result.J() ; index++)
			{
				FJA row = (FJA)result.k(index) ;

				while (row.J() < maxColumns)
					row.Add(null) ;
			}

			return result ;
		}

		public static string K = System.Environment.NewLine;
	}
}
