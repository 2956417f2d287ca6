/*
 * Builds a get-deleted request for one table. It reads the parsed query from the language service
 * and copies the query's table and deletion window into the parameter set P. It then runs an Fqw
 * call that hands each result row to Ie, which pushes that row's id as an output. The window start
 * is required, and the end falls back to the current time.
 */
using System;
using rfo150q.rfp120q;
using SelneVio.cd;

namespace rfo150q
{
    class FBF : FoT, Hs, oC
    {
        public void Gm(FDX input)
        {
            Y(input);

            FAo languageService = (FAo)l.Wj("language.service");
            FKE query = languageService.WX("_query");

            this.P.PS("objectname", query.ve("table"));

            // A missing or empty start aborts with FDE before any request is sent.
            String startDate = query.ve("SFGetDeletedStart");
            bool check = !FvE.Bj(startDate);
            if (check == false)
            {
                throw new FDE("InvalidGetDeletedQuery", "The SystemModstamp must be specified to get deleted rows. Please use the query of the form: GETDELETED FROM [TableName] WHERE SystemModstamp > 2013-05-10T15:00:00.");
            }

            this.P.PS("startdate", startDate);

            // Unlike the start, an empty end is allowed; it is replaced by the current time
            // formatted with es("").
            String endDate = query.ve("SFGetDeletedEnd");
            check = FvE.Bj(endDate);
            if (check == false)
            {
                this.P.PS("enddate", endDate);
            }
            else
            {
                FvG now = FvG.E();
                this.P.PS("enddate", now.es(""));
            }

            // O is cleared so that rows left from an earlier run are not counted with this one.
            O.Clear();

            ((FDU)(input)).tu(new Fqw(), this.P, this);
        }

        public String Pm()
        {
            FwY info = new FwY();
            info.vf("<rsb:info                     desc='Retrieves deleted entities for a given table.'>");
            info.vf("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.vf("<output name='id'             desc='Id of the returned entity.' />");
            info.vf("<output name='*'              desc='Entities may be returned with many values.' />");
            info.vf("</rsb:info>");

            String result = info.ToString();
            return result;
        }

        public void Ie(FKE row)
        {
            l.dO("id", row.ve("id"));
            l.WP();
        }
    }
}
