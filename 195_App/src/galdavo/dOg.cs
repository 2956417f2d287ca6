/*
 * Dispatches the transaction verb from the "Verb" tool value to the dcq returned by c().
 * GetAutoCommit reports true when there is no dcq or its u() holds. SetAutoCommit, Begin, Commit
 * and Rollback call e, P, B and T, but only when a dcq exists. SetIsolationLevel does nothing, and
 * any other verb raises an Fm.
 */
namespace galdavo
{
    // Implements transaction verbs
    internal class dOg : dOu, SP
	{
		public string mq()
		{
			string result = "";
			return result;
		}

		public void rs(ISW tools)
		{
			X(tools);

            dcq tx = c();
            string verb = tools.yU("Verb");

            bool res;
            bool ok = (xF.No(verb, "GetAutoCommit"));
            if (ok)
            {
                res = ((tx == null) || (tx.u() == true));
				tools.xl("AutoCommit", res ? "true" : "false");
                tools.ss();

                return;
            }

            ok = (xF.No(verb, "SetAutoCommit"));
            if (ok)
            {
				ok = (tx != null);
				if (ok)
				{
					// Passes false to xF.NV as the fallback for the AutoCommit value.
					bool settedAutoCommit = xF.NV(tools.yU("AutoCommit"), false);
					tx.e(tools, dco, settedAutoCommit);
				}

                return;
            }

            ok = (xF.No(verb, "SetIsolationLevel"));
            if (ok)
            {
                return;
            }

            ok = (xF.No(verb, "Begin"));
            if (ok)
            {
				ok = (tx != null);
				if (ok)
				{
					tx.P(tools, dco);
				}

				return;
            }

            ok = (xF.No(verb, "Commit"));
            if (ok)
            {
				ok = (tx != null);
				if (ok)
				{
					tx.B(tools, dco);
				}

				return;
            }

            ok = (xF.No(verb, "Rollback"));
            if (ok)
            {
				ok = (tx != null);
				if (ok)
				{
					tx.T(tools, dco);
				}

				return;
            }

			throw new Fm("Couchbase", "Unsupported transaction verb: " + verb);
		}
	}
}
