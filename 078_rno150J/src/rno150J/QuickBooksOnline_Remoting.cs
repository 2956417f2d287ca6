/*
 * Serves one server-side cursor on a connection, packing every reply into a pXK packet that is
 * passed to b. The constructor reads the SQL text and options from the argument array. c answers
 * an open request: it writes the column format, the table name and the column info, then
 * parameters that carry the cursor handle, and only the last b call passes true. y runs cursor
 * operations, of which only insert is accepted; it turns named arguments into a parameterized
 * INSERT and reports how many rows were affected. X replies to a close with a parameter block and
 * no column data.
 */
using System;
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
	internal class ppi: ppK
	{
		/// <summary>
		/// Shared by all instances and not synchronized, so two threads creating cursors at once
		/// can get the same handle.
		/// </summary>
		static private int last_proc_id=0;
		/// <summary>
		/// Pre-increments, so the first handle is 1. When the counter reaches 0x00ffffff it is
		/// reset, so after 0x00fffffe the next call returns 0 and the one after that returns 1.
		/// </summary>
		static private int proc_id()
		{
			last_proc_id++;
			if (last_proc_id==0x00ffffff)
			{
				last_proc_id=0;
			}
	
			return last_proc_id;		
		}

		/// <summary>
		/// Flag values for the operation type read in y. y tests for OP_INSERT with ==, so a value
		/// that combines OP_INSERT with other bits is rejected as unsupported.
		/// </summary>
		static private int OP_UPDATE=0x01;
		static private int OP_DELETE=0x02;
		static private int OP_INSERT=0x04;
		static private int OP_REFRESH=0x08;
		static private int OP_LOCK=0x10;
		static private int OP_SETPOSITION=0x20;
		static private int OP_ABSOLUTE=0x40;
		private ppq connection;
		private int handle;

		private string sql_string;
		private int scroll_options;
		private int concurrency_options;
		private int row_count;
		private Int64 version;
	
		/// <summary>
		/// Argument layout: index 1 holds the SQL text, 2 the scroll options, 3 the concurrency and
		/// 4 the row count, and index 0 is not read. A null at 2 to 4 becomes 0. More than five
		/// entries is rejected up front. Fewer than five, or a value of the wrong type, throws
		/// inside the try and is rethrown as pWR code 16.
		/// </summary>
		public ppi(ppq conn, pXv[] args)
		{
			connection=conn;
			if (args.Length>5)
			{
				throw new pWR(16,"Parameters are invalid.");
			}
			try
			{
				// Read once here and reused for every packet this cursor writes later.
				version=connection.RW();
				handle=proc_id();
				sql_string=(string)args[1].v;
				scroll_options=(args[2].v==null)?0:(int)args[2].v	;
				concurrency_options=(args[3].v==null)?0:(int)args[3].v	;
				row_count=(args[4].v==null)?0:(int)args[4].v	;
			}
			catch(Exception ex)
			{
				throw new pWR(16,XUG.Wx(ex));
			}
		}

		/// <summary>
		/// The order of the steps is kept: column format, then table name, then column info, then
		/// the return parameters, and only the final b call passes true. The metadata is taken in
		/// mode 2 with no affected-row slot.
		/// </summary>
		public void c()
		{
			try
			{
				// parse sql_string into sql_chunck list
				pXA sql_chunck=pXA.f(sql_string);				
				// The parsed location's j, the part that send_tabname writes first as the catalog,
				// selects the dataset the metadata is read from.
				pXl info=pXA.p(sql_chunck.f().O);
				DX dataset=connection.Rs(info.j);
				ppS metadata=c(connection,sql_chunck,2,dataset,null);

				pXK pkt_request=new pXK();
				send_colfmt(connection,metadata,pkt_request);	// colfmt

				send_tabname(connection,info,pkt_request);	// tabname

				send_colinfo(connection,metadata,pkt_request);	// colinfo

				// parameter: prepared_handle
				pWi.j(pkt_request,version,(short)(pWi.cmv|pWi.x),aw,0);
				pWi.r(pkt_request,0);
				pXH aStr=pXH.w(4);
				// The first parameter carries this cursor's handle, the same value T returns.
				pWi.N(pkt_request,version,0,null,(byte)1,0,0,aStr,handle);

				// parameter: options
				pWi.N(pkt_request,version,2,null,(byte)1,0,0,aStr,2);

				// parameter: concurrency
				pWi.N(pkt_request,version,3,null,(byte)1,0,0,aStr,4);

				// parameter: scrolloption
				pWi.N(pkt_request,version,4,null,(byte)1,0,0,aStr,0xffff);

				pWi.N(pkt_request,version,0,Ha,0);

				// done
				b(connection,pWi.cmq,pkt_request,true);			
			}
			catch(Exception ex)
			{
				throw new pWR(0,XUG.Wx(ex));
			}
		}
	
		public void X()
		{
			// close metadata
			try
			{
				pXK pkt_request=new pXK();

				pWi.r(pkt_request,0);
				pWi.N(pkt_request,version,0,Ha,0);
				b(connection,pWi.cmq,pkt_request,true);
			}
			catch(Exception ex)
			{
				throw new pWR(0,XUG.Wx(ex));
			}
		}

		public void y(pXv[] args)
		{	
			try
			{
				pXK pkt_request=new pXK();

				int optype=(int)args[1].v;
				int scrollopt=(int)args[2].v;
				pXl info=pXA.p((string)args[3].v);

				DX dataset=connection.Rs(info.j);

				if (optype==OP_INSERT)
				{
					// find column metadata
					if (args.Length<5)
					{
						// columns are empty
						throw new pWR(0,"Invalid parameters of cursor operation insert.");
					}
				
					XFU<HK> dataset_columns=new XFU<HK>();
					XOW insert_value_buffer=new XOW();
					XOW insert_column_buffer=new XOW();
					insert_column_buffer.CB("INSERT INTO ").CB(info.v).CB(" (");
					for(int i=4; i<args.Length; i++)
					{
						string col_name=args[i].u;
						col_name=XFY.A(col_name,1);
						object col_val=args[i].v;
						HK col=new HK(col_name,col_val);	
						dataset_columns.Add(col);

						// insert {col}
						insert_column_buffer.CB(col_name);
						// A comma is added only between items, because the last pair is at index
						// args.Length-1.
						if (i<args.Length-1)
						{
							insert_column_buffer.CB(",");
						}

						// insert {val}
						insert_value_buffer.CB("@").CB(col_name);
						if (i<args.Length-1)
						{
							insert_value_buffer.CB(",");
						}
					}	

					insert_column_buffer.CB(") VALUES (").CB(insert_value_buffer.ToString()).CB(")");
					MD insert_sql=MD.b(insert_column_buffer.ToString());
					// A one-element array used as an out slot, which execute_insert fills with the
					// affected-row count.
					int[] another=new int[1];
					execute_insert(insert_sql,dataset,dataset_columns,another);	
					// The affected count goes into the return block under procedure id aj.
					pWi.j(pkt_request
						,version
						,(short)(pWi.cmv|pWi.x)
						,aj
						,(Int64)(another[0])
						);
				}
				else
				{
					throw new pWR(0,"Unsupported cursor command.");
				}

				// done
				pWi.r(pkt_request,0);	// sentinel
				pWi.N(pkt_request,version,0,Ha,0);
				b(connection,pWi.cmq,pkt_request,true);
			}
			catch(Exception ex)
			{
				throw new pWR(0,XUG.Wx(ex));
			}
		}

		/// <summary>
		/// Left empty; this cursor is driven through c, X and y instead.
		/// </summary>
		public override void tq(ppq conn, pXA pct, object[] args)
		{
		}

		public int T()
		{
			return handle;
		}
		
		/// <summary>
		/// Token 129 is followed by a count of colsize+1, because a ROWSTAT column is added after
		/// the real columns. Status bits come from ppv: nullable (c) sets s, not read-only (!J)
		/// sets Z, and key (V) sets KK. b is called with false after each column is written.
		/// </summary>
		private void send_colfmt(ppq conn,ppN metadata, pXK pkt_request)
		{
			Int64 conn_version=conn.RW();
			pXi charset=conn.Rq();

			int colsize=metadata.RJ();		// number of columns

			// COL FMT
			pkt_request.H(129);
			pkt_request.w(colsize+1);

			ppv info=new ppv();

			// column format
			for(int i=0;i<colsize;i++)
			{		
				short colstatus=0;
				metadata.hI(i,info);
				if (info.c)
				{
					colstatus|=pWi.s;
				}
				if (!info.J)
				{
					colstatus|=pWi.Z;
				}
				if (info.V)
				{
					colstatus|=pWi.KK;
				}
										
				pWi.l(pkt_request
					,conn_version 
					,null					// table
					,info.R 					// name
					,0						// length
					,info.G					// tds type
					,(short)(info.e)
					,(byte)(info.k)
					,(byte)(info.U)										
					,colstatus				// status 
					,charset
					);		
				b(conn,pWi.cmq,pkt_request,false);
			}

			// ADD ROW STATUS
			pWi.l(pkt_request 
				,conn_version 
				,null					// table
				,"ROWSTAT"				// name
				,0						// length
				,56						// typeid
				,4						// maxlen
				,0						// precision
				,0						// scale
				,0
				,charset
				);
			b(conn,pWi.cmq,pkt_request,false);
		}
	
		// table: catalog, schema_name, table_name
		private void send_tabname(ppq conn, pXl location, pXK pkt_request)
		{
			string[] sa;
			sa=new string[3];
			sa[0]=location.j;
			sa[1]=location.O;
			sa[2]=location.v;
			pWi.H(pkt_request,connection.RW(),sa);

			// done
			b(conn,pWi.cmq,pkt_request,false);
		}

		/// <summary>
		/// Token 165 is followed by a length of (colsize+1)*3, since each entry passes three byte
		/// values to pWi.d. For four columns plus ROWSTAT the length is 15. Column numbers are
		/// 1-based and cast to byte.
		/// </summary>
		private void send_colinfo(ppq conn, ppN metadata, pXK pkt_request)
		{
			try
			{
				int colsize=metadata.RJ();		// number of columns
			
				// COL INFO
				pkt_request.H(165);
				pkt_request.w((colsize+1)*3);	// len

				ppv colinfo=new ppv();

				// column format
				for(int i=0;i<colsize;i++)
				{		
					metadata.hI(i,colinfo);
					byte status;
					if (colinfo.V)
					{
						status=0x08;	// key
					}
					else
					{
						status=0x00;
					}
					pWi.d(pkt_request
						,(byte)(i+1)
						,0x01	// colnum
						,status	// colstatus
						);	
				}
		
				// ADD ROW STATUS
				pWi.d(pkt_request,(byte)(colsize+1),0x00,0x14);
				b(conn,pWi.cmq,pkt_request,false);
			}
			catch(Exception ex)
			{
				throw new pWR(0,XUG.Wx(ex));
			}
		}

		private void execute_insert(MD insert_sql, DX dataset, XFU<HK> columns, int[] affected)
		{
			try
			{
				HH command=new HH();
				command.b(dataset);
				command.l(1);
				command.G(insert_sql);
				DZ executor=new DZ(dataset);
				executor.ayt=command;
				executor.ayw=0;
				executor.t=command.u();
				if (columns!=null)
				{
					XFN<HK> iter=columns.D();
					try
					{
						while(iter.MoveNext())
						{
							executor.o().Add(iter.Current);
						}
					}
					finally
					{
						if (iter!=null)
						{
							((IDisposable)iter).Dispose();
						}
					}
				}
				executor.p(insert_sql);
				if ((affected!=null)&&(affected.Length>0))
				{
					affected[0]=executor.O[0];
				}
			}
			catch(Exception ex)
			{
				throw new pWR(15,XTv.c(ex));
			}
		}
	}

	/// <summary>
	/// A mutable per-column record. The hI methods of the metadata classes fill it, and
	/// send_colfmt, send_colinfo and ppZ.Q read it back.
	/// </summary>
	internal class ppv
	{
		public string R;	// name
		public byte G;		// tds type
		public int e;		// length
		public int k;		// precision
		public int U;		// scale
		public bool c;		// nullable
		public bool J;		// read only
		public bool V;		// key

		public ppv()
		{
		}
	}
}
