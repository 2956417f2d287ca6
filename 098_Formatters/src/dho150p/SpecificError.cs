/*
 * Error type over KvA, built only from a code and a message passed to the base.
 */
using System.Security;
using System.Web;


namespace dho150p
{
	internal class SpecificError : KvA
	{
		public SpecificError(int code, string message) : base(code, message)
		{
		}
	}
}
