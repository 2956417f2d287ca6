/*
 * Fetches one batch result over HTTP and writes its CSV rows to the output. HM builds the result
 * URL from the jobid, batchid and resultid inputs, sends the session in the X-SFDC-Session header
 * and hands the downloaded text to ReadResults. ReadResults sets one attribute per column on agn
 * and emits each row with dk.
 */
using System;
using fjX = rfo.jdbc.fjX;
using fRY = rfo.jdbc.fRY;
using fYC = rfo.jdbc.fYC;
using gv = rfo.jdbc.gv;
using fLN = rfo.jdbc.fLN;
using Xki = rfo.jdbc.Xki<string>;
using Xki1 = rfo.jdbc.Xki<rfo.jdbc.fYC>;
using Xki2 = rfo.jdbc.Xki<string[]>;
using rfo;


namespace rfo200D
{
	internal class WSA : WtN, jM
	{
		public void HM(fRY input)
		{
			this.agn = input;
			this.Q(input);
			string jobId = this.agn.eq("jobid");
			string batchId = this.agn.eq("batchid");
			string resultId = this.agn.eq("resultid");
			WX request = new WX(input.dH());
			request.iB(WtN.F(this.csn) + jobId + "/batch/" + batchId + "/result/" + resultId);
			request.aK("application/xml; charset=UTF-8");
			request.n("X-SFDC-Session", this.h);
			fL connection = new fL(request);
			try
			{
				this.ReadResults(new fz().W(connection));
			}
			finally
			{
				// The connection is closed in finally, so it is released even when reading or
				// parsing throws.
				connection.l();
			}
		}

		private void ReadResults(string content)
		{
			if (Dz.Z(content, "", true) == true)
			{
					throw WSj.X("500", "Only batches created with content type CSV can be queried from this stored procedure.");
			}

			kh reader = new kh(content, ",", "\n", true);
			fLN rows = reader.n(0, -1);
			fLN columns = reader.v();
			if (rows != null && rows.L() >= reader.E())
			{
				// The loop starts at 1, so the first parsed row is skipped; with three parsed rows
				// only two are emitted.
				for (int row = 1; row < rows.L(); row++)
				{
					for (int column = 0; column < columns.L(); column++)
					{
						fLN values = (fLN)rows.F(row);
						this.agn.Mr((string)columns.F(column), (string)values.F(column));
					}

					// Only the last emitted row carries nextpage as rows@next, and only when that
					// value mentions Results or Batches.
					if (row == rows.L() - 1)
					{
						string nextPage = this.agn.eq("nextpage");
						if (Dz.CT(nextPage) == false && (nextPage.Contains("Results") || nextPage.Contains("Batches")))
						{
							this.agn.Mr("rows@next", nextPage);
						}
					}

					this.agn.dk();
				}
			}
		}

		public string HP()
		{
			string result = null;
			return result;
		}
	}
}
