/*
 * Record type that can be built with no arguments, from text alone, or from a number and text.
 */
using System.Data.Common;
using QueryDesigner = Microsoft.ReportingServices.QueryDesigners.GenericQueryDesigner;
using Microsoft.ReportingServices.DataExtensions;
using System.Windows.Forms;

namespace App.Records{
internal class FlexibleRecord:RecordBase{
 /// <summary>
 /// Passes zero to the base constructor that takes a single argument.
 /// </summary>
 public FlexibleRecord()
 :base(0){
}
 public FlexibleRecord(int number,string text)
 :base(number,text){
}
 public FlexibleRecord(string text)
 :base(text){
}
}
}
