/*
 * Tests a connection. After Q and p prepare the operation, it asks d for tables through DL, falls
 * back to DM when DL gives none, and passes only the first table's H, b and S to d.Du. On success
 * it outputs success=true and pushes one item.
 */
using System;
using System.Data.Common;
using System.Xml.XPath;

using dwo240f;

namespace dwo240f
{	
	internal class VLP : VLq, MelmeTro.RSBOperation
	{
		
		public string Info()
		{
			string sInfo = "";

				
			
			return sInfo;
		}

		



		public void Exec(MelmeTro.RSBContext context)
		{
			Q(context);
			p(A, dta);
			String URI = dta.GetAttr("uri", 0);

			// Every failure in this block leaves through the catch wrapped in EM. That includes
			// the RSBException raised when no tables come back and LA.Gh holds for URI.
			try
			{	DJf[] tables = d.DL(d.WD(), d.WJ(), null);
				if (tables == null || tables.Length == 0)
				{
					tables = d.DM(d.WD(), d.WJ(), null);
				}
				if (tables != null && tables.Length > 0)
				{
					d.Du(tables[0].H(), tables[0].b(), tables[0].S());
				}
				else
				{
					if (LA.Gh(URI))
					{
						throw new MelmeTro.RSBException("TestConnection", "URI or DataSource must be set if schemas are not available in " + d.BR());
					}
				}
			}
			catch (Exception e)
			{
				throw new EM(e);
			}
			
			
			
			A.SetOutput("success", "true");

			A.PushItem();

		}
	}


		

		
	
}
