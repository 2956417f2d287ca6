/*
 * Loads rows directly into the target using an upsert command. The c override builds the command
 * and the buffer table through H.y and logs that an upsert statement is being prepared. tW hands
 * each row to H.tj rather than adding it to the DataTable itself. S runs N under the lock from
 * H.s(), between H.tM and H.tD, with a negative B on options.g() raised to 0. Unlike HB and HV, S
 * never assigns X.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Threading;
using evdefen;
using evdefen.alfa;

namespace dds240O
{
	internal sealed class HX : HC
	{
		public HX(HO owner, kX logger, int mode) : base(owner, logger, mode)
		{
		}

		internal static char[] y;

		public override gCO S(Xy source, gtt table, ggg[] columns, int[] indexes, UR options)
		{
			gCO result = null;
			global::System.Data.Common.DbCommand command = null;
			global::System.Data.DataTable dataTable;
			try
			{
				Object syncRoot = this.H.s();
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
					command = c(table, columns, indexes, out dataTable, options);
					UR insertOptions = options.g();
					if (insertOptions.B < 0)
					{
						insertOptions.B = 0;
					}
					try
					{
						md.Y(this.H, false, options.bdh, this.C);
						try
						{
							this.H.tM(table, options);
							result = N(command, dataTable, source, columns, indexes, insertOptions);
						}
						finally
						{
							this.H.tD(table, options);
						}
						md.d(this.H, false, options.bdh, this.C);
					}
					catch (Exception e)
					{
						// The failure is reported with false, the same flag as the begin call.
						md.i(this.H, false, options.bdh, this.C, e);
						throw;
					}
					finally
					{
						md.Q(this.H, true);
					}
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(syncRoot);
					}
				}
			}
			finally
			{
				if (command != null)
				{
					command.Dispose();
				}
			}
			if (result == null)
			{
				result = new gCO();
			}
			return result;
		}

		/// <summary>
		/// Returns null. The c override builds the command through H.y without calling pH.
		/// </summary>
		protected internal override string pH(gtt table, ggg[] columns, int[] indexes, UR options)
		{
			string result = null;
			return result;
		}

		/// <summary>
		/// Called by S with the target table. The dataTable that H.y puts out becomes the buffer
		/// passed to N, and the command it returns is disposed by S.
		/// </summary>
		protected internal override global::System.Data.Common.DbCommand c(gtt table, ggg[] columns, int[] indexes, out global::System.Data.DataTable dataTable, UR options)
		{
			global::System.Data.Common.DbCommand result;
			if (this.C != null)
			{
				this.C.j(4, FR.PP.tG(H.ty()), "Preparing upsert statement.", new object[0]);
			}
			result = H.y(table, columns, indexes, out dataTable);
			return result;
		}

		protected internal override void tW(global::System.Data.DataTable dataTable, object[] tuple)
		{
			// Row handling is left entirely to H.tj, which receives the same buffer table that H.y
			// created.
			this.H.tj(dataTable, tuple);
		}
	}
}
