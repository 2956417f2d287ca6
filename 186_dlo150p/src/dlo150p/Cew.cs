namespace dlo150p
{
	/// <summary>
	/// This command contains a try-catch structure to deal with handled exceptions
	/// </summary>
	internal sealed class Cew : Cot, CaP
	{
		/// <summary>
		/// Catch section
		/// </summary>
		private ObjectList catches;
		/// <summary>
		/// The tag of this command
		/// </summary>
		private Cxe node;
		/// <summary>
		/// finally section
		/// </summary>
		private CJr finallyCmd = null;

		/// <summary>
		/// Default constructor for the class
		/// </summary>
		/// <param name="pp">Tag where the next item object, also a command</param>
		public Cew(Cxe pp)
		{
			this.node = pp;
			this.catches = new ObjectList();
			// Attributes on rsb:try are rejected; only its child tags matter.
			if (pp.cpf != null && pp.cpf.t() != 0)
			{
				throw new Cad("rsb:try", "rsb:try should not have any attributes.", this.node);
			}
		}

		/// <summary>
		/// Executes the command
		/// </summary>
		/// <param name="cxt">The context where the command is going to be executed</param>
		public void jO(ChJ cxt)
		{
			cxt.D();

			// Fromconfig tag
			cxt.@is(this.node.B);

			// Catch and finally tags are registered through jU and are also among the children run
			// here.
			try
			{
				// Iterates over each command inside rsb:try and execute them all

				ObjectList cmdTree = this.node.w();
				ListEnumerator cmdItr = cmdTree.L();

				//This for iterates in each tag inside rsb:try
				for (; cmdItr.jW(); )
				{
					// Executes the instruction (tag)
					Cxe cmdNode = (Cxe)cmdItr.ji();
					Cot cmdObj = (Cot)cmdNode.N;

					if (cmdObj != null)
					{
						cmdObj.jO(cxt);
					}

				}//End of for

			}
			catch (CodedException aEx)
			{
				// framework-generated exception requires special handling
				this.HandleException(aEx, cxt);
			}
			catch (System.Exception eEx)
			{
				// Transform into a CodedException
				CodedException aexEx = new CodedException("system", CxP.p(eEx));
				// Non-script exceptions are wrapped with code "system" so the catches can match
				// them.
				this.HandleException(aexEx, cxt);
			}
			finally
			{
				// execute rsb:finally if present
				if (this.finallyCmd != null)
				{
					// will execute REGARDLESS of receiving an exception
					this.finallyCmd.jO(cxt);
				}
			}
		}

		/// <summary>
		/// This method is used to find a Catch section
		/// </summary>
		/// <param name="aerr">Exception</param>
		/// <param name="cxt">The context where the command is going to be executed</param>
		private void HandleException(CodedException aerr, ChJ cxt)
		{
			bool executed = false;
			// Find a matching catch, in order

			// For each catch command inside the rsb:try
			for (int i = 0; i < this.catches.t(); i++)
			{
				// Catches are tried in the order they were registered; the first one that reports
				// it handled the error stops the search.
				Cav cEAhandler = (Cav)this.catches.u(i);

				// First check if the catch can catch this exception
				cEAhandler.w(aerr);

				// (will never be null as general catches always default to system/rsb)
				cEAhandler.jO(cxt);	//Executes the catch command
				// This is an assignment: executed records whether this catch handled the error.
				if (executed = cEAhandler.p())
				{
					// forget exception has been handled
					break;
				}
			}

			// if none found (and executed), rethrow
			if (!executed)
			{
				// If no catch handles the error, it is rethrown, and the finally block still runs.
				throw aerr;
			}

		}

		/// <summary>
		/// This method is going to place a new CATCH command that the rsb:try is going to acept
		/// </summary>
		/// <param name="cmd">Catch tag</param>
		public void jU(Cxe cmd)
		{
			// assume general catches will no be favoured over specific catches
			if (cmd.N is Cav)
			{
				// Each tag is passed to node.L as it is registered.
				this.node.L(cmd);
				this.catches.m(cmd.N);
			}
				// finally is OPTIONAL
			else if (cmd.N is CJr)
			{
				// Only one finally is allowed; a second one is an error.
				if (this.finallyCmd == null)
				{
					this.finallyCmd = (CJr)cmd.N;
				}
				else
				{
					throw new Cad("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", this.node);
				}
				this.node.L(cmd);
			}
		}

	}//End of rsb:try command class

}//End of namespace
