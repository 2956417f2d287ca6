/*
 * VML gives its base class the operation objects, with VMP returned for two of them, and the csv
 * extension. fT builds the target file name for an insert. The table comes from the Table input,
 * or from the query when LA.LU chooses that, and the suffix that LA.a returns is cut off its end.
 * In FilePerBatch mode the name is built from the current batch file. Otherwise the bare table
 * name is used.
 */
using System;
using MelmeTro;
namespace dwo240f
{
    class VML : VEq
    {
        protected internal override RSBOperation Ir()
        {
            RSBOperation a = new VMV();
            return a;
        }
        protected internal override RSBOperation Ik()
        {
            RSBOperation a = new VMP();
            return a;
        }
        protected internal override RSBOperation IP()
        {
            RSBOperation a = new VMP();
            return a;
        }
        protected internal override string IC()
        {
            string a = "csv";
            return a;
        }

        protected internal override string fT(RSBContext a)
        {
            string table = LA.LU(a.GetInput("Table"), ((gZr)a.GetObject("query")).b().uY());
            string insertMode = LA.LU(a.GetInput("InsertMode"), "SingleFile");
            string extension = null;

            // If cutting off the suffix throws, the exception is swallowed and table and extension
            // keep whatever values they had reached.
            try
            {
                if (table != null)
                {
                    extension = LA.a(table);
                    table = JqD.Q(table, 0, table.Length - extension.Length);
                }
            }
            catch (Exception) { }


            string file = "";

            if(LA.NL(insertMode, "FilePerBatch")) 
            {
                VMr.tu currentFile = VMV.y(a);
                string batchNamingConvention = LA.LU(a.GetInput("BatchNamingConvention"), "Timestamp_BatchNumber");
                bool createBatchFolder = LA.LS(a.GetInput("CreateBatchFolder"), true);

                if (createBatchFolder) 
                {
                    file = table + "/";
                }

                // Any convention other than TableName_BatchNumber, including the
                // Timestamp_BatchNumber default, uses currentFile.m.DI(""). For example, with
                // CreateBatchFolder true, TableName_BatchNumber, table orders and Q equal to 3,
                // the name is orders/orders_3 before the extension step.
                if (LA.NL(batchNamingConvention, "TableName_BatchNumber")) 
                {
                    file = file + table + "_" + currentFile.Q;
                } 
                else 
                {
                    file = file + currentFile.m.DI("") + "_" + currentFile.Q;
                }
            } 
            else if(!LA.Gh(table)) 
            {
                file = table;
            } 
            else 
            {
                // In SingleFile mode, a table that passes LA.Gh yields an empty name, and the
                // extension step is skipped.
                return "";
            }

            // When LA.a finds no usable suffix on the built name, the table's stripped suffix is
            // appended, with .csv as LA.LU's second argument. extension is still null here when
            // table was null.
            if(LA.Gh(LA.a(file))) 
            {
                file = file + LA.LU(extension, ".csv");
            }

            return file;
        }
    }
}
