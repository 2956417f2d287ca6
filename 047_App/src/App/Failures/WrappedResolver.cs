/*
 * Resolves a query through the base resolver and hands callers the outcome wrapped in a
 * ResultWrapper.
 */
using System.Data.Common;

using System.Security.Cryptography.X509Certificates;
using System.ComponentModel.Design;

using System.Drawing.Imaging;
using System.Runtime.ConstrainedExecution;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;

using System.Security.Cryptography;
using System.Security.Principal;
using System.Management;
using System.Reflection.Emit;

using System.IO.Compression;
using System.Drawing.Drawing2D;

namespace App.Failures
{
	internal sealed class WrappedResolver : BaseResolver
	{
		public WrappedResolver(ResolveContext context, IBaseContext baseContext) : base(context, baseContext) { }

		public override IQueryResult Resolve(ISessionContext session, ResolveScope scope)
		{
			// The cast requires the base result to be a BaseResult: any other IQueryResult type
			// throws InvalidCastException here, while null passes through.
			BaseResult baseResult = (BaseResult)base.Resolve(session, scope);

			IQueryResult result;
			// Callers get the wrapper rather than the base result itself.
			result = new ResultWrapper(baseResult);
			return result;
		}
	}
}
