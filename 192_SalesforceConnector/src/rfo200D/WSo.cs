/*
 * Restores records from the recycle bin. The inputs on crh are objectname, throwsoaperrors false
 * and isUndelete true, plus either raw XML as soapbody or ids resolved through the service. A
 * nested WRg statement then runs with this instance as receiver, and MN collects its rows into
 * crf. Finally, one output row gives a success flag and the comma-joined ids of the results that
 * succeeded.
 */
using System;

namespace rfo200D
{
	internal class WSo : WAg, jM, Nt
	{	
		public string HP()
		{
			return null;
		}
		
		public void HM(fRY parentprepstmt)
		{
			L (parentprepstmt);
			
			string objType = crg.eq("XML");
			string objId = crg.eq("id");
			
			crh.bu("objectname", "test");
			crh.bu("throwsoaperrors", "false");
			crh.bu("isUndelete", "true");
			
			if (!Dz.CT (objType))
			{
				crh.bu("soapbody", objType);
			}
			else if (!Dz.CT (objId))
			{
				Undelete (objId);
			}
			else
			{
				throw new gS ("undelete", "The ID or XML inputs must be specified to restore an object from Salesforce's recycle bin.");
			}
			
			crh.bu ("connectionobject", y);
			
			crf.Clear ();
			parentprepstmt.qy (new WRg (), crh, this);
			
			undelete(crf);
		}
		
		private void Undelete (string ids)
		{
			vh service = ((Yg) this.e).fq ();
			vB deleteds;
			try
			{
				// Lookup failures are rethrown as gS with an empty code; when nothing is found,
				// the given ids are passed through as id.
				deleteds = service.s (new XRS (ids));
			}
			catch (Exception e)
			{
				throw new gS ("", fBe.v(e));
			}
			
			crh.er ("id");
				
			if (deleteds.HV () > 0)
			{
				while (deleteds.HM ())
				{
					crh.bu ("id#", deleteds.fG (0));
				}
			}
			else
			{
				crh.bu ("id", ids);
			}
		}

		public void MN(fYC output)
		{
			fRi row = ((fYN)output).X ();
			
			crf.Add (row);
		}
		
		private void undelete(fLN returns)
		{
			fjL ids = new fjL ();
			
			for (int i=0; i<returns.L (); i++)
			{
				fRi genres = (fRi) returns.F (i);
				
				bool success = Dz.lh (genres.D ("success"), false);
				
				if (success)
				{
					// Successful ids are joined with commas, so "a" and "b" give "a,b"; success is
					// "True" when at least one succeeded.
					ids.dV (ids.L () == 0 ? "" : ",").dV (genres.D ("id"));
				}
			}
			
			crg.ef ("*");
			
			crg.Mr ("success", ("" + (!(ids.L () == 0))));
			crg.Mr ("ID", ids.ToString ());
			
			crg.dk ();
		}
	}
}
