/*
 * Exec builds a schema script for one table and hands it to one of three outputs. It sets two
 * temporary connection settings, builds the schema and the column list while they hold, then
 * clears them, so only IO.X and GetColumns run under those values. The AggregateFiles setting
 * decides which operation names go to the script builder. The script then goes to the context
 * stream's kZ, into the FileData output, or to gsA.Q with the file name, and a success row is
 * pushed.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    class VMA : VMJ, RSBOperation
    {
        public void Exec(RSBContext context)
        {
            o(context);

            fk connection = (fk)context.GetObject("connection");
            connection.G(hD.V, "CreateSchema");

            JDW stream = (JDW)context.GetObject("stream:FileStream");

            string tableName = context.GetInput("TableName");
            string fileName = context.GetInput("FileName");

            if (!LA.Gh(fileName))
            {
                connection.G(hD.W, "CreateSchema");
            }

            DJf schema;
            XM columns;
            string script;

            // Both settings have to be in place before IO.X and GetColumns below. A failure while
            // setting them is rethrown through VNJ.b, with LA.hx(ex) formatted into the message.
            try
            {
                connection.Js("_ignore_generateschemafiles", "true");
                connection.Js("_TableName", tableName);
            }
            catch (Exception ex)
            {
                throw VNJ.b("", "Cannot create schema. {0}", LA.hx(ex));
            }

            schema = IO.X(connection, connection.WD(), connection.WJ(), tableName, true, true);
            columns = GetColumns(connection, tableName);
            

            // Without this reset, the connection would keep the values set above for whatever runs
            // on it next. A failure is reported the same way as above.
            try
            {
                connection.Js("_ignore_generateschemafiles", "false");
                connection.Js("_TableName", "");
            }
            catch (Exception ex)
            {
                throw VNJ.b("", "Cannot create schema. {0}", LA.hx(ex));
            }

            string selectOperation = null;
            string insertOperation = null;
            string updateOperation = null;
            string deleteOperation = null;

            // In aggregate mode only the select operation is named, and the insert, update and
            // delete names stay null for the script builder. Otherwise all four csvprovider
            // operations are passed.
            if (LA.LS(connection.Wu("AggregateFiles"), false))
            {
                selectOperation = "csvproviderCSVOPTIONSWRAPPER";
            }
            else
            {
                selectOperation = "csvproviderGet";
                insertOperation = "csvproviderAdd";
                updateOperation = "csvproviderMerge";
                deleteOperation = "csvproviderDelete";
            }

            script = IO.X(schema, columns.x(), null, selectOperation, insertOperation, updateOperation, deleteOperation, null, LA.LS(connection.Wu("UseSimpleNames"), false));

            if (stream != null)
            {
                // Exceptions from the stream are swallowed, so the result output below is set to
                // success even when this write fails.
                try
                {
                    stream.kZ(LA.hj(script));
                }
                catch (Exception)
                {
                }
            }
            else if (!LA.Gh(fileName))
            {
                context.SetOutput("FileData", LA.sW(script));
            }
            else
            {
                gsA.Q(context, script, fileName, 2, false);
            }

            context.SetOutput("result", "success");
            context.PushItem();
        }

        /// <summary>
        /// GetColumns keeps a column only when its w() value equals the table name, ignoring case,
        /// and result.w(column.U(), column.BE()) returns false. A column whose U() and BE() values
        /// result already reports is therefore not added again.
        /// </summary>
        private XM GetColumns(fk connection, string table)
        {
            XM result = new XM();
            string lowerTable = table.ToLower();
            DDW[] columns = IO.o(connection, table);

            foreach (DDW column in columns)
            {
                if (column.w().ToLower().Equals(lowerTable) && !result.w(column.U(), column.BE()))
                {
                    result.n(column);
                }
            }

            return result;
        }

        public string Info()
        {
            string info = "";
            return info;
        }
    }
}
