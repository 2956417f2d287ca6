/*
 * dHd variant whose fJI builds a dKF around this provider.
 */
using System.CodeDom.Compiler;
using System.Management;

namespace belmelia
{
	internal sealed class DefaultComponentProvider : dHd
	{
		/// <summary>
		/// Base gets null first, then context.
		/// </summary>
		public DefaultComponentProvider(object context) : base(null, context)
		{
		}

		protected internal override Ape fJI()
		{
			return new dKF(false, this);
		}
	}
}
