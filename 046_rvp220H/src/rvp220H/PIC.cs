/*
 * Writes rows to a delimited or fixed-length text output. m reads the settings and opens the
 * streams, J with two lists appends one row, and I, V, D and A rewrite an existing file. For
 * updates and deletes the input is read in byte chunks, decoded and fed to the Shv formatter,
 * which is built with this instance; cN gathers each field into header names or row values, and aM
 * turns each finished row into criteria for the encoder. The encoder is created once from the
 * shared gpv settings and reused by every later call. SFC errors met while encoding are kept in M
 * and thrown when the input ends or when J() finishes, so J() swaps the output in only after a run
 * with no recorded error.
 */
using System;
using EvdeFenBasic;
using EvdeFenBasic.Pooling;

namespace rvp220H
{
	/// <summary>
	///   Writes inserted, updated or deleted rows of a text file through a text encoder.
	/// </summary>
	internal class  PIC : ShF
	{
		/// <summary>
		/// Input stream, opened by o only when an input URI is given; Prepare rejects updates and
		/// deletes while it is null.
		/// </summary>
		protected internal Itl      gpt       = null;
		/// <summary>
		/// Output stream opened by o; CheckStreams rejects every write call until it exists.
		/// </summary>
		protected internal Itl       gpu     = null;

		/// <summary>
		/// Settings list rebuilt by each m call and handed to the encoder constructor; m and the
		/// update and delete paths change its StartWithNewLine and HDR entries.
		/// </summary>
		protected internal IlW              gpv   = null;
		/// <summary>
		/// Created by the first Prepare and then kept, so the fixed-length choice and _cmatrix in
		/// effect at that moment apply to every later row.
		/// </summary>
		private          PIS encoder       = null;
		/// <summary>
		/// Criteria type for the rows built in aM; J() also checks it to decide whether the output
		/// file replaces the input.
		/// </summary>
		private          PII.QC                             _updCriteria  = PII.QC.Insert;
		private          eKe<String>       _columns   = null;
		private          Cdl<String, Cdl<String, String>> _updateValues = null;
		private          Shv formatter      = null;
		private          SFF     encoding   = null;
		/// <summary>
		/// Column name that aM searches the header names for when _iidx is -1; set by V and A.
		/// </summary>
		private          String                           _filterExpr   = null;
		private          int[]                            _cmatrix      = null;
		/// <summary>
		/// First error recorded while encoding or closing; ProcessInput and J() throw it.
		/// </summary>
		protected internal SFC        M      = null;
		protected internal CWh  gqf      = null;


		/// <summary>
		/// Must run before any row call, because it opens the streams through o and CheckStreams
		/// needs the output stream. The delimiter value FixedLength selects the fixed-length
		/// encoder, and the formatter receives only the first character of the delimiter setting.
		/// </summary>
		public void m(IlW props)
		{
			gpv        = edv.u();
			ShP.bW(props, gpv, false);
			String format_delim = ShP.yP((props.jE("delimiter")), ",");

			if (ShP.yW(format_delim, "FixedLength"))
			{
				_fix = true;
			}

			formatter         = new Shv(this, format_delim[0] );
			encoding        = new SFF(ShP.yP((props.jE("encoding")), "UTF-8"));
			_headerRow         = ShP.yO((props.jE("HDR")), true);
			_hdr_gen = ShP.yO((props.jE("GenerateKey")), false);

			String inputStreamUri  = (props.jE("InputStreamURI"));
			String outputStreamUri = (props.jE("OutputStreamURI"));

			// A last output byte other than CR, LF or 0 means the existing file ends mid-line, so
			// StartWithNewLine makes the encoder begin with a line break before the first insert.
			// ReadLastByte also returns 0 when the file cannot be read, so a missing file gets no
			// leading break.
			byte last_char         = ReadLastByte(outputStreamUri);
			if (last_char != '\r' && last_char != '\n' && last_char != 0)
			{
				gpv.cY("StartWithNewLine", "True");
			}

			o(inputStreamUri, outputStreamUri);

			try
			{
				// When ShP.cd gives a positive value for the output path, HDR is turned off so no
				// header is written into it; any exception from this check is ignored and leaves
				// HDR unchanged.
				if( ShP.cd( outputStreamUri ) > 0 )
				{
					gpv.cY("HDR", "False");
				}
			}
			catch( Exception )
			{
			}
		}


		/// <summary>
		/// A null value list sets the implicit flag that is passed with the row.
		/// </summary>
		public void J(
			eKe<String>  cf, eKe<String>  cv)
		{
			InsertRow(cf, cv, cv == null);
		}


		/// <summary>
		/// Inserts need no input stream, so Prepare skips that check and receives a null column
		/// list, which becomes an empty one.
		/// </summary>
		private void InsertRow(eKe<String>       cols, eKe<String> vals, bool implictin)
		{
			Prepare(null, PII.QC.Insert, false);

			EncodeRow(cols, vals, implictin, 0);
		}


		/// <summary>
		/// The criteria always carry the Insert type, including when WriteHeaderRow writes the
		/// header; pki is the number of leading generated columns, 0 or 1.
		/// </summary>
		private void EncodeRow(eKe<String>     cols, eKe<String> vals,
		                     bool implictin, int pki)
		{
			PII.QY builder = PII.QY.F();

			builder.q(implictin);
			builder.u(cols);
			builder.I(vals);
			builder.K(PII.QC.Insert);
			builder.b(pki);

			this.encoder.ivX(builder.l());
		}


		/// <summary>
		/// Passing -1 makes aM find the key column by matching tname against the header names on
		/// the first data row.
		/// </summary>
		public void V(
			String                           tname ,
			eKe<String>                 namesCols ,
			Cdl<String, Cdl<String, String>> unamestoClVaMats)
		{
			_filterExpr = tname;
			I(-1, namesCols, unamestoClVaMats);
		}


		/// <summary>
		/// cbidx is the key column index, or -1 to search for it by name. The whole input is
		/// processed before this returns, each row being encoded as it ends, and a recorded error
		/// is thrown once the input is exhausted.
		/// </summary>
		public void I(int                              cbidx,
		                                 eKe<String>                 namesCols,
		                                 Cdl<String, Cdl<String, String>> unamestoClVaMats)
		{
			_iidx = cbidx;
			Prepare(namesCols, PII.QC.Update, true);

			gpv.cY("HDR", "FALSE");

			_updateValues = unamestoClVaMats;

			ProcessInput();
		}


		public void A(String tn, eKe<String> cols)
		{
			_filterExpr = tn;
			D(-1, cols);
		}


		/// <summary>
		/// Same flow as I, but with Delete criteria and no replacement values, so aM passes only
		/// the row values and the key index.
		/// </summary>
		public void D(int cbidx, eKe<String> cols)
		{
			_iidx = cbidx;

			Prepare(cols, PII.QC.Delete, true);

			gpv.cY("HDR", "FALSE");

			_updateValues = null;

			ProcessInput();
		}


		/// <summary>
		/// The output check runs first, the encoder is then created, and the input requirement is
		/// tested last, so an update without an input stream fails only after the encoder exists.
		/// </summary>
		private void Prepare(eKe<String>       cols,
                              PII.QC updType,
		                              bool useCbm)
		{
			CheckStreams();

			SetColumns(cols);
			CreateEncoder();

			_updCriteria = updType;

			if (useCbm && gpt == null)
			{
				throw new SFC("300", "InputStream required for updates and deletes");
			}
		}


		private void CreateEncoder()
		{
			if (encoder == null)
			{
				if (_fix)
				{
					encoder = new PIP(gpu, gpv, _cmatrix);
				}
				else
				{
					encoder = new PIe(gpu, gpv);
				}
			}
		}


		/// <summary>
		/// Reads up to 1024 bytes per call until ZQ returns 0 or less, decodes exactly the i bytes
		/// read, and calls pQ once after the loop; exceptions from decoding or the formatter are
		/// rethrown as SFC "300".
		/// </summary>
		private void ProcessInput()
		{
			var uithreadb       = new byte[1024];
			int  i;
			while ((i = gpt.ZQ(uithreadb)) > 0)
			{
				try
				{
					formatter.Nd(encoding.D(uithreadb, 0, i));
				}
				catch (Exception e)
				{
					throw new SFC("300", ShP.YR(e));
				}
			}

			try
			{
				formatter.pQ();
			}
			catch (Exception e)
			{
				throw new SFC("300", ShP.YR(e));
			}

			if (M != null)
			{
				throw M;
			}
		}


		/// <summary>
		/// The output URI is mandatory and the input URI optional; a failure opening either stream
		/// is wrapped as SFC "300". Being virtual, a subclass can replace how the streams are
		/// opened.
		/// </summary>
		protected internal virtual void o(String inputStreamUri,
		                                       String outputStreamUri)
		{
			if (ShP.wL(outputStreamUri))
			{
				throw new SFC("300", "Invalid output URI, null or empty.");
			}

			try
			{
				if (!(ShP.wL(inputStreamUri)))
				{
					this.gpt = ItI.T(inputStreamUri, false);
				}

				gpu = ItI.T(outputStreamUri, true);
			}
			catch (Exception e)
			{
				throw new SFC("300", ShP.YR(e));
			}
		}


		public virtual void J()
		{
			// C() runs first so the encoder is flushed and the streams are closed before any file
			// is swapped, and any close error it records in M stops the swap.
			C();

			// Updates and deletes write to a separate output, which then replaces the input file,
			// and the output path is removed afterwards. A recorded error is thrown first.
			if (_updCriteria != PII.QC.Insert)
			{
				if (M != null)
				{
					throw M;
				}
				String inputStreamUri  = gpv.jE("InputStreamURI");
				String outputStreamUri = gpv.jE("OutputStreamURI");
				ShP.ht(inputStreamUri);
				ShP.K(outputStreamUri, inputStreamUri);

				if (ShP.cQ(outputStreamUri))
				{
					ShP.ht(outputStreamUri);
				}
			}
		}


		/// <summary>
		/// Any exception while opening, seeking or reading yields 0, which m treats like a line
		/// break; the handle is closed in every case and close errors are ignored.
		/// </summary>
		private byte ReadLastByte(String filepath)
		{
			IIC   raf = null;
			var tbuth = new byte[1];
			try
			{
				raf = new IIC(filepath, "r");
				raf.sX(raf.W() - 1);
				raf.sY(tbuth);
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				if (raf != null)
				{
					try
					{
						raf.D();
					}
					// ReSharper disable once EmptyGeneralCatchClause
					catch (Exception)
					{
						// ignore
					}
				}
			}

			return tbuth[0];
		}


		/// <summary>
		/// A null list becomes an empty one, so _columns is never null after Prepare.
		/// </summary>
		private void SetColumns(eKe<string>       cols)
		{
			if (cols == null)
			{
				cols = new eKe<String>();
			}

			_columns = cols;
		}


		private void CheckStreams()
		{
			if (gpu == null)
			{
				throw new SFC("300",
				                             "You need to call initializeStreams first.");
			}
		}


		/// <summary>
		/// The output close is still attempted when flushing or closing the input failed, so the
		/// output handle is released; M keeps the earliest error.
		/// </summary>
		public void C()
		{
			Exception err = null;

			try
			{
				if ((encoder) != null)
				{
					encoder.iiL();
				}

				if ((gpt) != null)
				{
					gpt.Ya();
				}
			}
			catch (Exception e)
			{
				err = e;
				// A flush or input close error is kept in M, so J() does not replace the input.
				M = new SFC("300", ShP.YR(e));
			}

			try
			{
				if ((gpu) != null)
				{
					gpu.Ya();
				}
			}
			catch (Exception e)
			{
				err = e;
				// An output close error is kept in M too, unless an earlier error is already there.
				if (M == null)
				{
					M = new SFC("300", ShP.YR(e));
				}
			}
		}




		/// <summary>
		/// Fields go into _columnNames while the header row is pending and into _rowValues
		/// afterwards. With GenerateKey, the first field of a row is preceded by "RowNumber" in the
		/// header or by the current _rowNumber in data, so the first data row gets "1".
		/// </summary>
		public void cN(String uname)
		{
			var nets = _headerRow ? _columnNames : _rowValues;
			if (_hdr_gen && _newRow)
			{
				nets.Add(_headerRow ? "RowNumber" : string.Concat(_rowNumber));
				_newRow = false;
			}

			nets.Add(uname);
		}


		/// <summary>
		/// Without a header row, the first row's values name the columns: with GenerateKey and two
		/// fields, "1","a","b" gives Col0, Col1 and Col2, and that row is then written as data.
		/// With a header row, the first call writes the header and returns.
		/// </summary>
		public void aM()
		{
			_newRow = true;
			if (_firstRow && !_headerRow)
			{
				for (var id = 0; id < _rowValues.Gs(); id++)
				{
					_columnNames.Add("Col" + id);
				}

				_firstRow = false;
			}

			if (_firstRow)
			{
				WriteHeaderRow();
				return;
			}

			var mvoeu = _hdr_gen ? 1 : 0;
			_rowNumber++;
			// Resolved only once: the index found on the first data row is kept for later rows,
			// and column 0 is used when no header name matches _filterExpr.
			if (_iidx == -1)
			{
				for (var l = 0; l < _columnNames.Gs(); l++)
				{
					if (ShP.yW(_columnNames.GL(l), _filterExpr))
					{
						_iidx = l;
						break;
					}
				}

				_iidx = ((_iidx == -1) ? 0 : _iidx);
			}

			var pki = PII.QY.F().K(_updCriteria).b(mvoeu).A(_iidx).n(_rowValues).H(_columns);
			// Example: with key column id at index 0, row "7","Bob" and replacement map {"7":
			// {"name": "Ann"}}, the criteria get id=7 and name=Ann; columns without a replacement
			// keep their read value.
			if (_updateValues != null)
			{
				for (var l = 0; l < _columnNames.Gs(); l++)
				{
					var      colname     = _columnNames.GL(l);
					var      isSet        = false;
					var      tnamej = _rowValues.GL(_iidx).ToLower();
					if (_updateValues.ContainsKey(tnamej))
					{
						var km = _updateValues.P(tnamej);
						if (km.ContainsKey(colname.ToLower()))
						{
							pki.r(colname, km.P(colname.ToLower()));
							isSet = true;
						}
					}

					if (!(isSet))
					{
						pki.r(colname, _rowValues.GL(l));
					}
				}
			}


			_rowValues.Clear();
			try
			{
				// An SFC from the encoder is stored in M instead of stopping the loop, so the
				// remaining rows are still processed and the error surfaces at the end.
				encoder.ivX(pki.l());
			}
			catch (SFC re)
			{
				M = re;
			}
		}


		/// <summary>
		/// Both flags are cleared first so every later row is treated as data; the header goes
		/// through EncodeRow as an implicit insert with one null value per column name.
		/// </summary>
		private void WriteHeaderRow()
		{
			_headerRow = _firstRow = false;

			try
			{
				foreach (String column in _columnNames)
				{
					_rowValues.Add(null);
				}

				EncodeRow(_columnNames, _rowValues, true, _hdr_gen ? 1 : 0);
				_rowValues.Clear();
			}
			catch (SFC re)
			{
				M = re;
			}
		}


		/// <summary>
		/// Must be set before the first Prepare, because the fixed-length encoder receives it only
		/// when it is created.
		/// </summary>
		public void W(int[] matrix)
		{
			_cmatrix = matrix;
		}


		public void S(CWh cao)
		{
			gqf = cao;
		}

		private bool _headerRow = false;
		private bool _firstRow        = true;
		private readonly eKe<String>       _columnNames      = new eKe<String>();
		private readonly eKe<String>       _rowValues    = new eKe<String>();
		private int                      _iidx         = -1;
		private bool               _hdr_gen      = false;
		private bool               _newRow         = true;
		private int                      _rowNumber       = 1;
		private bool                       _fix         = false;
	}

}
