/*
 * Operation whose Exec does nothing and whose Info returns an empty string.
 */
using MelmeTro;

namespace dwo200f
{
	internal class AzureNoOpOperation: RSBOperation
	{
		public virtual void Exec(RSBContext a)
		{
		}

		public string Info()
		{
			string result = "";
			return result;
		}
	}
}
