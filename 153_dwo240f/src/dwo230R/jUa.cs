/*
 * Runs jUh.D with a new jUy generator when executed.
 */
using System.Web;
using MelmeTro;
using System.Resources;
using dwo230R.DataTypes;

namespace dwo230R
{
	internal class jUa : jUh, RSBOperation
	{
		public override void Exec(RSBContext context)
		{
			this.D(context, new jUy());
		}
	}
}
