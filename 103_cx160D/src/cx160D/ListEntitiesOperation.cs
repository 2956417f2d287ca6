/*
 * Entity-listing operation on FNT. vs calls L, sets d to true, fills unset keys of n with the
 * shared defaults and then calls nY; iY describes the name, href and kind outputs.
 */
using evdefen.tds;
using evdefen.tdsutil;

namespace cx160D
{
    class ListEntitiesOperation : FNT,
        cr
    {
        public void vs(Fia f)
        {
            L(f);
            d = true;
            GraphOperationBase.ApplyDefaults(f, n);

            nY(f);
        }

        public string iY()
        {
            FDx s = new FDx();

            s.jO("<rsb:info               desc='Lists the entities in OData.'>");
            s.jO("<input name='*'         desc='There may be several inputs.' />");
            s.jO("<output name='name'     desc='The name of the item.' />");
            s.jO("<output name='href'     desc='The URL to the item.' />");
            s.jO("<output name='kind'     desc='The kind of item.' />");
            s.jO("</rsb:info>");

            return s.ToString();
        }
    }
}
