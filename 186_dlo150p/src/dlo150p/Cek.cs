using System;
using Microsoft.VisualBasic;

namespace dlo150p
{
	/// <summary>
	/// This command allows the programmer to throw an exception
	/// </summary>
	internal sealed class Cek : Cot
	{
		/// <summary>
		/// Code for the error exception
		/// </summary>
		private CJa code;
		/// <summary>
		/// Local details to the error
		/// </summary>
		private CJa details;
		/// <summary>
		/// Message
		/// </summary>
		private CJa message;

		/// <summary>
		/// The tag of this command
		/// </summary>
		private Cxe node;

		/// <summary>
		/// Default constructor for the class
		/// </summary>
		/// <param name="pp">Tag where the next item object, also a command</param>
		public Cek(Cxe pp)
		{
			this.node = pp;

			int i = 0; 
			ListEnumerator iterator = this.node.cpf.L();
			for (; iterator.jW(); i++)
			{
				Cxh attr = (Cxh)iterator.ji();
				string attrName = attr.r();
				string attrValue = attr.X();
						
				// code must match exactly; the message and details names only need the right
				// prefix.
				if (attrName.Equals("code"))
				{
					this.code = new CJa(attrValue, this.node);
				}				
				else if (attrName.StartsWith("desc") || attrName.StartsWith("mes"))
				{
					// Any attribute starting with "desc" or "mes" sets the message; if several are
					// present, the last one wins.
					this.message = new CJa(attrValue, this.node);
				} 
				else if (attrName.StartsWith("details"))
				{
					this.details = new CJa(attrValue, this.node);
				} 
				else 
				{
					throw new Cad("rsb:throw", "Unknown attribute " + attrName + ".", this.node);
				}
			}

			if (this.code == null)
			{
				// code is required; message and details default to empty strings.
				throw new Cad("rsb:throw", "Attribute code must be specified.", this.node);
			}

			if (this.message == null)
			{
				this.message = new CJa("", this.node);
			}

			if (this.details == null)
			{
				this.details = new CJa("", this.node);
			}
		}

		/// <summary>
		/// Executes the command
		/// </summary>
		/// <param name="cxt">The context where the command is going to be executed</param>
		public void jO(ChJ cxt)
		{
			cxt.D();
			cxt.@is(this.node.B);
			// The error is built and thrown on every run, so nothing after this tag in the same
			// block runs unless a catch handles it.
			Cad ex = new Cad(this.code.J(cxt), this.message.J(cxt), this.node);
			ex.t(this.details.J(cxt));
			throw ex;
		}
	}//End of rsb:throw command class
}//End of the namespace
