/*
 * Describes the fields of one list. HQ builds an SGI handler around itself and an SGR request,
 * then issues a GET for the list's getbytitle('{0}')/Fields URL. After the request it throws any
 * error the handler holds. BW receives one entry per field and writes its known keys into output
 * columns as it meets them. It holds the taxonomy ids and output type in locals until the loop
 * ends. It then either adds the three taxonomy columns or writes type again for calculated fields,
 * before FL emits the row. The context must be stored before the request because BW writes rows
 * into it.
 */
using cefs;
using System.Runtime;

namespace rxo220u
{
    internal class SOe : fV, SOp
    {

        private cef context;


        public void HQ(cef context)
        {
            // BW has no context parameter, so the field must be set before request.Y can lead to
            // BW calls.
            this.context = context;

            SGI handler = new SGI(this, false);
            SGR request = new SGR(context, handler);
            // q() runs before request.T() is read to build the Fields URL.
            request.q();
            string listName = context.kc("list");
            // The list check comes after q() but before any URL is built or any request is sent.
            bool flag = !pO.YF(listName);
            if (!flag)
            {
                throw SGd.R("SharePointException", "A list name must be specified.", new object[0]);
            }
            string format = request.T() + "/lists/getbytitle('{0}')/Fields";
            string[] args = new string[1];
            args[0] = listName;
            // The list name goes through request.Y before it fills {0}, so the URL is built from
            // request.Y's result rather than the raw input.
            string url = pO.rr(format, request.Y(args));
            request.Y(context, url, "GET", null);
            // The handler's error is checked only after request.Y returns, and it is thrown as it
            // stands.
            flag = handler.R() == null;
            if (!flag)
            {
                throw handler.R();
            }
        }

        public string yg()
        {
            string description = "";

            return description;
        }

        public void BW(SGe entry)
        {
            // These locals start as null for every entry, so taxonomy ids or an output type from
            // one field never carry into the next field's row.
            string termStoreId = null;
            string termSetId = null;
            string anchorId = null;
            string fieldType = null;
            string outputType = null;
            bool flag;
            // Each key is compared through pO.QN against the names below in a fixed order, and it
            // lands in at most one branch. Keys matching none of them are skipped. Values are cast
            // to string, so a non-string value under a matched key throws.
            for (int index = 0; index < entry.u.O(); index++)
            {
                flag = !pO.QN("TypeAsString", (string)entry.u.C(index));
                if (!flag)
                {
                    // The raw type is written at once and also remembered, because the checks
                    // after the loop depend on it.
                    fieldType = (string)entry.n.C(index);
                    this.context.aa("type", (string)entry.n.C(index));
                }
                else
                {
                    flag = !pO.QN("MaxLength", (string)entry.u.C(index));
                    if (!flag)
                    {
                        this.context.aa("columnsize", (string)entry.n.C(index));
                    }
                    else
                    {
                        flag = !pO.QN("Title", (string)entry.u.C(index));
                        if (!flag)
                        {
                            this.context.aa("displayname", (string)entry.n.C(index));
                        }
                        else
                        {
                            flag = !pO.QN("InternalName", (string)entry.u.C(index));
                            if (!flag)
                            {
                                // A field whose internal name matches "id" through pO.QN is marked
                                // iskey "true". Every other field, for example one named "Title",
                                // gets "false".
                                string internalName = (string)entry.n.C(index);
                                this.context.aa("name", internalName);
                                flag = !pO.QN("id", internalName);
                                if (!flag)
                                {
                                    this.context.aa("iskey", "true");
                                }
                                else
                                {
                                    this.context.aa("iskey", "false");
                                }
                            }
                            else
                            {
                                flag = !pO.QN("Required", (string)entry.u.C(index));
                                if (!flag)
                                {
                                    this.context.aa("isrequired", (string)entry.n.C(index));
                                }
                                else
                                {
                                    flag = !pO.QN("Hidden", (string)entry.u.C(index));
                                    if (!flag)
                                    {
                                        this.context.aa("hidden", (string)entry.n.C(index));
                                    }
                                    else
                                    {
                                        flag = !pO.QN("ReadOnlyField", (string)entry.u.C(index));
                                        if (!flag)
                                        {
                                            this.context.aa("readonly", (string)entry.n.C(index));
                                        }
                                        else
                                        {
                                            flag = !pO.QN("FromBaseType", (string)entry.u.C(index));
                                            if (!flag)
                                            {
                                                this.context.aa("frombasetype", (string)entry.n.C(index));
                                            }
                                            else
                                            {
                                                flag = !pO.QN("SspId", (string)entry.u.C(index));
                                                if (!flag)
                                                {
                                                    // SspId, TermSetId, AnchorId and OutputType are only
                                                    // remembered here. They are written, or used to
                                                    // build the type, after the loop.
                                                    termStoreId = (string)entry.n.C(index);
                                                }
                                                else
                                                {
                                                    flag = !pO.QN("TermSetId", (string)entry.u.C(index));
                                                    if (!flag)
                                                    {
                                                        termSetId = (string)entry.n.C(index);
                                                    }
                                                    else
                                                    {
                                                        flag = !pO.QN("AnchorId", (string)entry.u.C(index));
                                                        if (!flag)
                                                        {
                                                            anchorId = (string)entry.n.C(index);
                                                        }
                                                        else
                                                        {
                                                            flag = !pO.QN("OutputType", (string)entry.u.C(index));
                                                            if (!flag)
                                                            {
                                                                outputType = (string)entry.n.C(index);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // For a taxonomy field the three remembered ids are written. Any of them the entry
            // lacked is written as null.
            flag = !pO.QN(fieldType, "TaxonomyFieldType");
            if (!flag)
            {
                this.context.aa("termstoreid", termStoreId);
                this.context.aa("termsetid", termSetId);
                this.context.aa("anchorid", anchorId);
            }
            else
            {
                // This test runs only when the field is not a taxonomy field.
                flag = !pO.QN(fieldType, "Calculated");
                if (!flag)
                {
                    // type is written a second time, in the form "Calculated(x)", where x is SGf.n
                    // applied to pO.Qw(outputType, 2).
                    this.context.aa("type", fieldType + "(" + SGf.n(pO.Qw(outputType, 2)) + ")");
                }
            }
            // FL runs once per entry, after the loop and the type-specific columns.
            this.context.FL();
        }
    }

}
