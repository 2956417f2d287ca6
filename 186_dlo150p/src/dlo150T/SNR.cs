/*
 * Fetches one part of a message. oC rejects the call when SKh.m() returns true, stores item in C,
 * sets up a GSZ from item with SLU.N, SLU.U and 1, and then calls y. uQ returns the rsb:info
 * markup for selecting the part and for its content, filename and size outputs.
 */
using dlo150T;

namespace dlo150T
{
    internal class SNR : SLU, yU
    {
        public void oC(SaO item)
        {
            if (SKh.m())
            {
                throw SLp.l("MailGetPart", "This operation is not supported on the GAE platform.");
            }
            this.C = item;
            GSZ operation = new GSZ(item);
            operation.g(SLU.N);
            operation.q(SLU.U);
            operation.s(1);
            operation.y();
        }

        public string uQ()
        {
            SID sid = new SID();
            sid.Xp("<rsb:info desc='Gets the message part specified by messageID and PartID from the server.'>");
            sid.Xp(SLU.l);
            sid.Xp(SLU.A);
            sid.Xp(SLU.B);
            sid.Xp("<input name=mailbox         desc='The mailbox where the message is located.' default='Inbox' required=true />");
            sid.Xp("<input name=id              desc='The ID of the message containing the attachment.' required=true default='1'/>");
            // The markup requires either partid or partfilename, but oC makes no such check before
            // calling y.
            sid.Xp("<input name=partid          desc='The part ID of the part to retrieve.  Either partid or partfilename must be defined.' />");
            sid.Xp("<input name=partfilename    desc='The part filename of the part to retrieve. Either partid or partfilename must be defined.' />");
            // By these descriptions, localfile names where the part data is stored, as an
            // alternative to the content output.
            sid.Xp("<input name=localfile       desc='The localfile where the part data is stored.' />");
            sid.Xp("<output name=content        desc='The binary content of the message part.' />");
            sid.Xp("<output name=filename       desc='The filename of the message part.' />");
            sid.Xp("<output name=size           desc='The size of the message part.' />");
            sid.Xp("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
            sid.Xp("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
            sid.Xp("</rsb:info>");
            string text = sid.ToString();
            return text;
        }

    }
}
