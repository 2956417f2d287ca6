/*
 * Holds message templates and a shared instance l. V returns the stored entry only when locale
 * equals KJ.O and tN.Iw rejects the lookup result; otherwise it returns the given message
 * unchanged. o passes l, the code, the message and the arguments to KJ.X and returns the resulting
 * WP.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CultureInfo = System.Globalization.CultureInfo;
using CompareOptions = System.Globalization.CompareOptions;
using NumberFormatInfo = System.Globalization.NumberFormatInfo;
using DateTimeFormatInfo = System.Globalization.DateTimeFormatInfo;
using System.Xml.Serialization;
namespace fu200M
{
    internal class lRR : M
    {
        
        private UNB<System.String, System.String> messages = null;
        
        protected internal lRR()
        {
            messages = new UNB<System.String, System.String>();
            // Each key maps to an identical string, so a lookup hits only when the message text
            // matches a key exactly.
            messages.f("{0} column is required in INSERT statement.", "{0} column is required in INSERT statement.");
            messages.f("{0} operator is not supported.", "{0} operator is not supported.");
            messages.f("{0} is required in WHERE clause.", "{0} is required in WHERE clause.");
            messages.f("{0} connection parameter is required.", "{0} connection parameter is required.");
            messages.f("Invalid Datetime format specified (\" + {0} + \")", "Invalid Datetime format specified (\" + {0} + \")");
        }
        
        public System.String V(System.String locale, System.String message)
        {
            System.String result = message;
            if (locale.Equals(KJ.O))
            {
                System.String translated = messages.s(message);
                if (!tN.Iw(translated))
                {
                    result = translated;
                }
            }
            return result;
        }
        
        public static WP o(System.String code, System.String message, params System.Object[] args)
        {
            return KJ.X(lRR.l, code, message, args);
        }
        
        /// <summary>
        /// Shared instance that o passes to KJ.X.
        /// </summary>
        public static lRR l = new lRR();
    }
}
