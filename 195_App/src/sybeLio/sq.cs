/*
 * Row receiver: J takes one row's column positions and values, and v takes a row from a context.
 */
using sybeLio;
using System.Collections;
using System.Runtime;
using System.Data.Common;

namespace sybeLio
{
internal interface sq
{
	void J(lqD<string, string> columnMap, Hashtable columnIndexes, ArrayList values, bool[] numericFlags);

	void v(lbI context);
}
}
