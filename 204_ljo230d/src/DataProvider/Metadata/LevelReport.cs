/*
 * Renders a report as text by passing itself and its level to a ReportFormatter.
 */
using System.Data.Common;
using System.Data.Odbc;

namespace DataProvider.Metadata
{
   class LevelReport : ReportBase {
      /// <summary>
      /// Starts at 1 and is read anew on every ToString call.
      /// </summary>
      internal int Level = 1;
      internal LevelReport() : base() {
      }
        public override string ToString() {
            ReportFormatter formatter = new ReportFormatter((ReportBase)this, Level);
            string result = formatter.ToString();
            return result;
        }
   }
}
