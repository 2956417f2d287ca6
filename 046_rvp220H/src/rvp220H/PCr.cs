/*
 * Holds message texts for errors raised through a shared instance. H builds an SFC through SnF.x
 * using the singleton U. UY returns the message text d unless a equals SnF.t and the map holds a
 * non-empty replacement for d.
 */
namespace rvp220H {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.Security.Cryptography;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    internal class PCr : SXo {
        protected internal PCr() {
            
            // The field initializer, which sets messages to null, runs before this constructor
            // body, so this assignment is the value that remains.
            this.messages = new Cdl<string, string>();
            // Each key is the message text itself, and each replacement here is empty, so UY keeps
            // the original text for these keys.
            messages.pZ("Column '{0}' is required.", "");
            messages.pZ("Operator '{0}' not supported.", "");
            messages.pZ("The IncludeFile property supports glob patterns. For example, if you want to specify the .csv file, you need to set the property as '*.csv' to avoid errors in future versions.", "");
        }

        #region Public Methods
        public static SFC H(string a, string d, params object[] f)
        {
            SFC e = SnF.x(PCr.U, a, d, f);
            return e;
        }

        /// <summary>
        /// The replacement applies only when a equals SnF.t and the lookup for d is non-empty. In
        /// every other case d is returned unchanged.
        /// </summary>
        public string UY(string a, string d)
        {

            string topText = d;

            if (a.Equals(SnF.t))
            {
                string msg = messages.P(d);
                if (!ShP.wL(msg))
                {
                    topText = msg;
                }
            }

            return topText;
        }

        Cdl<string, string> messages = null;

        /// <summary>
        /// Created during static initialization and passed by H to SnF.x for every error built
        /// here.
        /// </summary>
        public static PCr U = new PCr();
        #endregion
    }

}
