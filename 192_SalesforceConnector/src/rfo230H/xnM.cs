/*
 * Ql looks up a table name and connection from the context and passes them to gI.Uf; QK then sends
 * each item's value to gI.I with that result.
 */
using System.Data.Common;
using System.Data.SqlTypes;
using System.Windows.Forms;
using rfo230H;
using System.Data.Odbc;
using System.Data.OleDb;

namespace rfo230H
{
	internal class xnM : xny
	{
		public override void Ql(AVM context)
		{
			this.C = context.yE("transform:tableName");
			this.Y = gI.Uf((ft)context.wA("connection"), this.C);
		}

		public override void QK(xRV item)
		{
			// Ql must run first, because Y stays null until Ql sets it.
			gI.I((xxu)(object)item.iJ(), this.Y, "other:internalname");
			this.n = true;
		}

		/// <summary>
		/// Stays true until the first QK call.
		/// </summary>
		public override bool Ty()
		{
			return this.alwaysPending || !this.n;
		}

		protected internal VQ Y;

		protected internal string C;

		protected internal bool n = false;

		private bool alwaysPending = false;
	}
}
