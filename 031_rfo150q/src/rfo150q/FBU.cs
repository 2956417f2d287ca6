/*
 * Lists the tables that the connection can see. It copies the inputs into P, adds the connection
 * object, clears O and runs an Fql call with itself as the row callback. Ie then pushes a table
 * row only when that row's queryable value is true, ignoring case.
 */
using System;
using SelneVio.cd;

namespace rfo150q
{
    class FBU : FoT, Hs, oC
    {
        public void Gm(FDX input)
        {
            Y(input);
            FvE.z(input.We(), this.P, false);
            this.P.PS("connectionobject", For.E(input));

            O.Clear();

            ((FDU)(input)).tu(new Fql(), this.P, this);
        }

        public String Pm()
        {
            FwY info = new FwY();

            info.vf("<rsb:info                     desc='Lists the tables available in Salesforce.'>");
            info.vf("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.vf("<output name='id'             desc='Id of the returned entity.' />");
            info.vf("<output name='*'              desc='Entities may be returned with many values.' />");
            info.vf("</rsb:info>");

            String result = info.ToString();
            return result;
        }

        public void Ie(FKE table)
        {
            // Every row is expected to carry queryable, because ToLower is called on it directly;
            // values such as True and TRUE both pass.
            bool notQueryable = !table.ve("queryable").ToLower().Equals("true");
            if (notQueryable == false)
            {
                l.WP();
            }
        }
    }
}
