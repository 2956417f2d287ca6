#define DEBUG
#define TRACE

using System;
using System.Data.Common;

using EvdeFen.Raldebex.Gmail;

namespace dlo220N
{    
    /// <summary>
    /// Schema that commits pending mail changes through an IMAP connection.
    /// </summary>
    internal class fNx : xUU
    {
		/// <summary>
		/// The IMAP connection object for working with only server-side parts of the IMAP protocol.
		/// </summary>
        protected internal fNS W = null;

        /// <summary>
        /// Opens the IMAP connection from the connection properties and loads the schema.
        /// </summary>
        /// <param name="i">The hierarchy delegate object.</param>
        /// <returns>The loaded schema result.</returns>
        protected internal override xUg lU(xYo i)
        {
            try
            {
                ozE l = oRR.I(eae, ((xkE)i).P());
                string o = oLz.Tn(eae.iC("EmailService"), "Gmail");
                bool p = oLz.Tv(o, "Gmail");
                W = new fNS(p);
                W.J(l);
            }
            catch (System.Exception) { }

            // Load the schema normally.
            xUg v = base.lU(i);

            // Return the result.
            return v;
        }

        bool commitSucceeded = true;

        /// <summary>
        /// Custom code that commits pending changes to the provider.
        /// </summary>
        /// <param name="i">The hierarchy to commit.</param>
        protected internal override bool lY(xkc i)
        {
			try
			{
				commitSucceeded = W.Q(i, new fxi(), false);                 
			} 
			catch(System.Exception) 
			{
				commitSucceeded = false;
			}

			if (!commitSucceeded)                
			{
				c();
			}                              
			
			return commitSucceeded;
		}

        /// <summary>
        /// Custom code that rolls back pending changes to the provider.
        /// </summary>
        /// <param name="i">The hierarchy to rollback.</param>
        protected internal override bool lp(xkc i)
        {                       
            if (!commitSucceeded)
            {
                u(QSY.S1Select);
            }
            
            return commitSucceeded;            
        }
        
        /// <summary>
        /// Allows for returning default values for certain columns.
        /// </summary>
        /// <param name="i">The field to return a default value for.</param>
        /// <param name="l">The name the default value is looked up by.</param>
        /// <returns>The default value.</returns>
        protected internal override object Bi(string i, string l)
        {
            if (oLz.Tv(l, "MsgId"))
                return new QVz(QVz.GS.Count, -1);
            else
                return null;
        }
        
        protected internal void c()
        {
			foreach (object i in W.x())
			{
				object fieldValue = i;
				if (i is xVU)
				{
					xVU field = (xVU)i;
					if (field is xVg || field.a() is xVh)
						fieldValue = field.a();
					
					if(W.b() && field.P() is xVN && field.a() is xYj)
						continue;
				}
				
				b(fieldValue, QSA.S2Feb);
			}
		}
    }
}
