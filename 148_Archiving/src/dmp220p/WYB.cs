/*
 * Serves the output parameters of a stored procedure call, read after the call's own results. The
 * first request for column metadata or a named value runs EnsureOutputParameters once. It steps
 * past any remaining results with Cz. FetchOutputParameters then issues a separate SELECT of one
 * @-variable per output parameter, keeps that result in outResult and maps its columns in
 * outColumns. Parameters must be given through v before that first request, since the column list
 * is built only once.
 */
using System;

namespace dmp220p
{
	 internal class WYB : WFg, Kh
	 {
		 private Yd outResult;
		 private lag outColumns; // column information

		 private lmV procedureParameters;

		 public WYB(WFF a, WFa c) : base(a, c)
		 {
		 }

		 public override bool uS()
		 {
			 bool result = true;
			 return result;
		 }

		 /// <summary>
		 /// Stores the parameter list; only entries whose c() is 1 or 2 are read back later.
		 /// </summary>
		 public void v(lmV value)
		 {
			 this.procedureParameters = value;
		 }

		 /// <summary>
		 /// Retrieves output parameter from result set.
		 /// </summary>
		 /// <param name="userParams"> </param>
		 private Yd FetchOutputParameters(lmV userParams)
		 {
			 Yd result = null;
			 if (userParams != null)
			 {
				 bool first = true;
				 bool haveOutputParam = false;
				 htg selectStmt = new htg("SELECT ");

				 using (lKK<lma> paramsIterator = userParams.j())
				 {
					 while (paramsIterator.MoveNext())
					 {
						 lma paramInfo = paramsIterator.Current;
						 // Example: for parameters a (c() 1), b (c() 0) and c (c() 2) the loop
						 // builds "SELECT @a AS a,@c AS c;", naming each column after its
						 // parameter so hF can find it by name.
						 if (paramInfo.c() == 1 || paramInfo.c() == 2)
						 {
							 haveOutputParam = true;

							 if (!first)
							 {
								 selectStmt.It(",");
							 }
							 else
							 {
								 first = false;
							 }
							 selectStmt.It("@");
							 selectStmt.It(paramInfo.H());
							 selectStmt.It(" AS ");
							 selectStmt.It(paramInfo.H());
						 }
					 }
				 }
				 selectStmt.It(";");

				 // With no matching parameter no query runs and null is returned, which leaves
				 // outColumns empty.
				 if (haveOutputParam)
				 {
					 WFV log = base.r.w();
					 WFz statement = cvs;

					 if (log != null)
					 {
						 log.ha(PvP.j, "MySQLQuerySPResult", "Retrieve Stored Procedure Out Parameters");
					 }

					 // The SELECT runs through a fresh WFr on the same statement cvs, and the
					 // filled WFg becomes the result.
					 WFg outQuery = new WFg(null, base.r);
					 WFr executor = new WFr();
					 executor.y(statement, selectStmt.ToString(), log);
					 executor.w(outQuery);
					 result = outQuery;
				 }
			 }
			 return result;
		 }

		 public lmd[] ul()
		 {
			 lmd[] columns;
			 // Returns null unless P() holds; otherwise the one-time fetch runs first.
			 if (P())
			 {
				 EnsureOutputParameters();
				 columns = outColumns.R();
			 }
			 else
			 {
				 columns = null;
			 }
			 return columns;
		 }

		 public object hF(string name, int type)
		 {
			 EnsureOutputParameters();
			 int index = outColumns.c(name);
			 object value;
			 // An unknown name gives -1 from c and yields null instead of an error.
			 if (index > -1)
			 {
				 value = outResult.lQ(index, type);
			 }
			 else
			 {
				 value = null;
			 }
			 return value;
		 }

		 public object Wz(int index)
		 {
			 object value = null;
			 return value;
		 }

		 protected internal override bool ed()
		 {
			 bool result;
			 WO();
			 result = true;
			 return result;
		 }

		 protected internal override bool er()
		 {
			 bool result = true;
			 return result;
		 }

		 /// <summary>
		 /// Reads the parameter description contained in the packet.
		 /// </summary>
		 /// <param name="packetData"> packet bytes </param>
		 /// <returns> false </returns>
		 /// <exception cref="Exception"> </exception>
		 protected internal override bool dN(byte[] packetData)
		 {
			 // Read Parameters
			 WVS reader = WFd.P(new WBN(packetData), cvs.L(), cvs.n());
			 // cvz, N and the optional trailing value are read from the reader in this order, so
			 // the sequence must match the packet layout.
			 cvz = reader.y((short)8);
			 this.N = reader.R();

			 // Read additional optional fields if present
			 int l = reader.G();
			 if (l > 0)
			 {
				 cvv = l;
			 }
			 else
			 {
				 cvv = null;
			 }

			 cvw = true;

			 return false;
		 }

		 private void EnsureOutputParameters()
		 {
			 // Retrieve out parameters
			 if (outColumns == null)
			 {
				 // Assigned before fetching; a failure clears it again so the fetch can be
				 // tried again.
				 outColumns = new lag();

				 try
				 {
					 // Each Cz call steps to the next pending result, and the empty loop drains
					 // them all so the SELECT is issued only after the call's own results.
					 do
					 {
					 }
					 while (this.Cz());

					 outResult = FetchOutputParameters(procedureParameters);
					 if (outResult != null && outResult.WO())
					 {
						 lNK[] columns = outResult.WN();
						 for (int l = 0; l < columns.Length; l++)
						 {
							 lNK paramInfo = columns[l];
							 // One lmd per result column, with position l and type data copied
							 // from that column's lNK getters.
							 outColumns.k(new lmd(l, "", null, null, null, paramInfo.n(), 4, paramInfo.H(), paramInfo.G(), paramInfo.L(), paramInfo.o(), false, true, paramInfo.v(), null, null));
						 }
					 }
				 }
				 catch (Exception)
				 {
					 outColumns = null;
					 outResult = null;
					 throw;
				 }
			 }
		 }
	 }
}
