/*
 * Turns a vRk query's JSON text into command bytes by parsing it into a vsD and writing it through
 * vHs. Yu places the parsed document inside a larger command, and Yw returns the document alone.
 * Both return vMW.a when the query is not a vRk or parsing fails, logging the failure when log is
 * set.
 */
namespace dgp230B
{
	using System;

	internal sealed class vMD : vMW
	{
		private vRv query;
		private readonly vHc log;

		public vMD(MH connection, vTL statement, vHc log, vRv query) : base(connection, statement, new vkk())
		{
			this.log = log;
			this.query = query;
		}

		protected internal override byte[] Yu()
		{
			if (!(this.query is vRk))
			{
				return vMW.a;
			}
			vRk jsonQuery = (vRk)this.query;
			vsD document = null;
			try
			{
				document = vsD.y(jsonQuery.b());
			}
			catch (System.Exception ex)
			{
				if (log != null)
				{
					string message = vTO.o("Unable to parse the json input, {0}, {1}.", new object[] { jsonQuery.b(), Ga.Ld(ex) });
					log.TH(message, 0);
				}
			}
			// A throw in vsD.y leaves document null, so every failed parse ends here, logged or
			// not.
			if (document == null)
			{
				return vMW.a;
			}
			vsH writer = new vsH(null);
			writer.L();
			vHs documentWriter;
			// When S.k compares at or above vTZ.Y, a find element takes its name from the query's
			// first U() entry and the document goes under filter, followed by U's output;
			// otherwise it goes under $query.
			if (S.k.m(vTZ.Y) >= 0)
			{
				writer.c("find", 2);
				writer.W(jsonQuery.U().xg(0));
				writer.v();
				writer.c("filter", 3);
				documentWriter = new vHs(writer);
				documentWriter.gx(document);
				writer.v();
				U(writer);
			}
			else
			{
				writer.c("$query", 3);
				documentWriter = new vHs(writer);
				documentWriter.gx(document);
				writer.v();
			}
			if (!Ga.UG(S.K))
			{
				vMW.k(writer, S.K, S.C);
			}
			writer.S();
			return writer.J();
		}

		protected internal override byte[] Yw()
		{
			if (!(this.query is vRk))
			{
				return vMW.a;
			}
			vRk jsonQuery = (vRk)this.query;
			vsD document = null;
			try
			{
				document = vsD.y(jsonQuery.L());
			}
			catch (System.Exception ex)
			{
				if (log != null)
				{
					string message = vTO.o("Unable to parse the json input, {0}, {1}.", new object[] { jsonQuery.L(), Ga.Ld(ex) });
					log.TH(message, 0);
				}
			}
			if (document == null)
			{
				return vMW.a;
			}
			vHs documentWriter = new vHs();
			documentWriter.gx(document);
			return (byte[])documentWriter.Yr();
		}
	}
}
