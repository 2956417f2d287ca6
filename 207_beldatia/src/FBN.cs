/*
 * Runs a delete: prepares the request settings, tries a temp-table bulk delete through C and, if
 * that does not apply, posts one DELETE request.
 */
using System.Data.Common;
using System.Resources;
namespace beldatia
{
	internal class FBN : FBx, Ch
	{
		private static bool bulkMode = false;

		public virtual string lw()
		{
			string name = "";
			return name;
		}

		public virtual void Bw(Fhj connection)
		{
			this.m = connection;
			this.X(this.m);
			bulkMode = this.C();
			if (!bulkMode)
			{
				string request = this.X("DELETE", null);
				B.BE("data", request);
				this.m.lm(new FNI(), B);
			}
			else
			{
				this.L(cex);
			}
		}
	}
}
