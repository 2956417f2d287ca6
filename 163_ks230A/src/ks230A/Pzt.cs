/*
 * Returns a List of XFk and offers one parameterless action.
 */
using System.Collections.Generic;

namespace ks230A
{
	internal interface Pzt
	{
		List<XFk> v();

		void i();
	}
}
