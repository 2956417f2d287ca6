/*
 * Holds the ppK handlers, each of which answers one kind of statement in tq. pGW evaluates a
 * table-less select of builtin functions through ppH into a single in-memory row. pGX sends only
 * the metadata of a statement. pGp runs a statement, writes its rows and ends with a return block
 * whose procedure id depends on the statement type; K and u are its cursor-open and bare replies.
 * pGG handles session variables and options.
 */
using System;
using rno150J;

namespace rno150J
{
	// select of builtin scalar functions without a table
	internal class pGW: ppK
	{
		public pGW()
		{
		}

		public override void tq(ppq conn, pXA pct, object[] args)
		{
			// Runs only when the statement's O text is null or empty; otherwise nothing is sent.
			if ((pct.f().O==null)||(pct.f().O.Length==0))
			{
				ppv[] columns=new ppv[pct.f().u.X()];
				XAZ rows=new XAZ();
				XAZ row=new XAZ();
				int index=0;
				XFN<YZ> iter=pct.f().u.D();
				try
				{
					while(iter.MoveNext())
					{
						YZ item=iter.Current;
						if (item is MO)
						{
							ppH function=new ppH((MO)item);
							// The name is upper-cased to match the registry keys. An unregistered
							// name fails with pWR code 16.
							ppD definition=ppH.c(item.C.ToUpper());
							if (definition==null)
							{
								throw new pWR(16,pWK.Qm(item.C.ToUpper()));
							}
							pXH type=definition.G();
							// The column's type comes from the type the function was registered
							// with, not from the value it returns.
							columns[index++]=pGe.h(item.i,type.cny,(int)type.cnz,type.cob,type.v,false,false,false);
							row.Add(function.f());
						}
					}
				}
				finally
				{
					if (iter!=null)
					{
						((IDisposable)iter).Dispose();
					}
				}
				rows.Add(row);
				XAZ metadata=pGe.p(columns,null);
				ppZ result=new ppZ(metadata,rows);
				P(conn,result,0,false);
			}
		}
	}

	internal sealed class pGX: ppK
	{
		public pGX()
		{
		}

		/// <summary>
		/// The catalog is resolved through conn.eZ. Metadata is built in mode 0, and any failure
		/// becomes pWR code 20.
		/// </summary>
		public override void tq(ppq conn, pXA pct, object[] args)
		{
			try
			{
				ppS metadata=null;
				string catalog=conn.eZ(pct,false);
				DX dataset=conn.Rs(catalog);
				metadata=c(conn,pct,0,dataset,null);
				P(conn,metadata,0,true);
			}
			catch(Exception ex)
			{
				throw new pWR(20,XTv.c(ex));
			}
		}
	}

	internal sealed class pGp: ppK
	{
		private ppG owner;
		private DX dataset;
		private pXA statement;
		/// <summary>
		/// Set through j(bool). When true, q skips the E call before the rows.
		/// </summary>
		private bool defer_rpc=false;

		public pGp(ppG owner, DX dataset)
		{
			this.owner=owner;
			this.dataset=dataset;
		}

		/// <summary>
		/// count starts as the affected-row count and is replaced by q's result when the metadata
		/// has columns. Unless conn.RF() is true, the procedure id then decides what is reported:
		/// for aw it stays the q result, and for any other id it goes back to affected[0]. For
		/// example, 10 rows returned with 3 affected reports 10 under aw and 3 under ae.
		/// </summary>
		public override void tq(ppq conn, pXA pct, object[] args)
		{
			statement=pct;
			int[] affected=new int[1];
			ppN metadata=c(conn,pct,0,dataset,affected);
			pXK pkt_request=new pXK();
			try
			{
				int count=affected[0];
				if (metadata.RJ()>0)
				{
					count=q(conn,metadata,pkt_request,true,defer_rpc);
				}
				if (!conn.RF())
				{
					short proc_id=statement_proc_id(pct.f());
					if (proc_id!=aw)
					{
						count=affected[0];
					}
					U(conn,pkt_request,proc_id,count);
				}
			}
			catch(Exception ex)
			{
				throw new pWR(4,XTv.c(ex));
			}
		}

		/// <summary>
		/// The order matters: conn.RF is cleared with null first, then E runs unless the call is
		/// deferred, then j returns the count, and H runs only while conn.RF() is still false. Any
		/// failure is rethrown as pWR code 16.
		/// </summary>
		protected internal int q(ppq conn, ppN metadata
			, pXK pkt_request
			, bool save
			, bool defer_rpc
			)
		{
			int count=0;		// number of rows
	
			try 
			{
				conn.RF((ppU)null);
				if (!defer_rpc)
				{
					E(conn,metadata,pkt_request);
				}
				count=j(conn,metadata,pkt_request,save);

				if (!conn.RF())
				{
					H(conn,pWi.cmq,pkt_request,0);
				}
			}
			catch(Exception ex)
			{
				throw new pWR(16,XTv.c(ex));
			}
        
			return count;
		}
	
		/// <summary>
		/// Calls b with false for what is pending, writes the cursor result block, then calls b
		/// with true.
		/// </summary>
		protected internal override void U(ppq conn,pXK pkt_request,short proc_id,int count)
		{
			long e=conn.RW();
			// done
			b(conn,pWi.cmq,pkt_request,false);			
			write_cursor_result(pkt_request,e,proc_id,count);
			// done
			b(conn,pWi.cmq,pkt_request,true);
		}

		/// <summary>
		/// The number of name parts sent depends on which are present: with catalog, schema and
		/// table all set, three are sent; with schema and table, two; with the table alone, one.
		/// With no table, no name block is written.
		/// </summary>
		public void K(ppq conn, pXA pct, object[] args)
		{	
			statement=pct;

			ppN metadata=c(conn,pct,2,dataset,null);

			string[] schema=null;
			pXF browse=pct.D();
			try
			{
				pXl anInfo=pXA.p(browse.O);
				if ((anInfo.j!=null)&&(anInfo.O!=null)&&(anInfo.v!=null))
				{
					schema=new string[3];
					schema[0]=anInfo.j;
					schema[1]=anInfo.O;
					schema[2]=anInfo.v;				
				}
				else if ((anInfo.O!=null)&&(anInfo.v!=null))
				{
					schema=new string[2];
					schema[0]=anInfo.O;
					schema[1]=anInfo.v;				
				}
				else if (anInfo.v!=null)
				{
					schema=new string[1];
					schema[0]=anInfo.v;			
				}
			}
			catch(Exception ex)
			{
				throw new pWR(15,XTv.c(ex));
			}

			pXK pkt_request=new pXK();
			long e=conn.RW();
			int col_len=metadata.RJ();
			try
			{
				E(conn,metadata,pkt_request);

				if (schema!=null)
				{
					pWi.H(pkt_request,e,schema);
				}

				// One flag byte is written for each metadata column: 0x08 where cpk marks a key,
				// otherwise 0.
				byte[] col_keyfield=new byte[col_len];
				for(int i=0;i<col_len;i++)
				{
					col_keyfield[i]=cpk[i]?(byte)0x08:(byte)0x00;
				}
				pWi.K(pkt_request,col_keyfield);

				// This reply always uses procedure id aw and a count of 0.
				write_cursor_result(pkt_request,e,aw,0);

				// done
				b(conn,pWi.cmq,pkt_request,true);
			}
			catch(Exception ex)
			{
				throw new pWR(4,XTv.c(ex));
			}
		}

		// just done
		public void u(ppq conn)
		{
			long e=conn.RW();
			pXK pkt_request=new pXK();

			// dummy response
			pWi.r(pkt_request,0);	// param-offset

			pWi.N(pkt_request,e,0,Ha,0);

			// done
			b(conn,pWi.cmq,pkt_request,true);
		}	
	
		public pXA r()
		{
			return statement;
		}

		public void j(bool save)
		{
			defer_rpc=save;
		}

		private void write_cursor_result(pXK pkt_request,long e,short proc_id,long count)
		{
			// SP packet
			pWi.j(pkt_request
				,e
				,(short)(pWi.cmv|pWi.x)
				,proc_id
				,count
				);

			// parm
			pWi.r(pkt_request,0);			// parm offset			
			// param1
			short colnum=0;
			string col_name=null;
			pXH aStr=pXH.w(4);
			// The cursor id is always 1 here, unlike ppi, which numbers its handles.
			int some_cursor_id=1; // constant cursor id
			pWi.N(pkt_request,e,colnum,col_name,1,0,0,aStr,some_cursor_id);

			// done
			pWi.N(pkt_request,e,0,Ha,0);			
		}

		/// <summary>
		/// Maps MM to aw, SX to ae, MU to aj and MC to aP. Any other statement type gets aw.
		/// </summary>
		private static short statement_proc_id(YY statement)
		{
			short proc_id;
			if (statement is MM)
			{
				proc_id=aw;
			}
			else if (statement is SX)
			{
				proc_id=ae;
			}
			else if (statement is MU)
			{
				proc_id=aj;
			}
			else if (statement is MC)
			{
				proc_id=aP;
			}
			else
			{
				proc_id=aw;
			}
			return proc_id;
		}
	}

	// declare, set and select of session variables
	internal sealed class pGG: ppK
	{
		private ppG session;
		internal static byte[] en;

		public pGG(ppG session)
		{
			this.session=session;
		}

		/// <summary>
		/// A SET statement for which i() is true is treated as a variable assignment and any other
		/// SET as an option. Statement types not listed fail with pWR code 16.
		/// </summary>
		public override void tq(ppq conn, pXA pct, object[] args)
		{
			YY statement=pct.f();
			if (statement is pXb)
			{
				declare_variable(conn,(pXb)statement);
			}
			else if (statement is pXT)
			{
				pXT set=(pXT)statement;
				if (set.i())
				{
					assign_variable(conn,set);
				}
				else
				{
					set_option(conn,set);
				}
			}
			else if (statement is pXF)
			{
				select_variables(conn,(pXF)statement);
			}
			else
			{
				throw new pWR(16,pWK.b(pct.l()));
			}
		}

		private void declare_variable(ppq conn, pXb declare)
		{
			pXH type=pXH.T(declare.s);
			session.f.E(declare.w,type);
		}

		/// <summary>
		/// The option code comes from session.J.v, and the packet is sent with conn.tx and 3 rather
		/// than through b.
		/// </summary>
		private void set_option(ppq conn, pXT set)
		{
			short option=session.J.v(set.X,set.u);
			pXK pkt_request=new pXK();
			pWi.O(pkt_request,session.cot,0,option,0L);
			conn.tx(pWi.cmq,pkt_request.r(),3);
		}

		/// <summary>
		/// The expression is evaluated at once through ppH, so the variable stores a value, not the
		/// expression.
		/// </summary>
		private void assign_variable(ppq conn, pXT set)
		{
			ppH function=new ppH((MO)set.F);
			object value=function.f();
			session.f.D(set.k,value);
		}

		/// <summary>
		/// Nothing is sent unless select.a is true. A name that no store can resolve fails with pWR
		/// code 16.
		/// </summary>
		private void select_variables(ppq conn, pXF select)
		{
			if (select.a)
			{
				ppv[] columns=new ppv[((YY)select).u.X()];
				XAZ rows=new XAZ();
				XAZ row=new XAZ();
				int index=0;
				XFN<YZ> iter=((YY)select).u.D();
				try
				{
					while(iter.MoveNext())
					{
						YZ item=iter.Current;
						ppC variable=find_variable(item.C);
						if (variable!=null)
						{
							pXH type=variable.T();
							columns[index++]=pGe.h(item.i,type.cny,(int)type.cnz,type.cob,type.v,false,false,false);
							row.Add(variable.b());
						}
						else
						{
							throw new pWR(16,pWK.v(item.C));
						}
					}
				}
				finally
				{
					if (iter!=null)
					{
						((IDisposable)iter).Dispose();
					}
				}
				rows.Add(row);
				XAZ metadata=pGe.p(columns,select);
				ppZ result=new ppZ(metadata,rows);
				P(conn,result,aw,false);
			}
		}

		/// <summary>
		/// "@@" is tested before "@" because every "@@" name also starts with "@". Names without a
		/// prefix are looked up in session.J, and a null name returns null.
		/// </summary>
		private ppC find_variable(string name)
		{
			ppC variable;
			if (name==null)
			{
				variable=null;
			}
			else if (name.StartsWith("@@"))
			{
				variable=session.cow.c(name);
			}
			else if (name.StartsWith("@"))
			{
				variable=session.f.c(name);
			}
			else
			{
				variable=session.J.r(name);
			}
			return variable;
		}
	}
}
