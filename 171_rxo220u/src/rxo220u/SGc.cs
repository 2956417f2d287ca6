/*
 * Lists site templates. HQ clears the templates collection, sets up a Sue client around itself and
 * calls w(). Wk adds an SGS holding the name and description of each template it is given. After
 * SuB.q, HQ writes one output row per collected template through WriteTemplate. The context is
 * kept in a field because WriteTemplate reads it after the request, and SGS is the name and
 * description pair stored in the collection.
 */
using cefs;

namespace rxo220u
{
    internal class SGc : fV, SGJ
    {

        private Sue client;
        private cef context;

        public void HQ(cef context)
        {
            this.context = context;
            this.client = new Sue(this);
            SuB.G(context, this.client);
            bool flag = !pO.S();
            if (!flag)
            {
                pO.rA(context, null);
                this.client.mQ("UsePlatformHTTPClient=true");
            }
            // Clearing first keeps templates from an earlier HQ call on the same instance from
            // being written a second time.
            this.templates.Clear();
            try
            {
                this.client.w();
            }
            catch (SGu requestError)
            {
                // SGu errors go to SuB.m and SuB.p. Other Af errors are passed to SuB.m and
                // rethrown, which skips SuB.q and the row loop.
                SuB.m(context, this.client, requestError);
                SuB.p(context, requestError);
            }
            catch (Af error)
            {
                SuB.m(context, this.client, error);
                throw;
            }
            SuB.q(context, this.client);
            // The rows are written after SuB.q. If SuB.p returns instead of throwing, templates
            // gathered before the failure are still written.
            for (int index = 0; index < this.templates.O(); index++)
            {
                this.WriteTemplate((SGS)this.templates.C(index));
            }
        }

        public string yg()
        {
            string description = "";

            return description;
        }

        public void eM(int code, string message)
        {
        }

        public void sD(string name, string value, string type, bool flag, string text)
        {
        }

        public void sI(string name, string value, string type, string url, string text)
        {
        }

        public void sH(string name, string value, string type, string url, int count)
        {
        }

        public void L(string name, int first, int second, string value, string type, string url, string title, int count, string text)
        {
        }

        public void ek(string name, string value)
        {
        }

        /// <summary>
        /// Only name and description are kept. id and title are not stored in the SGS.
        /// </summary>
        public void Wk(string id, string name, string title, string description)
        {
            SGS template = new SGS(name, description);
            this.templates.Add(template);
        }

        private void WriteTemplate(SGS template)
        {
            // A null entry produces no row.
            if (template != null)
            {
                this.context.aa("template", template.H);
                this.context.aa("description", template.R);
                this.context.aN(template.H, template.R);
            }
        }

        private cup templates = new cup();
    }


    /// <summary>
    /// Holds one template's name in H and its description in R. The parameterless constructor
    /// leaves both null.
    /// </summary>
    internal sealed class SGS
    {

        public string H;
        public string R;

        internal SGS()
        {
        }

        internal SGS(string name, string description)
        {
            this.H = name;
            this.R = description;
        }
    }

}
