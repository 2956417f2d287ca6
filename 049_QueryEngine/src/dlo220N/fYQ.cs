/*
 * Runs an insert. fNz builds the target path from the table info, and select.h(hasEmails) supplies
 * the body: a raw MIME message when the table has emails, otherwise a JSON object of column
 * values. Each response row at "/json" reaches wT, which emits an @affectedrows row of 1 and then
 * a row carrying the response Id.
 */
using dlo220N;

namespace dlo220N
{
	internal class fYQ : fMh, oTk
	{
		public void Bi(oYh conn, xNc statement, fMY context)
		{
			Qoo tableInfo = oRR.y(conn, statement.a().P(), true);
			ozE schema = oRR.I(conn, statement.a().P());
			// Any non-empty other:hasEmails value counts, not just "true".
			bool hasEmails = !oLz.hN(tableInfo.fd("other:hasEmails"));

			fNz select = new fNz(statement.a(), schema);
			select.h(statement.W());
			select.P(tableInfo);
			select.I();
			oTp request = oRR.Gh(conn);
			fYx.c(conn, request);
			request.st(fYx.y());
			request.lI("https://www.googleapis.com/gmail/v1/" + select.b());
			request.sk("application/json; charset=UTF-8");
			request.c("text/*, image/gif, image/jpeg, *; q=.2, */*; q=.2");

			opf msg = new opf(context.G());
			msg.O(this);
			msg.L("/json");

			fMM interpreter = new fMM(request, msg);
			interpreter.y(select.h(hasEmails));
			interpreter.x(new fNY());
			interpreter.v();
		}

		public void Yi(QzN row, fMY context)
		{}

		public bool Aj(fMY context)
		{
			bool processed = false;
			return processed;
		}

		public void wT(Qjg output)
		{
			string id = output.Ml().gn("Id");
			output.iK("@affectedrows", "1");
			output.MC();
			output.iK("id", id);
			output.MC();
		}
	}
}
