/*
 * Does-nothing implementation of tBK. Every member ignores its arguments. Lookups that return
 * arrays give a fresh empty array, object results are null, the int result is 0 and the bool is
 * false. The void operations have empty bodies, so calls to this class produce no state and need
 * no particular order.
 */
namespace sx220t
{
    internal sealed class NPE : tBK
    {
        public tBK sg()
        {
          tBK result = null; return result;
        }
        public int sO()
        {
          int result = 0; return result;
        }
        public bool sQ()
        {
          bool result = false; return result;
        }
        /// <summary>
        /// A new zero-length array rather than null, so callers that loop over the result see no
        /// items and need no null check.
        /// </summary>
        public NtP[] sB()
        {
          NtP[] result = new NtP[0]; return result;
        }

        public Nas[] VV(string sourceName)
        {
          Nas[] result = new Nas[0];
          return result;
        }

        /// <summary>
        /// The scope, type and properties filters have no effect, because the result is always
        /// empty.
        /// </summary>
        public Nao[] yO(string source, string scope, string type, string[] properties)
        {
          Nao[] result = new Nao[0];
          return result;
        }

        public Nts[] Kh(string source, string catalog, string type)
        {
          Nts[] result = new Nts[0];
          return result;
        }

        public NaQ[] KL(string source, string catalog, string schema)
        {
          NaQ[] result = new NaQ[0];
          return result;
        }

        public NtZ[] yQ(string source, string catalog, string schema, int type)
        {
          NtZ[] result = new NtZ[0];
          return result;
        }

        public NaN[] Kg(string source, string catalog, string schema)
        {
          NaN[] result = new NaN[0];
          return result;
        }

        public NaF[] KO(string source, string catalog, string schema)
        {
          NaF[] result = new NaF[0];
          return result;
        }

        public Nar[] KQ(string source, string catalog, string schema)
        {
          Nar[] result = new Nar[0];
          return result;
        }

        /// <summary>
        /// Returns a null connection, so anything passed from here into Va, KB or Vh is also null.
        /// </summary>
        public tFt VI(NaL info)
        {
          tFt result = null; return result;
        }

        public Nax Va(tFt connection)
        {
          Nax result = null; return result;
        }

        /// <summary>
        /// Both the filter and the flags are ignored, and the result is null rather than an empty
        /// table.
        /// </summary>
        public tmL KB(tFt connection, Nam filter, int flags)
        {
          tmL viewsTable = null;
          return viewsTable;
        }

        public void sr()
        {

        }

        public void sF()
        {

        }

        public void sC()
        {

        }

        public void sJ()
        {

        }

        /// <summary>
        /// Does nothing whether allConnections is true or false.
        /// </summary>
        public void VE(bool allConnections)
        {

        }

        public void sZ()
        {

        }

        public void Uw()
        {

        }

        public void Uy()
        {

        }

        /// <summary>
        /// The timeout value is discarded, including zero or negative values.
        /// </summary>
        public void VP(int commandTimeout)
        {

        }

        public void Vh(tFt connection)
        {

        }
    }
}
