using System;

namespace dlo150p
{
	/// <summary>
	/// This command sets multiple variables from a text definition in a file
	/// </summary>
	internal sealed class Cet : Cot
	{
		private string itemName;
		private string nsDecl;
		private string script;
		private Cxe node;


		/// <summary>
		/// Default constructor for the class
		/// </summary>
		/// <param name="pp">Tag where the next item object to this command</param>
		public Cet(Cxe pp)
		{
			this.node = pp;
			string itemValue = null;
			// The tag body holds the definitions, one name=value per line.
			string scriptValue = this.node.J();
			string nsValue = null;
			int i = 0; 
			
			ListEnumerator iterator = this.node.cpf.L();
			for (; iterator.jW(); i++)
			{
				Cxh attr = (Cxh)iterator.ji();
				string attrName = attr.r();
				string attrValue = attr.X();
						
				if (attrName.Equals("item"))
				{
					itemValue = attrValue;
				}				
				else if (attrName.Equals("ns"))
				{
					nsValue = attrValue;
				} 
				else 
				{
					// Only item and ns are accepted; the body supplies the names and values.
					throw new Cad("rsb:setm", "Unknown attribute \"" + attrName + "\".", this.node);
				}
			} 

			this.SetParameters(itemValue, scriptValue, nsValue);
		}

		/// <summary>
		/// Fills in the private att
		/// </summary>
		/// <param name="itemValue">custom item</param>		
		/// <param name="sValue">custom script</param>
		/// <param name="nsValue">custom namespace</param>
		private void SetParameters(string itemValue, string sValue, string nsValue)
		{
			this.itemName = itemValue;
			this.script = sValue;
			this.nsDecl = nsValue;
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
			Cet.e(this, cxt);
		}

		/// <summary>
		/// Sets the value of a variable in a context
		/// </summary>
		/// <param name="cmt">the current command</param>
		/// <param name="cxt">The context where the variable will be set</param>
		public static void e(Cet cmt, ChJ dCxt)
		{
			// call the Cei.S(this) command for processing		

			string[] splitIt;
			string sp = "\r\n";

			// Lines are split on CRLF; LF-only line endings are first turned into CRLF.
			string body = cmt.script == null ? null : cmt.script.Replace("\r\n", "\n").Replace("\n", sp);
			splitIt = Cru.RB(body, sp);

			if (splitIt != null)
			{
				for (int i = 0; i < splitIt.Length; ++i)
				{

					string iLen = splitIt[i];

					// Lines the helper skips, such as blank ones, are ignored.
					if (Cru.qn(iLen))
						continue;

					// Find equals to separate name and value
					int ind = iLen.IndexOf('=');

					// A line with no '=' or starting with '=' (empty name) is rejected.
					if (ind <= 0)
						throw new Cad("rsb:setm", "Invalid set code: \"" + iLen + "\".", cmt.node);

					string skey = Cuo.t(iLen, 0, ind).Trim();	// name
					string sval = Cuo.c(iLen, ind + 1).Trim(); // value

					//Handles a value spanning multiple lines
					if (sval.StartsWith("'''"))//starts with 3 quotes
					{
						sval = Cuo.c(sval, 3);   //Remove the first 3 characters
						// A value starting with ''' takes in the following lines, joined with
						// CRLF, until one ends with '''; i moves past the lines used. If none
						// does, the rest of the body is kept without the closing quotes stripped.
						for (; !sval.EndsWith("'''") && i < splitIt.Length - 1;)     //Check if it doesn't ends with three quotes and if it isn't the last line
						{
							sval = sval + sp + splitIt[++i];
						}
						if (sval.EndsWith("'''"))
						{
							sval = Cuo.t(sval, 0, sval.Length - 3);  //Removes the last 3 characters
						}
					}
					else//starts with one or two quotes
					{
						// A leading double quote is removed, and a trailing one too if present, so
						// "abc" and "abc both give abc.
						if (sval.StartsWith("\""))//starts with 1 or 2 quotes, this is a hanlde for regression
						{

							sval = Cuo.c(sval, 1);   //Removes the first character
							if (sval.EndsWith("\""))
							{
								sval = Cuo.t(sval, 0, sval.Length - 1); //Removes the last character
							}

						}
					}

					try
					{
						// Each line becomes a separate rsb:set with the shared item and ns; an
						// error names the failing line.
						Cei.S(new Cei(cmt.itemName, skey, sval, cmt.nsDecl, null), dCxt);
					}
					catch (CodedException aerr)
					{
						throw new Cad("rsb:setm", "Failed to execute set code: \"" + iLen + "\". Error: "
						  + Cru.Ie(aerr), cmt.node);
					}

				}//Loop through each

			}//End of null checking

		}//End of method

	}//End of rsb:setm command class

}//End of the namespace
