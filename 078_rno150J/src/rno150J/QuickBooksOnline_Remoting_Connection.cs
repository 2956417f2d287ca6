/*
 * ppH keeps a static registry of builtin scalar functions. o fills it with COLLATIONNAME and
 * SERVERPROPERTY and also hands each entry to Rp.N, and m and c look entries up by name. A ppH
 * instance wraps one parsed function expression, rewrites casts to sysname as casts to string, and
 * f evaluates it against a new, empty dataset. ppD links a registered name to its result type and
 * to a ppR executor that computes the string result; ppY and ppM are the two executors.
 */
using System;
using System.Drawing;
using System.Data.Common;
using System.Net.Mail;
using System.Management;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.ServiceProcess;
using System.ComponentModel.Design;
using System.Configuration.Install;
using rno150J;

namespace rno150J
{
	internal class ppH
	{
		/// <summary>
		/// Keys are stored in upper case, and pGW upper-cases names before calling c.
		/// </summary>
		static private XFF<string,ppD> functions=new XFF<string,ppD>();

		/// <summary>
		/// m and c find nothing until this method has run.
		/// </summary>
		static internal void o()
		{
			ppD df;
			
			// collation name
			df=new ppD("COLLATIONNAME"
					,"string"
					,1
					,1
					,pXH.Q((short)(128),pWl.m(0x904D00034L))
					,new ppY()
					);
			Rp.N(df);
			functions.c("COLLATIONNAME",df);
		
					
			df=new ppD("SERVERPROPERTY"
					,"string"
					,1
					,1
					,pXH.Q((short)(200),pWl.m(0x904D00034L))
					,new ppM()
					);
			Rp.N(df);
			functions.c("SERVERPROPERTY",df);
		}
		static internal bool m(string a)
		{
			return functions.ContainsKey(a);
		}
		static internal ppD c(string a)
		{
			return functions.c(a);
		}

		private MO expr;

		/// <summary>
		/// The rewrite happens here, so it is done before any call to f.
		/// </summary>
		public ppH(MO expr)
		{
			this.expr=expr;
		
			remove_sysname_cast(this.expr);
		}

		/// <summary>
		/// Builds a new dataset and browse context on every call, and rethrows any failure as pWR
		/// code 16.
		/// </summary>
		public object f()
		{
			try
			{
				DX dataset=new DX("TDS Remoting ODBC");
				Rp browse=null;			
				browse=new Rp(dataset);

				RW ctx=RW.v(expr,browse,YZ.mll,null);

				// evaluate now
				return ctx.o(null);
			}
			catch(Exception ex)
			{
				throw new pWR(16,XTv.c(ex));
			}
		}

		// replace cast to "sysname" by "string"
		static private void remove_sysname_cast(MO expr)
		{
			// The recursion stops at a cast node, so casts nested inside a cast's operands are not
			// visited. The node's second child is cast to MS, and the type name is compared
			// ignoring case.
			string name=expr.C;
			if ((name!=null)&&(XFY.i(name,"cast")))
			{
				MS constant=(MS)expr.v[1];
				if ("sysname".Equals(constant.F, System.StringComparison.OrdinalIgnoreCase))
				{
					constant.F="string";
				}
			}
			else
			{
				foreach(object n in expr.v)
				{				
					if (n is MO)
					{
						remove_sysname_cast((MO)n);
					}
				}
			}	
		}
	
	
	}
	
	// builtin scalar functions
	internal class ppD: RG
	{
		private ppR exe=null;
		private string name=null;
		private pXH type=null;
		
		/// <summary>
		/// Both registrations in o pass 1 as the minimum and the maximum argument count.
		/// </summary>
		public ppD(string name, string ODBC_type
			, int min_args
			, int max_args
			, pXH type
			, ppR exe)
		:base(name, ODBC_type, min_args, max_args)
		{
			this.name=name;
			this.exe=exe;
			this.type=type;
		}
		public override string W(XCW ctx, MO expr, string[] arg_values, string[] types)
		{
			return exe.g(ctx,expr,arg_values,types);
		}
		public pXH G()
		{
			return type;
		}
	}

	internal abstract class ppR
	{
		public abstract string g(XCW ctx, MO expr, string[] arg_values, string[] types);
	}

	internal sealed class ppY: ppR
	{
		/// <summary>
		/// Reads the first child of the expression, not arg_values: the name is K.F of a YZ or F of
		/// an MS, and any other child type throws XeW. It returns null when the expression has no
		/// children or when pWl.Q finds no locale for the name.
		/// </summary>
		public override string g(XCW ctx, MO expr, string[] arg_values, string[] types)
		{
			string result;
			// parse ctx

			if (expr.v.Count>0)
			{
				object param=expr.v[0];

				string clz; 
				if (param is YZ)
				{
					clz=((YZ)param).K.F;
				}
				else if (param is MS)
				{
					clz=((MS)param).F;
				}
				else
				{
					throw new XeW("CollationNameExecutor",pWK.OF);
				}
			
				pXi locale=pWl.Q(clz);
				if (locale!=null)
				{
					result=locale.j();
				}
				else
				{
					result=null;
				}
			}
			else
			{
				result=null;
			}		
			return result;
		}
	}

	internal sealed class ppM: ppR
	{
		/// <summary>
		/// Only a single argument that XFY.i matches against EDITION gives a result; anything else
		/// returns an empty string. The edition text follows the process's pointer size: 4 bytes
		/// gives the 32-bit text, anything else the 64-bit text.
		/// </summary>
		public override string g(XCW ctx, MO expr, string[] arg_values, string[] types)
		{
			string retval="";
			if ((arg_values!=null)&&(arg_values.Length==1))
			{
				string paramvalue=arg_values[0];
				if (XFY.i(paramvalue,"EDITION"))
				{
					bool res=false;
					res=IntPtr.Size==4;
					if (res==true)
					{
						retval="Developer Edition (32-bit)";
					}
					else
					{
						retval="Developer Edition (64-bit)";
					}
				}
			}
			return retval;
		}
	}
}
