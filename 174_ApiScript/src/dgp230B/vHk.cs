/*
 * Assembles one delete command for a batch. The first Kx call opens it with the collection name
 * and a "deletes" array. Each Kx call appends an element, named by its batch index, that holds
 * what L writes for the statement plus a limit. uF then closes the array, sends the command and
 * sizes the results by the number of elements.
 */
using System;

namespace dgp230B
{
	// Builds a native delete command from batched statements.
	internal sealed  class vHk  : vMZ  , DQ , vsL
	{
		public vHk(MH connection, vHR command)
			:base(connection, command)
		{
		}

        public void KV(Hk commandParser, Pcu parameterReader)
        {
            this.Kx(commandParser, parameterReader, null);
        }

        public void Kx(Hk commandParser, Pcu parameterReader, jPW primaryKey)
		{
			if (null == this.w)
			{
                this.drk = vNW.c(parameterReader.fM().AY(), this.a);
                this.w = new vsH(this);
				this.w.L();
				this.w.c("delete", 2);
				this.w.W(parameterReader.fM().AY().D());
				this.w.v();
				this.w.c("deletes", 4);
				parameterReader.fM().TN(new vNI(this.Q, this.a.dsr, parameterReader.fM().G()));
            }

            // Every batch statement adds an element to the query.
            this.w.c("" + this.drl, 3);

            this.L(parameterReader.fM(), primaryKey);

            // Limit 1 deletes at most one document, 0 deletes all matches.
            this.w.c("limit", 1);
            if (this.a.dsx)
            {
                this.w.W("1");
            }
            else
            {
                this.w.W("0");
            }

            this.w.v();

            // The first v() closes limit; the second closes the element opened with the batch
            // index.
            this.w.v();

            this.drl++;
		}

		public int[] uF()
		{
			try
			{
				this.r.S(this.drk);
			}
			catch (yR)
			{
				throw vTO.G("executeQuery", "The database '{0}' doesn't exist.", new object[] { this.drk });
			}

			this.w.v();

			// Execute query
			this.w.S();

			vNL nativeQuery = new vNL(this.drk, vTM.u, this.a.dss);
			nativeQuery.o = -1;
			nativeQuery.O = this.w;
			nativeQuery.C = new byte[0];

			vNR responseHandler = new vNQ(this.a, vNy.Tj(vMv.S, vMv.S));

			vNT queryProcessor = new vNT(this.r, nativeQuery, responseHandler);

			queryProcessor.YC();
			queryProcessor.Yj();

            this.drm = new int[this.drl];
            this.M = new System.Exception[this.drl];
            // No command list is collected on this path, so vcR.k receives null.
            vcR.k(this.drm, this.M, null);
            return this.drm;
		}
	}
}
