/*
 * Inserts a new entry at the url input and reports the reply's fields as outputs. The body is the
 * raw entry input, or, when Bh holds for that input, an Atom entry built by BuildEntryXml from the
 * title, subtitle, author and content inputs. The reply goes to ProcessFeed from
 * EntryOperationBase with the title "New entry inserted".
 */
using System;

namespace GmailConnector {
internal class EntryInsertOperation : EntryOperationBase, IOperation {

    public void Execute(IRequestContext context) {
        if (OperationHelper.S())
        {
            OperationHelper.KT(context, (string[]) null);
        }
        this.w = context;
        string authorization = this.c(context, context.tE("service"));
        string url = context.tE("url");
        string entry = "";
        // A usable entry input wins outright, and the separate entry inputs are then ignored, as
        // GetDescription states.
        if (OperationHelper.Bh(context.tE("entry"))) 
        {
            entry = this.BuildEntryXml(context);
        }
        else
        {
            entry = context.tE("entry");
        }
        string response = null;
        try
        {
            // Unlike EntryDeleteOperation, no status check follows this call, so success is set as
            // soon as the call returns.
            response = this.m(DocsConstants.ctb, entry, authorization, url);
        }
        catch (GoogleApiException exception)
        {
            if (!OperationHelper.Bh(response))
            {
                throw new OperationException(response);
            }
            throw new OperationException(exception);
        }
        context.ps("success", "true");
        // ProcessFeed replaces the inherited Feed reader with one over this reply before walking
        // it.
        this.ProcessFeed(context, "New entry inserted", null, response);
    }

    /// <summary>
    /// Builds an Atom entry in the order title, subtitle, author, content, passing each value
    /// through Bq first. An element is left out when Bh holds for its input. Example: title
    /// "Notes", content "hi" and no contenttype give a title element and a content element with
    /// type='text', and no subtitle or author.
    /// </summary>
    public String BuildEntryXml(IRequestContext context) {
        DescriptionBuilder xml = new DescriptionBuilder();
        string title = context.tE("title");
        string subtitle = context.tE("subtitle");
        string content = context.tE("content");
        string contentType = context.tE("contenttype");
        string authorName = context.tE("authorname");
        string authorEmail = context.tE("authoremail");
        xml.Dt("<?xml version='1.0' encoding='utf-8'?>");
        xml.Dt("<entry xmlns='http://www.w3.org/2005/Atom'>");
        if (OperationHelper.Bh(title) == false) {
            xml.Dt("<title>" + OperationHelper.Bq(title) + "</title>");
        }
        if (OperationHelper.Bh(subtitle) == false) {
            xml.Dt("<subtitle>" + OperationHelper.Bq(subtitle) + "</subtitle>");
        }
        // A single author element holds name and email together. It appears when either value is
        // usable and contains only the usable parts.
        if ((OperationHelper.Bh(authorName) == false) || (OperationHelper.Bh(authorEmail) == false)) {
            xml.Dt("<author>");
            if (OperationHelper.Bh(authorName) == false) {
                xml.Dt("<name>" + OperationHelper.Bq(authorName) + "</name>");
            }
            if (OperationHelper.Bh(authorEmail) == false) {
                xml.Dt("<email>" + OperationHelper.Bq(authorEmail) + "</email>");
            }
            xml.Dt("</author>");
        }
        // contenttype is lower-cased when content is present, and content given without contenttype
        // uses the default text type.
        if (OperationHelper.Bh(content) == false) {
            if (OperationHelper.Bh(contentType)) {
                contentType = "TEXT";
            }
            // A contenttype given without content is dropped together with the content. For
            // example, "HTML" becomes type='html'.
            xml.Dt("<content type='" + OperationHelper.Bq(contentType.ToLower()) + "'>" + OperationHelper.Bq(content) + "</content>");
        }
        xml.Dt("</entry>");
        return xml.ToString();
    }

    /// <summary>
    /// The shared service, url and output fragments from EntryOperationBase are listed first, then
    /// the inputs that BuildEntryXml reads.
    /// </summary>
    public String GetDescription() {
        DescriptionBuilder snb = new DescriptionBuilder();
        snb.Dt("<rsb:info desc='Insert a new entry.'>");
        snb.Dt(DocsConstants.g);
        snb.Dt(EntryOperationBase.ServiceInputDefinition);
        snb.Dt( EntryOperationBase.UrlInputDefinition);
        snb.Dt( DocsConstants.J);
        snb.Dt( DocsConstants.F);
        snb.Dt( DocsConstants.l);
        snb.Dt( EntryOperationBase.IdOutputDefinition);
        snb.Dt( EntryOperationBase.TitleOutputDefinition);
        snb.Dt( EntryOperationBase.UpdatedOutputDefinition);
         snb.Dt( EntryOperationBase.EditLinkOutputDefinition);
        snb.Dt( DocsConstants.y);
        snb.Dt("<input  name=authorname     desc='The name of the author of the entry. Note that not all Google services support this.' />");
        snb.Dt("<input  name=authoremail    desc='The author&apos;s email address. Note that not all Google services support this.' />");
        snb.Dt("<input  name=title          desc='The title of the entry.' required='true' />");
        snb.Dt("<input  name=content        desc='The content of the entry.' required='true' />");
        snb.Dt("<input  name=contenttype    desc='The type of the content (TEXT, HTML, or XHTML).' values='TEXT,HTML,XHTML' default='TEXT' />");
        snb.Dt("<input  name=subtitle       desc='The subtitle of the entry.'  />");
        snb.Dt("<input  name=entry          desc='The atom entry to insert. If this is provided the other entry elements are ignored.' />");
        snb.Dt("<output name=author_name    desc='The entry author&apos;s name.' />");
        snb.Dt("<output name=author_email   desc='The entry author&apos;s email.' />");
        snb.Dt("<output name=content        desc='The content for this entry.' />");
        snb.Dt("<output name=title          desc='The title for this entry.' />");
        snb.Dt("<output name=success        desc='Boolean indication of successful insert.' />");
        snb.Dt("<output name=updated        desc='The date and time this entry was last updated.' />");
        snb.Dt("<output name=*              desc='Other output is determined by the service being accessed.' />");
        snb.Dt("</rsb:info>");
        return snb.ToString();
    }
    public EntryInsertOperation() {
    }
}
}
