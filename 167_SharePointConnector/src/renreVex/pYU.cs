/*
 * Subclass of pYl that answers two integer queries per node by casting the node's X() payload to
 * nQC and reading one of its values.
 */
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Data.SqlTypes;
using System.Resources;
using System.Web;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace renreVex
{
	internal class pYU : pYl
	{
		public pYU(Jx item, pnV context, pwb options) : base(item, context, options)
		{
		}

		protected override int jj(pYn<Jx> node)
		{
			// The cast throws InvalidCastException if the payload is not an nQC.
			nQC entry = (nQC)node.X();

			int result = entry.J();

			return result;
		}

		protected override int ji(pYn<Jx> node)
		{
			nQC entry = (nQC)node.X();
			int result = 0;
			// The second cast also requires the entry to be an nQo.
			result = ((nQo)entry).D();

			return result;
		}

	}
}
