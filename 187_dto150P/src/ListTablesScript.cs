/*
 * Script that lists table names. After Initialize it collects the names yielded by the enumerator
 * of the GetTables map, sorts them when there are two or more, and sends each one as a TableName
 * value through output.Ht, followed by output.fl. HX returns its rsb:info descriptor.
 */
using rsbdto150P;

namespace dto150P
{
  internal class ListTablesScript: ExcelServicesScriptBase, BG
   {
     public void rj(yxw a)
     {
       Initialize(a);
       yrt<string, yrP> tables = this.GetTables(a);
       yrU names = new yrU();
       yrj enumerator = tables.u();
       while (enumerator.Iz())
       {
         string name = (string)enumerator.ID();
         names.Add(name);
       }

       if (names.Count > 1)
       {
         names.Sort();
       }

       for (int index = 0; index < names.d(); index++)
       {
         output.Ht("TableName", (string)names.R(index));
         output.fl();
       }
     }

   public string HX()
     {
       yqV a = new yqV();
       a.cD("<rsb:info                     desc='Lists the entities in OData.'>");
       a.cD("<input name='*'               desc='There may be several inputs.' />");
       a.cD("<output name='TableName'     desc='The name of the item.' />");
       a.cD("</rsb:info>");
       string c = a.ToString();
       return c;
     }
   }
}
