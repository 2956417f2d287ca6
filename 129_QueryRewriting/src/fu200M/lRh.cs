/*
 * Keeps a static map from resource names to per-operation URL templates, and turns error responses
 * into WP exceptions. The static constructor fills the map. d looks for a "messages": key and
 * passes the response to UxM.h with a range starting after that key. Without the key, d uses tN.pF
 * of the error. It always ends by throwing.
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
    /// <summary>
    /// Helper Class to map urls to objects
    /// </summary>
    internal class lRh
    {
        
        /// <summary>
        /// Keyed by resource name and then by NeV operation. Each entry lists one or more templates
        /// with {sid}, {name} or {datamodelid} placeholders.
        /// </summary>
        public static UNB<System.String, UNB<NeV, System.String[]>> e;
        
        static lRh()
        {
            lRh.Initialize();
        }
        
        private static void Initialize()
        {
            // The null check keeps a second call from rebuilding the map.
            if (e == null)
            {
                e = new UNB<System.String, UNB<NeV, System.String[]>>();
                UNB<NeV, System.String[]> urls = new UNB<NeV, System.String[]>();
                // mR has both a collection template and a single-item template.
                urls.f(NeV.mR, new System.String[] { "services/search/jobs", "services/search/jobs/{sid}" });
                urls.f(NeV.hy, new System.String[] { "services/search/jobs" });
                urls.f(NeV.od, new System.String[] { "services/search/jobs/{sid}" });
                urls.f(NeV.YzU, new System.String[] { "services/search/jobs/{sid}" });
                e.f("searchjobs", urls);
                urls = new UNB<NeV, System.String[]>();
                urls.f(NeV.mR, new System.String[] { "services/search/jobs/{sid}/results" });
                e.f("searchjobsresults", urls);
                urls = new UNB<NeV, System.String[]>();
                urls.f(NeV.mR, new System.String[] { "services/datamodel/model", "services/datamodel/model/{name}" });
                urls.f(NeV.hy, new System.String[] { "services/datamodel/model" });
                urls.f(NeV.od, new System.String[] { "services/datamodel/model/{name}" });
                urls.f(NeV.YzU, new System.String[] { "services/datamodel/model/{name}" });
                e.f("datamodels", urls);
                urls = new UNB<NeV, System.String[]>();
                // datasets uses the same model-by-id template for all four operations.
                urls.f(NeV.mR, new System.String[] { "services/datamodel/model/{datamodelid}" });
                urls.f(NeV.hy, new System.String[] { "services/datamodel/model/{datamodelid}" });
                urls.f(NeV.od, new System.String[] { "services/datamodel/model/{datamodelid}" });
                urls.f(NeV.YzU, new System.String[] { "services/datamodel/model/{datamodelid}" });
                e.f("datasets", urls);
            }
        }
        
        /// <summary>
        /// Parses a 4XX error to pass a valid exception back to the user.
        /// </summary>
        public static void d(System.String response, System.Int32 statusCode, System.Exception error)
        {
            System.String message = "";
            System.Int32 start = response.IndexOf("\"messages\":");
            if (start > -1)
            {
                // The range ends at the first } after the key, so with nested objects it stops
                // inside the first one.
                System.Int32 end = response.IndexOf('}', start);
                // When the key exists but no } follows it, message stays empty.
                if (end > -1)
                {
                    message = UxM.h(response, start + "\"messages\":".Length, end);
                }
            }
            else
            {
                message = tN.pF(error);
            }
            // String.Concat turns a status of 400 into "400", the first argument of WP.
            throw new WP(System.String.Concat(statusCode), message);
        }
    }
}
