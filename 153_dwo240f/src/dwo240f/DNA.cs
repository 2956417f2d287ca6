/*
 * Provides only the descriptor for a current-timestamp function by overriding Info; every other
 * behavior comes from the base class DMX.
 */
using MelmeTro;
using System;

namespace dwo240f {
	 class DNA : DMX, RSBFormatter {
		public override String Info() {
		   string info="<rsb:info title='SYSDATETIME()' " +
					  "desc='Returns the current time stamp as a datetime value"+
					  " of the database system. It is equal to GETDATE and CURRENT_TIMESTAMP.'>" +
					  "<ns prefix=SqlDate \t" +
					  "name=http://www.melmetro.com/formatters/string />" +
					  "<output desc='Returns the current time stamp of the database system.' xs:type='datetime'/>" +
					  "</rsb:info>";
			return info;
		}
	}
}
