/*
 * Sends a request built on the table's "/schema" URL and records success in the result. Any
 * failure is wrapped in pA, and the client's e() runs either way.
 */
using System;


namespace rho230R
{
    internal class DeleteTableSchemaAction : WAy, jH
    {
        public string Om()
        {
            string result = "";
            return result;
        }

        public void Ek(tEV input)
        {
            // M(input) runs first, because the TableName check and the URL below both read this.N.
            M(input);

            PropertyValidator.RequireProperty("TableName", this.N);
            // The URL is WiL.o(N) followed by the TableName value, then "/schema". For a TableName
            // of "t1" it ends in "t1/schema".
            string url = WiL.o(this.N) + this.N.lR("TableName");
            url += "/schema";

            WH request = new WH(this.N, this.q);
            request.xF(url);

            Wt client = new Wt(request);

            try
            {
                client.s();
                this.R.YX("Success", "true");
                this.R.qU();
            }
            catch (System.Exception ex)
            {
                throw new pA("ApacheHBaseDelete", "Delete failed: " + ex.Message);
            }
            finally
            {
                // Runs on success and on failure alike, so the client is always given e() after
                // s() is attempted.
                client.e();
            }
        }
    }
}
