namespace rfo200D
{
	internal class WSB : WtN, jM
	{
		public string HP()
		{
			return null;
		}
		
		public void HM(fRY parentprepstmt)
		{
			if (Dz.CT (parentprepstmt.eq("objectname")))
			{
				throw WSj.X ("QueryException", "The 'objectname' input attribute must be specified.");
			}
			
			if (!(parentprepstmt.ea ("id") >= 1 || parentprepstmt.ea ("soapbody") >= 1))
			{
				throw WSj.X ("QueryException", "The 'id' input attribute must be specified.");
			}
			
			agn = parentprepstmt;
			I (parentprepstmt, "update", parentprepstmt.eq ("objectname"));
		}
	}
}
