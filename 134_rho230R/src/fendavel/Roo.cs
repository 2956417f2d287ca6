/*
 * Runs a query through a base Ukq processor and copies its status and collections into a Roc. It
 * then passes the statement's table and items, with a schema fetched through QJ, to an Rcn
 * builder. When the UseSQLFiltering setting is on, the status is raised to Full.
 */
using System;
using fendavel;
namespace fendavel
{
	internal class Roo :UkY
	{
		private Dt connection;

		public UkJ JN(JW query)
		{
			kEk statement = query.gg();
			Ukq baseProcessor = new Ukq();
			baseProcessor.FX(connection);
			Ukc baseResult = (Ukc)baseProcessor.JN(query);
			Roc result = new Roc();
			result.w(baseResult.JS());
			result.n(baseResult.JK());
			result.a(baseResult.Jr());
			result.C(baseResult.Jt());
			ktE table = statement.O().v();
			// The schema starts as null and is fetched at most once, by whichever of the two
			// branches below runs first.
			xD schema = null;
			Rcn builder = new Rcn();
			builder.H(connection);
			builder.f(result);
			Rhv filters = new Rhv();
			bool matchesKind = statement.O().C() == kUE.Select;
			if (matchesKind)
			{
				bool noSchema = schema == null;
				if (noSchema)
				{
					schema = QJ(table);
				}
				builder.T(table, null, schema, filters);
			}
			bool hasItems = statement.O().n().oh();
			if (hasItems)
			{
				bool noSchema = schema == null;
				if (noSchema)
				{
					schema = QJ(table);
				}
				UxB<UZk> items = statement.O().v().AW();
				for (int index = 0; index < items.Y(); index++)
				{
					builder.t(items.B(index).C(), false, null, schema, filters, null, false);
				}
			}
			// This runs last, so Full overrides whatever status the copied base result carried.
			bool useSqlFiltering = connection.MZ("UseSQLFiltering", false);
			if (useSqlFiltering)
			{
				result.w(kRx.Full);
			}
			UkJ filterResult = result;
			return filterResult;
		}

		private xD QJ(ktE table)
		{
			try
			{
				// The schema is looked up by the table's i() value in lowercase; any failure is
				// rethrown as fh, with text from Rfc.j.
				kJB<string, xD> schemas = connection.Xo((UxW)table);
				return schemas.w(table.i().ToLower());
			}
			catch (System.Exception ex)
			{
				throw new fh("Get table schema failed, " + Rfc.j(ex));
			}
		}

		public UkJ Jy(kEk statement)
		{
			Roc result = new Roc();
			result.w(kRx.Full);
			UkJ filterResult = result;
			return filterResult;
		}

		public qB FS()
		{
			qB result = connection;
			return result;
		}

		public void FX(qB value)
		{
			connection = (Dt)value;
		}
	}
}
