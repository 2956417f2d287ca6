/*
 * Decides, as an FJZ subclass, which parts of a query the Databricks side may handle, marking the
 * rest through q and t(BRs.Partial). Version checks compare the _serverversion value from byt.OM
 * as strings against "0.13", with aE.FE given "0.13" as its second argument.
 */
using System;
using System.Text.RegularExpressions;

namespace lko230y
{
	internal class xFa : FJZ
	{
		protected internal override FxR TL(FDn obj)
		{
			try
		    {
				// Any exception, and the case where aE.FO holds, end at t(BRs.None).
				if (!aE.FO(this.Ti().OM(""), false))
				{
					// An FDO with F() set and no pr() items is marked Partial and its F() is
					// recorded before the base check runs.
					if (obj is FDO && ((FDO)obj).F() != null && !"Databricks".ToLower().StartsWith("spark") &&
						(obj.pr() == null || obj.pr().h() == 0))
					{
						t(BRs.Partial);
						q(((FDO)obj).F());
					}
					return base.TL(obj);
				}
		    }
			catch (Exception)
		    {
		    }
			return t(BRs.None);
		}
		
		protected internal override bool TY(FcT obj)
		{
			bool result;
			// FQE and FVi are always accepted.
			if (obj is FQE)
				result = true;
			else if (obj is FVi)
				result = true;
			else
				result = base.TY(obj);
			return result;
		}
		
		protected internal override bool Tb(Fcl obj)
		{
			bool result;
			if (aE.FE(byt.OM("_serverversion"), "0.13").CompareTo("0.13") < 0 &&
				(obj is FQs || obj is FQO))
			{
				q(obj);
				result = false;
			}
			else
				result = base.Tb(obj);
			return result;
		}
		
		protected internal override bool Tr(Fcl obj)
		{
			bool result;
			// Every FQk is marked Partial and rejected.
			if (obj is FQk)
			{
				t(BRs.Partial);
				q(obj);
				result = false;
			}
			else
				result = base.Tr(obj);
			return result;
		}
		
		protected internal override bool Tp(FDU obj)
		{
			bool result;
			// A null table is accepted; only QG() rejects.
			if (obj == null)
				result = true;
			else if (obj.QG())
				result = false;
			else
				result = true;
			return result;
		}
		
		protected internal override bool TN(FVx obj)
		{
			bool result;
			switch(obj.U())
			{
				case Fwk.Comparison:
					result = N;
					break;
				case Fwk.Is:
					result = L;
					break;
				case Fwk.Contains:
					result = this.D;
					break;
				case Fwk.StartsWith:
					result = x;
					break;
				case Fwk.Like:
					result = byk;
					break;
				case Fwk.Regex:
					result = byl;
					break;
				// Subqueries are rejected below 0.13; for example, version "0.12" rejects them.
				case Fwk.Subquery:
					if(aE.FE(byt.OM("_serverversion"), "0.13").CompareTo("0.13") < 0)
				    {
				        q(obj);
				        result = false;
				    }
					else
					{
						result = true;
					}
					break;
				default:
					result = base.TN(obj);
					break;
			}
			return result;
		}
	}
	
}
