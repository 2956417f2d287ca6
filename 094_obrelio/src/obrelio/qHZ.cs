/*
 * Handles function listing and formatting by passing both calls straight to the qNG instance it
 * holds.
 */
using obrelio;
using System;

namespace obrelio
{
    class qHZ : Ns
    {

		qNG formatter = new qNG();

		public override qMH<String> Ru()
		{
			qMH<String> functions = formatter.Ru();
			return functions;
		}

		public override String CC(String name, KE query)
		{
			String value = formatter.CC(name, query);
			return value;
		}

	}
}
