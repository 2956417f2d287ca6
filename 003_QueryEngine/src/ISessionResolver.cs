/*
 * Contract that resolves a SqlExpression to a DataValue.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface ISessionResolver
	{
		DataValue Resolve(SqlExpression expression);
	}
}
