namespace fx200S
{
	/// <summary>
	/// Runs the listing request, and repeats it for shared documents when listing workbooks.
	/// </summary>
	internal class CSb : CSd, EF
	{
		#region Implementation of EF
		public void QQ(dmn csa) 
		{
			this.c(csa);
			csa.ux(new CSK(), this.e);
			bool flag = lQ.xj(this.W.c().q(), "workbooks") && this.ctk;
			if (flag)
			{
				this.e.dy("ListingSharedDocuments", "true");
				csa.ux(new CSK(), this.e);
			}
		}
		#endregion

		#region Implementation of CSd
		public string Ql() 
		{
			string strSOCDescr = null;
			return strSOCDescr;
		}
		#endregion
	}
}
