/*
 * Declares an empty internal class that holds no state and has only a parameterless constructor.
 */
using System.Data.Odbc;
#region Disable warnings
#pragma warning disable 219, 414
#endregion

namespace fpp230T
{
	internal class eLL
	{
        public eLL()
        {
        }
	}
}
