using System;

using dmp200V;
using dmp200k;
using dmp200O;
using dmp200s;
using dmp200j;
using dmp200I;
using dmp200D;
using dmp200o;

namespace dmp200O
{
	/// <summary>
	/// Represents a batched command. The batched commands are accumulated
	/// so that they can be sent together.
	/// </summary>
	abstract class VVw
	{
		/// <summary>
		/// Executes batched command on the server.
		/// </summary>
		public abstract void kJ(OPZ ksr);

		/// <summary>
		/// Creates a new instance of the <tt>VVw</tt> object. 
		/// 
		/// </summary>
		public VVw(VVY cnx, OwM _rewriter)
		{
			this.h = cnx;
			this.k = _rewriter;
			
			// d collects the encoded bytes of every batched command in order.
			d = new VCF();

			X = 0;

			// Initialize errors
			errorIndexes = new Ohs<int>();
			errorExceptions = new Ohs<Exception>();
		}

		/// <summary>
		/// Returns a parent connection.
		/// 
		/// </summary>
		public VVY D()
		{
			VVY result = this.h;
			return result;
		}

		/// <summary>
		/// Returns a temporary stream for accumulating the command bytes.
		/// 
		/// </summary>
		public VCr M()
		{
			VCr result = d;
			return result;
		}

		/// <summary>
		/// Returns a parameters collection for the command.
		/// 
		/// </summary>
		public OPF I()
		{
			OPF result = g;
			return result;
		}

		/// <summary>
		/// Gets number of commands batched
		/// 
		/// </summary>
		public int A()
		{
			int result = X;
			return result;
		}

		/// <summary>
		/// Returns query re-writer which changed query for this command.
		/// </summary>
		public OwM v()
		{
			OwM result = this.k;
			return result;
		}

		//---- for error collection ---//
		/// <summary>
		/// Records an error
		/// </summary>
		/// <param name="index"></param>
		/// <param name="e"></param>
		public void l(int index, Exception e)
		{
			errorIndexes.Add(index);
			errorExceptions.Add(e);
		}

		/// <summary>
		/// Gets row index which has error related with this command.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int K(int index)
		{
			int rIndex = errorIndexes.Sh(index);
			return rIndex;
		}

		/// <summary>
		/// Returns an exception which stores an error.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public Exception D(int index)
		{
			Exception info = errorExceptions.Sh(index);
			return info;
		}

		//-- protected --//

		/// <summary>
		///  Parent connection object
		/// </summary>
		protected internal VVY h;

		/// <summary>
		///  Command object's parameters
		/// </summary>
		protected internal OPF g;

		/// <summary>
		/// Binary stream (increased chunk by chunk as the commands are batched)
		/// </summary>
		protected internal VCr d;

		/// <summary>
		/// Query re-writer
		/// </summary>
		protected internal OwM k;

		/// <summary>
		/// Number of commands batched in this instance
		/// </summary>
		protected internal int X;

		/// <summary>
		/// Holds index of errors
		/// </summary>
		private Ohs<int> errorIndexes;

		/// <summary>
		/// Holds Exception derived from errors
		/// </summary>
		private Ohs<Exception> errorExceptions;
	}

	//----------------------------------------------------//

	sealed class VVL : VVw
	{
		public VVL(VVY cnx, OwM _rewriter)
			: base(cnx, _rewriter)
		{
		}


		/// <exclude/>
		public override void kJ(OPZ ksr)
		{
			byte[] toSend;

			VCO cmdEncoding = this.h.s().c().dG();

			if (ksr != null && ksr.P() > 0)
			{
				// The parameters have to be encoded now that we know
				// the encoding of the network stream.
				Oes<OPU> enumerator = ksr.A();
				try
				{
					while (enumerator.MoveNext())
					{
						OPU param = enumerator.get_Current();

						// Only CY values are converted with the connection's settings before
						// encoding; other types go through unchanged.
						object v = param.H();
						if (v is CY)
						{
							CY stringValue = (CY)v;
							VhO connectionInfo = this.h.s().c();
							param.r(Vhd.M(stringValue, connectionInfo));
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}

				// g is created by H on the first parameterized call, which prepares the statement,
				// and is then reused for every later row.
				if (g == null)
				{
					// Prepare the parameters once and keep the reference for reuse
					// as the batch grows.
					g = this.h.H();
				}
				// Encode batch data prior to putting it into the buffer
				VCr temp = new VCF();
				VVM.N(temp, ((VVU)g).A(), ksr, cmdEncoding.O());
				// A single 0 byte is given to VVM.O together with the encoded row.
				toSend = VVM.O(temp.Jw(), (byte)0);
			}
			else
			{
				VCx temp = new VCx();
				VVr.s(this.h.G(), cmdEncoding, temp);
				toSend = temp.P(0);
			}

			d.LR(toSend);

			// X counts batched commands, whichever branch ran.
			X++;
		}
	}

	//----------------------------------------------------//

	sealed class VVj : VVw
	{
		public VVj(VVY cnx, OwM _rewriter)
			: base(cnx, _rewriter)
		{ 
		}


		/// <exclude/>
		public override void kJ(OPZ ksr)
		{
			// X is incremented before anything is appended, so a throw below still counts the
			// command.
			X++;

			if (ksr != null && ksr.P() != 0)
			{
				if (OLF.Insert != k.F())
				{
					appendStatement(ksr);
				}
				else
				{
					// Insert statement: rows are combined into one multi-row INSERT
					OQM dml = k.gr();

					// Column metadata is fetched once, from the first INSERT, and reused for the
					// whole batch.
					if (columns == null)
						columns = h.bh().an(dml.ew().G(), dml.ew().K(), dml.ew().T());

					// Fill buffer
					if (statement.E() == 0)
					{
						PU rqts = new PU(columns);

						statement.ou("INSERT INTO ");

						if (dml.ew().K() != null)
						{
							statement.ou("`").ou(dml.ew().K()).ou("`").ou(".");
						}

						statement.ou("`").ou(dml.ew().T()).ou("`").ou(" ");

						Oek<OeF> clPars = dml.eu();
						if (clPars != null && clPars.P() > 0)
						{
							statement.ou("(");

							literalFlags = new bool[clPars.P()];
							for (int i = 0; i < clPars.P(); i++)
							{
								OeF p = clPars.B(i);
								// Type 1 is rejected in both branches before any row is written.
								int type = rqts.X(p.B()).P();
								if (type == 1)
								{
									throw new Cg("MySqlBatchGroupSyncTextImpl"
										, "Unsupported data type:" + type);
								}
								literalFlags[i] = isLiteralType(type);

								statement.ou("`").ou(p.B()).ou("`");	// Quoted column name

								if (i < clPars.P() - 1)
								{
									statement.ou(",");
								}
							}

							statement.ou(")");
						}
						else
						{
							literalFlags = new bool[columns.Length];

							for (int i = 0; i < columns.Length; i++)
							{
								int type = columns[i].P();
								if (type == 1)
								{
									string msg = "Unsupported data type:" + type;
									throw new Cg("MySqlBatchGroupSyncTextImpl", msg);
								}
								literalFlags[i] = isLiteralType(type);
							}
						}

						statement.ou(" VALUES ");

						statement.ou("(");
						appendValues(statement, literalBuffer, literalFlags, ksr, dml);
						statement.ou(")");
					}
					else
					{
						// Trust driver generated command string are identical.
						statement.ou(",").ou("(");
						appendValues(statement, literalBuffer, literalFlags, ksr, dml);
						statement.ou(")");
					}
				}
			}
			else
			{
				// Without parameters the text from h.G is appended followed by a separator.
				statement.ou(this.h.G()).ou(";");
			}
		}

		private void appendStatement(OPZ ksr)
		{
			OeI settings;

			if (sqlWriter == null)
			{
				// The writer is created once and set with O(true), which keeps literals from being
				// quoted again.
				sqlWriter = Oej.W("MySQL");

				settings = sqlWriter.l();
				settings.O(true);		// do not add literal quote

				sqlWriter.qq(settings);
			}

			// Parameter values are applied to the rewriter before its statement is written out.
			Yw.P(this.k, ksr, ((wP)this.h.bh()).VJ());

			statement.ou(sqlWriter.qk(this.k.K())).ou(";");
		}

		/// <summary>
		/// Writes command out with a parameters
		/// </summary>
		/// <param name="outStr"></param>
		/// <param name="tempStr"> use for temporal conversion for non-character parameters</param>
		/// <param name="isLiteral">With values conversion literal</param>
		/// <param name="ksr"></param>
		/// <param name="inRows"></param>
		private void appendValues(IPL outStr, IPL tempStr, bool[] isLiteral, OPZ ksr, OQM inRows)
		{
			// Only the first row of the parsed statement is used as the template of value parts.
			Oek<Oer[]> rows = inRows.j();
			Oer[] parts = rows.B(0);

			// paramIndex advances only on parameter parts, while i also counts inline values, so
			// isLiteral is indexed by column.
			int paramIndex = 0;
			for (int i = 0; i < parts.Length; i++)
			{
				OLt part = (OLt)parts[i];
				if (part.gq()) // Value written in the statement
				{
					if (isLiteral[i])
					{
						//try to convert it as a literal
						string literalText = part.W();
						if (literalText != null)
						{
							// The shared buffer is reset for each value so that no text from an
							// earlier value remains.
							tempStr.I(0);
							OgL.I(tempStr, literalText);
							outStr.ou(tempStr.ToString());
						}
						else
						{
							outStr.ou("NULL");
						}
					}
					else
					{
						outStr.ou(part.W());
					}
				}
				else // Parameter
				{
					object o = ksr.B(paramIndex)
					.H();
					if (o != null)
					{
						string parameterStr;
						if (o is CY)
						{
							CY stringValue = (CY)o;
							VhO connectionInfo = this.h.s().c();
							parameterStr = Vhd.D(stringValue, connectionInfo);
						}
						else
						{
							parameterStr = ksr.B(paramIndex).E();
						}

						if (isLiteral[i] || o is string)
						{
							tempStr.I(0);
							OgL.I(tempStr, parameterStr);
							outStr.ou(tempStr.ToString());
						}
						else
						{
							outStr.ou(parameterStr);
						}
					}
					else
					{
						// A null parameter is written as SQL NULL without quotes.
						outStr.ou("NULL");
					}
					paramIndex++;
				}

				if (i < parts.Length - 1)
				{
					outStr.ou(",");
				}
			} //for all values in a row
		}

		private static bool isLiteralType(int objType)
		{
			bool result;

			int type = objType;

			switch (type)
			{
				// Only these type codes go through OgL.I; every other value is written as plain
				// text.
				case 5:
				case 6:
				case 16:
				case 17:
					result = true;
					break;
				default:
					result = false;
					break;
			}
			return result;
		}

		/**
		 * Returns a group sync SQL command for PreparedStatement
		 */
		public string Q()
		{
			string result = statement.ToString();
			return result;
		}

		private readonly IPL statement = new IPL();
		private OPV[] columns = null;
		private bool[] literalFlags = null;
		private Oej sqlWriter = null;
		private IPL literalBuffer = new IPL();
	}

}
