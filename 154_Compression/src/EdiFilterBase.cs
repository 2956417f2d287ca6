/*
 * Base filter whose IsSupported answers false for every name; derived classes can override it.
 */
using System.Net.Mail;
using System.Runtime.CompilerServices;


#pragma warning disable RCS1036

namespace Compression
{
	internal class EdiFilterBase : AmqpEndpoint
	{
		public virtual bool IsSupported(string name)
		{
			bool result = false;
			return result;
		}
	}
}
