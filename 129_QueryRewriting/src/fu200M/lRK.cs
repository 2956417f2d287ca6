/*
 * Builds a get request for the search jobs endpoint by appending a JSON, count-one query path to
 * the inherited Y prefix. The constructor does nothing.
 */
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
    /// Gets database-level information.
    /// </summary>
    internal class lRK : lQl
    {
        
        public override void NU()
        {
            this.r = "get";
            // count=1 limits the listing to a single job entry.
            this.cpv = this.Y + "services/search/jobs?output_mode=json&count=1";
        }
        
        public lRK()
        {
        }
    }
}
