using System;
using System.Security.Cryptography;

namespace rjo150g
{
	internal sealed class Xej : Bl, XGX
	{
		private XGX cexec = null;
		private Xay preparedStatement = null;
		private XHC c_rb_information = null;
		private XHC re = null;
		private XHC re_args = null;
		private XGZ scriptOperation = null;

		public Xej()
		{
			
		}

		public Xej(string file, string operation)
		{
			Xsm r = new Xsm(file);
			r.bjd = false;
			r.U();

			if (r.L is XHk)
			{
				for (int i = 0; i < r.L.bik.f(); i ++) 
				{
					XGZ op = (XGZ) (r.L.bik.O(i));
					if (op.I.Equals(operation))
					{
						XsZ p = op.C();
						string pth = p.bju;
						// With a dot, the path goes through Xry.P with the range before the last
						// dot; without one it is kept whole. In both cases a dot and the operation
						// name are then appended, so "x" with operation "get" becomes "x.get".
						int em = pth.LastIndexOf('.');
						if (em != -1)
						{
							pth = Xry.P(pth, 0, em);
						}
						p.bju = pth + "." + op.I;
						scriptOperation = op;
						break;
					}
				}
			}

			if (this.scriptOperation == null)
			{
				throw new XHa("rsb:script_operation_not_found", "Operation '" + operation + "' could not be found in " + file + ".");
			}

		}

		/// <summary>
		/// Returns quietly only when no script operation is held; with one held it always raises
		/// XHa.
		/// </summary>
		public void xe(XHy stmt)
		{
			if (this.scriptOperation == null) 
			{
				return;
			}
			else
			{
				throw new XHa("rsb:script_operation_execution", "Unable to execute a script based operation. Please report this to support@melmetro.com.");
			}
		}

		public void Dx(Xay stmt, XHC args)
		{
			this.re_args.ic(null);
			this.re_args.Dh(args, false);
			this.cexec.Dx(this.preparedStatement, this.re_args);
		}

		public string Dc()
		{
			if (this.scriptOperation == null)
			{
				return "";
			}
			else 
			{
				return this.scriptOperation.C().l();
			}
		}
	

	}
}
