/*
 * Implements CURRENT_TIMESTAMP as an RSB formatter. Mr accepts no arguments and returns whatever
 * the shared JLY instance formats.
 */
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMX : DMq, MelmeTro.RSBFormatter
	{
		
		/// <summary>
		/// This JLY instance is static and shared by all DMX objects.
		/// </summary>
		private static JLY s = new JLY();

		public virtual string Info()
		{
			string info = "<rsb:info title='CURRENT_TIMESTAMP()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to GETDATE and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns the current system time stamp as a datetime value.' xs:type='datetime'/></rsb:info>";
			return info;
		}





		public override string Mr(string[] cnt)
		{
            if (cnt.Length > 0) {
				throw DuB.c(LA.hn(this), "No parameters are accepted.");
			}

            // JLY.Format is called with an empty string, so the result depends on JLY alone.
            var cat = s.Format("");
            return cat;
		}

        
	}
	
}
