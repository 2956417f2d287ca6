/*
 * Record type constructed only from a number and text, both passed straight to the base
 * constructor.
 */
using System.Data.Common;
using QueryDesigner = Microsoft.ReportingServices.QueryDesigners.GenericQueryDesigner;
using Microsoft.ReportingServices.DataExtensions;
using System.Windows.Forms;

namespace App.Records{
internal class NumberedRecord:RecordBase{
 public NumberedRecord(int number,string text)
 :base(number,text){
}
}
}
