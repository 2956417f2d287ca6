/*
 * Assembles one insert command for a whole batch. The first Kx call opens the command with the
 * collection name and an open "documents" array. Each Kx call then appends one document built from
 * the statement's columns and their literal or bound values, and uF closes the array, sends the
 * command and turns the write-error rows of the response into per-statement counts and exceptions.
 * If any column name contains the separator a.N, each document is first built as a vsD tree and
 * written afterwards; otherwise values go straight into the writer w. State in w, drl and
 * columnTypes carries from one call to the next.
 */
using System;

namespace dgp230B
{
	// Builds a native insert command from batched statements.
	internal sealed  class vHG  : vMZ  , DQ  
	{
		// Data types of the inserted columns.
		//
		private int[] columnTypes;

		// Write error section of the response.
		private static readonly vRT WriteErrorSection;

		// _id field, used when a generated _id is added.
		private static readonly PTG idField;

		// Column definition of the _id field.
		private static readonly PTu idTemplate;

		// True if the statement has its own _id column.
		private bool hasIdColumn = false;

		// True if the documents can be written directly; nested column names
		// need a document tree instead.
		private bool isFlatDocument = true;

		static vHG()
		{
			WriteErrorSection = vRT.G(new PcF("$cmd.writeErrors"));

			idField = new PLX("_id");

			idTemplate = new PTu(new jWj("_id", 16, 2000));
			idField.G(idTemplate);
		}

		public vHG(MH connection, vHR command)
			:base(connection, command)
		{
		}

        public void KV(Hk commandParser, Pcu parameterReader)
        {
            this.Kx(commandParser, parameterReader, null);
        }

        public void Kx(Hk commandParser, Pcu parameterReader, jPW primaryKey)
        {
            // Build the initial document once.
            if (null == this.w)
            {
                this.hasIdColumn = false;
                this.isFlatDocument = true;

                this.drk = vNW.c(parameterReader.ff().AY(), this.a);
                this.k = parameterReader.ff().AY();
                this.columnTypes = new int[parameterReader.ff().Al().m()];
                parameterReader.ff().TN(new vNI(this.Q, this.a.dsr, parameterReader.ff().G()));

                int paramIndex = 0;
                while (paramIndex < parameterReader.ff().Al().m())
                {
                    PTG columnDetail = parameterReader.ff().Al().f(paramIndex);
                    if (Ga.uQ("_id", columnDetail.U()))
                    {
                        this.hasIdColumn = true;
                    }

                    // One column name containing the separator a.N is enough to switch every
                    // document of the batch to tree mode.
                    if (columnDetail.U().IndexOf(this.a.N) >= 0)
                    {
                        this.isFlatDocument = false;
                    }

                    this.columnTypes[paramIndex] = vRs.b(columnDetail.W().J());

                    paramIndex++;
                }

                // The header is written once: "insert" with the collection name, then the
                // "documents" array, which stays open until uF closes it.
                this.w = new vsH(this);
                this.w.L();
                this.w.c("insert", 2);
                this.w.W(parameterReader.ff().G());
                this.w.v();
                this.w.c("documents", 4);
            }

            vsD temp = null;

            // Each document is an object element named by its batch index drl, so successive
            // statements become "0", "1" and so on.
            if (this.isFlatDocument)
            {
                // Wrapper object
                this.w.c("" + this.drl, 3);
            }
            else
            {
                temp = new vsD();
                temp.dpm = "" + this.drl;
                temp.dpo = 3;
            }

            // Add a generated _id when requested and the statement has none.
            if (this.a.dsu && !this.hasIdColumn)
            {
                if (this.isFlatDocument)
                {
                    this.w.c("_id", 7);
                    this.w.W(vNW.q());
                    this.w.v();
                }
                else
                {
                    this.ResolveIdValue(temp, idField, vNW.q(), 7);
                }
            }

            // primaryKeyIndex advances only for columns without a literal, so the n-th such column
            // takes entry n of primaryKey; a literal that is a parameter marker or PNu.W() leaves
            // val null without advancing it.
            int primaryKeyIndex = 0;

            // Values
            int paramIndex2 = 0;
            while (paramIndex2 < parameterReader.ff().Al().m())
            {
                Object val = null;
                PTG columnDetail = parameterReader.ff().Al().f(paramIndex2);
                if (columnDetail.sN().sK())
                {
                    PNu value = columnDetail.sN().su();
                    if (!(value.o() == PNO.Parameter || (object)value == (object)PNu.W()))
                    {
                        val = value.b();
                    }
                }
                else if (null != primaryKey)
                {
                    jWZ param = primaryKey.f(primaryKeyIndex);
                    if (null != param)
                    {
                        val = param.o();
                    }
                    primaryKeyIndex++;
                }

                // Null values always use type 10, whatever the column's declared type.
                int xspType = (val == null) ? 10 : this.columnTypes[paramIndex2];
                if (this.isFlatDocument)
                {
                    this.w.c(columnDetail.U(), xspType);
                    this.w.W(val);
                    this.w.v();
                }
                else
                {
                    this.ResolveIdValue(temp, columnDetail, val, xspType);
                }

                paramIndex2++;
            }

            if (this.isFlatDocument)
            {
                this.w.v();
            }
            else
            {
                // The finished tree is written into w in one piece, taking the place of the
                // closing v() used in flat mode.
                vRs.b(temp, this.w);
            }

            this.drl++;
        }

        public int[] uF()
        {
            // uF needs a prior Kx call, since w is created there; the database must be selected
            // first, and a yR failure becomes a missing-database error.
            try
            {
                this.r.S(this.drk);
            }
            catch (yR)
            {
                throw vTO.G("executeQuery", "The database '{0}' doesn't exist.", new object[] { this.drk });
            }

            // Stream completion
            this.w.v();
            if (this.a.dsw)
            {
                this.w.c("ordered", 8);
                this.w.W("false");
                this.w.v();
            }

            this.w.S();

            vNL nativeQuery = new vNL(this.drk, vTM.u, this.a.dss);
            nativeQuery.o = -1;
            nativeQuery.O = this.w;
            nativeQuery.C = new byte[0];

            // Write errors come back as index, code and errmsg rows read from the $cmd.writeErrors
            // section of the response.
            vRL command3 = vRL.m(Pcu.L("SELECT index, code, errmsg FROM [$cmd.writeErrors]").X(), this.a);
            vNR responseHandler = new vNF(this.a, WriteErrorSection.C, command3.G, command3.x);

            vNT queryProcessor = new vNT(this.r, nativeQuery, responseHandler);

            Psk<vPy> commands = new Psk<vPy>();

            // commands is handed to vcR.p before the network call and read again by vcR.k once Yj
            // returns.
            vcR.p(this.r, queryProcessor, commands);

            // Network call
            queryProcessor.Yj();

            // Build out the update counts array and per-element failures.
            this.drm = new int[this.drl];
            // Both arrays have one slot per document appended by Kx, so slot i belongs to batch
            // statement i.
            this.M = new System.Exception[this.drl];
            vcR.k(this.drm, this.M, commands);

            return this.drm;
        }

        private void ResolveIdValue(vsD target, PTG field, object val, int subtype)
        {
            // A one-entry mapping with the column name as both name and alias lets vNj.S store the
            // converted value in target under that name; tree mode uses it for every column, not
            // only _id.
            String[] names = new String[1]{field.U()};
            String[] aliases = new String[1]{field.U()};
            vNy nameMappings = vNy.X(names, aliases, ",", this.a.N[0]);

            Object strValue = vRs.b(val, subtype, false);

            vNj.S(nameMappings, target, subtype, strValue);
        }
	}
}
