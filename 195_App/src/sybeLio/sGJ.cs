namespace sybeLio
{
	/// <summary>
	/// Logic for handling Transaction queries for the ODBC Driver for Couchbase.
	/// </summary>
	internal class sGJ : sGF, JK
	{
		/// <summary>
		/// The command name.
		/// </summary>
		/// <returns>The command name.</returns>
		public string jk()
		{
			// Both command handlers return an empty command name.
			string commandName = "";

			return commandName;
		}

		/// <summary>
		/// Checks the verb of the command so the correct transaction logic can be executed.
		/// </summary>
		/// <param name="command">The command.</param>
		public void Ep(lbI command)
		{
			this.U(command);

			sqU transaction = this.V();

			string verb = command.cb("Verb");

			if (YK.PY(verb, "GetAutoCommit"))
			{
				// With no transaction object, auto-commit is reported as on.
				bool isAutoCommit = transaction == null || transaction.r();

				command.bj("AutoCommit", isAutoCommit ? "true" : "false");
				command.nb();
			}
			else if (YK.PY(verb, "SetAutoCommit"))
			{
				// Verbs other than GetAutoCommit are silently ignored when there is no
				// transaction. Only an unknown verb throws.
				if (transaction != null)
				{
					bool autoCommitStatusToBeSet = YK.PL(command.cb("AutoCommit"), false);
					transaction.q(command, o, autoCommitStatusToBeSet);
				}
			}
			else if (YK.PY(verb, "SetIsolationLevel"))
			{
				/*
				 * The isolation level is left unchanged.
				 */
			}
			else if (YK.PY(verb, "Begin"))
			{
				if (transaction != null)
				{
					transaction.q(command, o);
				}
			}
			else if (YK.PY(verb, "Commit"))
			{
				if (transaction != null)
				{
					transaction.M(command, o);
				}
			}
			else if (YK.PY(verb, "Rollback"))
			{
				if (transaction != null)
				{
					transaction.d(command, o);
				}
			}
			else
			{
				throw new Na("Couchbase", "Unsupported transaction verb: " + verb);
			}
		}
	}
}
