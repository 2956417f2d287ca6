/*
 * Runs a named stored procedure. After base setup, it copies the request inputs into P, records
 * the operationname input and adds the connection object from For.E. It then clears O and hands P
 * to dl together with the value that FoT.U derives from the operation name. Unlike the
 * neighbouring operations, this class does not implement the row callback interface and has no Ie.
 */
using System;
using rfo150q.rfp120q;
using SelneVio.cd;

namespace rfo150q
{
    class FBG : FoT, Hs
    {
        private String operationName = "";
        public void Gm(FDX input)
        {
            Y(input);
            FvE.z(input.We(), this.P, false);

            String operation = input.WO("operationname");
            this.operationName = operation;

            this.P.PS("connectionobject", For.E(input));
            this.O.Clear();

            ((FDU)(input)).dl(FoT.U(this.operationName), this.P);
        }

        public String Pm()
        {
            FwY info = new FwY();

            info.vf("<rsb:info                     desc='Executes a stored procedure.'>");
            info.vf("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
            info.vf("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.vf("<output name='id'             desc='Id of the returned entity.' />");
            info.vf("<output name='*'              desc='Entities may be returned with many values.' />");
            info.vf("</rsb:info>");

            String result = info.ToString();
            return result;
        }
    }
}
