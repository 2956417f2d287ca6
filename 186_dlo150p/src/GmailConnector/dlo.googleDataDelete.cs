/*
 * Deletes a Google Data entry at the editlink input. Authorization comes from the service input,
 * and an If-Match header is built from the etag input. A GoogleApiException from the call is
 * rethrown as an OperationException. Success is reported only when cte equals 200 afterwards; any
 * other value raises an OperationException carrying this.r.
 */
using System;
using System.Text.RegularExpressions;

namespace GmailConnector {
internal class EntryDeleteOperation : EntryOperationBase, IOperation {

    public void Execute(IRequestContext context) {
        if (OperationHelper.S())
        {
            OperationHelper.KT(context, (string[]) null);
        }
        this.w = context;
        string authorization = this.c(context, context.tE("service"));
        string response = null;
        try 
        {
            JsonObject headers = new JsonObject();
            // If-Match "*" lets the delete proceed whatever the entry's current version is. A
            // supplied etag makes the delete conditional on that version.
            if (OperationHelper.Bh(context.tE("etag")))
            {
                headers.g("If-Match", "*");
            }
            else
            {
                headers.g("If-Match", context.tE("etag"));
            }
            // The body is empty, so only the editlink and the headers identify what is deleted.
            response = this.s(DocsConstants.o, "", authorization, context.tE("editlink"), headers);
        }
        catch (GoogleApiException exception)
        {
            if (!OperationHelper.Bh(response))
            {
                throw new OperationException(response);
            }
            throw new OperationException(exception);
        }
        // cte is checked after the try block, so a call that returns normally can still end in an
        // exception here.
        if (cte == 200) {
            context.ps("success", "true");
        } else {
            throw new OperationException(this.r);
        }
        context.pv("Entry deleted", null);
    }

    public String GetDescription() {
        DescriptionBuilder snb = new DescriptionBuilder();
        snb.Dt("<rsb:info desc='Delete an existing entry.'>");
        snb.Dt(DocsConstants.g);
        snb.Dt(EntryOperationBase.ServiceInputDefinition);
        snb.Dt(DocsConstants.J);
        snb.Dt(DocsConstants.F);
        snb.Dt(DocsConstants.l);
        snb.Dt(EntryOperationBase.IdOutputDefinition);
        snb.Dt(EntryOperationBase.TitleOutputDefinition);
        snb.Dt(EntryOperationBase.UpdatedOutputDefinition);
         snb.Dt(EntryOperationBase.EditLinkOutputDefinition);
        snb.Dt(DocsConstants.y);
        snb.Dt("<input  name='editlink'     desc='The edit link of the entry to delete. This can be obtained by a call to the googleDataSearch operation.' required='true' />");
        snb.Dt("<output name='success'      desc='Boolean indication of successful delete.' />");
        snb.Dt("</rsb:info>");
        return snb.ToString();
    }
    public EntryDeleteOperation() 
    {
    }
}
}
