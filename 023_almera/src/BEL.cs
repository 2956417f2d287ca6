/*
 * Stores an item name, the tag body and a namespace string at construction. At execution it
 * applies the body line by line. Each "name = value" line becomes a separate Buj set, run through
 * Buj.A against the same item and namespace. Values can be literal, double-quoted, or wrapped in
 * triple quotes spanning several lines.
 */
using System;

namespace almera
{

	/// <summary> This tag is used to update multiple item values in a single tag.
	/// </summary>
	internal sealed class BEL : BYL
	{
		private string q;
		
		private string N;
		private string m;
		
		
		private BCT bim;
		
		public BEL(BCT elem)
		{
			bim = elem;
			
			// optional name of the item to update
			System.String strItem = null;
			
			// set code lines from the tag body
			System.String strText = bim.E();
			
			// optional string representation of tag namespace
			System.String strNs = null;
			
			BET it = bim.S.Fx();
			while (it.FS())
			{
				BCk attr = (BCk) it.FR();
				
				System.String strName = attr.t();
				System.String strVal = attr.P();
				
				if (strName.Equals("item"))
				{
					strItem = strVal;
				}
				else if (strName.Equals("ns"))
				{
					strNs = strVal;
				}
				else
				{
					throw new BYr("rsb:setm", "Unknown attribute \"" + strName + "\".", bim);
				}
			}

			// This overload only copies the three strings into q, m and N; parsing happens at
			// execution time.
			SetMultiInternal(strItem, strText, strNs);
		}

		private void SetMultiInternal(System.String strItem, System.String strText, System.String strNs)
		{
			this.q = strItem;
			m = strText;
			this.N = strNs;
		}

		public void Fd(BdX ec)
		{
			ec.f();

			ec.vx(bim.bza);

			SetMultiInternal(this, ec);
		}

		public static void SetMultiInternal(BEL update_node, BdX ec)
		{
			System.String separator = "\r\n";
			// CRLF is first collapsed to LF and then every LF is widened to CRLF, so mixed endings
			// split uniformly; "a=1\nb=2\r\n" becomes "a=1\r\nb=2\r\n". A null body stays null.
			System.String body = update_node.m == null ? null
				: update_node.m.Replace("\r\n", "\n").Replace("\n", separator);
			System.String[] tokens = BfG.BF(body, separator);
			if (tokens != null)
			{
				for (int i = 0; i < tokens.Length; i++)
				{
					System.String line = tokens[i];
					// Lines for which BfG.By returns false are skipped without error.
					if(BfG.By(line))
					{
						// get the item name
						int iPos = line.IndexOf('=');
						// -1 (no '=') and 0 (empty name, as in "=x") both reject the line.
						if(iPos <= 0)
						{
							throw new BYr("rsb:setm", "Invalid set code: \"" + line + "\".", update_node.bim);
						}
                    
						System.String item = BvN.n(line, 0, iPos).Trim();
                    
						// get the value
						System.String itemVal = BvN.q(line, iPos + 1).Trim();
                    
						if(itemVal.StartsWith("'''"))
						{
							// multi-line text
							itemVal = BvN.q(itemVal, 3);
							// Following tokens are appended until one ends with the closing
							// quotes. Because i advances, consumed lines are not parsed again. For
							// example, "body = '''one" then "two'''" yields "one\r\ntwo". If the
							// quotes are never closed, the rest of the body is taken.
							while(!itemVal.EndsWith("'''") && i < tokens.Length - 1)
							{
								itemVal = itemVal + separator + tokens[++i];
							}
							if(itemVal.EndsWith("'''"))
							{
								itemVal = BvN.n(itemVal, 0, itemVal.Length - 3);
							}
						}
						else if(itemVal.StartsWith("\""))
						{
							// quoted
							itemVal = BvN.q(itemVal, 1);
							// An unclosed quote keeps everything after the opening quote.
							if(itemVal.EndsWith("\""))
							{
								itemVal = BvN.n(itemVal, 0, itemVal.Length - 1);
							}
						}
						// otherwise item value is literal

						try
						{
							// A fresh Buj built from strings has a null element, and its namespace
							// is reapplied for every line.
							Buj.A(new Buj(update_node.q, item, itemVal, update_node.N, null), ec);
						}
						catch (BYN e)
						{
							// BYN failures from a line are rethrown as BYr quoting the offending
							// line.
							throw new BYr("rsb:setm", "Failed to execute set code: \""
								+ line + "\". Error: " + BfG.qA(e),
								update_node.bim);
						}
					}
				}
			}
		}
	}
}
