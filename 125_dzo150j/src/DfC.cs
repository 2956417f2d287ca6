using Dfq = dzo150j.Dfq;
using dti665 = dsd750.DTd;
using Gxj = dsd750.GXj;
using dsd750;


namespace dzo150j
{
	/// <summary>
	/// Summary description for DfC.
	/// </summary>
	internal sealed class DfC : Dfq
	{
        #region Initializers

		/// <summary>
		/// The constructor
		/// </summary>
		public DfC() : base()
		{
            
		}

		#endregion

        /// <summary>
		/// Fires once the driver executes
        /// <seealso cref="Dfq.ff"/>
        /// </summary>
        public override void ff()
        {
            int errorCode = 0;
            string message = null;
            DfE.r(13, GetType(), message, ref errorCode);

            string name = DfE.s();
            string type = GXE.s(name);

            if (errorCode > 0)
            {
                this.dch = true;
            }
            else
            {
                this.j(type, "EvdeFen ODBC Driver For Google AdWords 2015");
            }

            base.ff();
        }
	}

}
