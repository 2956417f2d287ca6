/*
 * Builds fNz as the select builder, passing it the table info loaded into i. If loading throws
 * oEj, i keeps its previous value, which is null on first use. lp reports no criteria as
 * supported. Bi returns a QVz for Attachments.MessageId and for Id on tables whose info has
 * other:hasEmails "true", and null otherwise.
 */
using dlo220N;

namespace dlo220N
{
	internal class fYS : fML
	{
		internal Qoo i;

		protected internal override fMf YU(ozE schema, xkE table)
		{
			try {
				i = oRR.y(eae, table.P(), true);
			} catch (oEj) {}
			fNz select = new fNz(table, schema);
			select.P(i);
			fMf result = select;
			return result;
		}

		protected internal override bool lp(xkc criteria)
		{
			bool supported = false;
			return supported;
		}

		protected internal override object Bi(string tableName, string columnName)
		{
			object result;
			if (oLz.Tv(tableName, "Attachments") && oLz.Tv(columnName, "MessageId")) {
				result = new QVz(QVz.GS.i, -1);
			} else if (i != null && oLz.Tv(i.fd("other:hasEmails"), "true") && oLz.Tv(columnName, "Id")) {
				result = new QVz(QVz.GS.i, -1);
			} else {
				result = null;
			}
			return result;
		}
	}
}
