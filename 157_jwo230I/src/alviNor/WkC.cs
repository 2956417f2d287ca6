/*
 * Ug starts a Reports query by passing a new Wks to V and calling C(0). When the table carries
 * rows@next, it instead parses that value into an offset for C, or calls w when N.Xl() is false.
 */
namespace alviNor
{
    #region Using directives
    #endregion
    internal class WkC : Wiz, LP
    {
        public string Uy()
        {
            return null;
        }
        public void Ug(WWY table)
        {
            string next;
            XW(table);
            V();
            next = table.dd("rows@next");
            int offset;
            if (!sR.TV(next))
            {
                offset = sR.Rm(next, 0);
                if (N.Xl())
                {
                    this.C(offset);
                }
                else
                {
                    w();
                }
                return;
            }
            V(new Wks());
            this.C(0);
        }
    }
}
