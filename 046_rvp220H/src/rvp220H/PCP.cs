/*
 * Produces a schema document for one table and returns it through a stream, a "FileData" output or
 * a saved file, then reports "success". Xc sets two connection flags, builds the table info and
 * its columns, and clears the flags again before rendering. The AggregateFiles setting picks which
 * operation names SoS.Y embeds. The table info is rebuilt so that its "other:uri" entry carries
 * the URI chosen from the inputs.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualBasic.Devices;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Windows.Forms;
using System.Data.Common;
using System.Xml.Xsl;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Management;
using System.ServiceModel.Channels;
using EvdeFen;


namespace rvp220H {
    internal class PCP : PCS, ell {
        
        public void Xc(CWh context) {
            this.l(context);
            Stu connection = ((Stu)(context.jY("connection")));
            connection.S(eSX.S, "CreateSchema");
            CoY fileStream = ((CoY)(context.jY("stream:FileStream")));
            string tableName = context.jp("TableName");
            string fileName = context.jp("FileName");
            if (!ShP.wL(fileName)) {
                connection.S(eSX.a, "CreateSchema");
            }
            try {
                // A failure to set either flag is reported through PCr.H as "Cannot create
                // schema", with the ShP.YR text filled in.
                connection.fh("_ignore_generateschemafiles", "true");
                connection.fh("_TableName", tableName);
            }
            catch (System.Exception ex) {
                throw PCr.H("", "Cannot create schema. {0}", new object[] {
                            ShP.YR(ex)});
            }
            Ceb tableInfo;
            eld columns;
            try {
                tableInfo = this.BuildTableInfo(tableName);
                columns = this.GetColumns(connection, tableName);
            }
            finally {
                // The flags are reset also when building the table info or columns throws.
                try {
                    connection.fh("_ignore_generateschemafiles", "false");
                    connection.fh("_TableName", "");
                }
                catch (System.Exception ex) {
                    throw PCr.H("", "Cannot create schema. {0}", new object[] {
                                ShP.YR(ex)});
                }
            }
            string getOperation;
            string addOperation;
            string mergeOperation;
            string deleteOperation;
            // In aggregate mode only a get operation name is given to SoS.Y, and add, merge and
            // delete are null. Otherwise all four names are passed.
            if (ShP.yO(connection.wL("AggregateFiles"), false)) {
                getOperation = "csvproviderCSVOPTIONSWRAPPER";
                addOperation = null;
                mergeOperation = null;
                deleteOperation = null;
            }
            else {
                getOperation = "csvproviderGet";
                addOperation = "csvproviderAdd";
                mergeOperation = "csvproviderMerge";
                deleteOperation = "csvproviderDelete";
            }
            IlW scriptOptions = context.st();
            scriptOptions.cY("uri", tableInfo.BL("other:uri"));
            string schema = SoS.Y(tableInfo, columns.P(), scriptOptions, getOperation, addOperation, mergeOperation, deleteOperation, null, false);
            // A stream input takes precedence. Exceptions from writing to it are swallowed, so
            // "result" is still "success". Without a stream, the schema goes to "FileData" when
            // ShP.wL holds for fileName; otherwise eIa.u writes it under fileName.
            if (fileStream != null) {
                try {
                    fileStream.ji(ShP.YG(schema));
                }
                catch (System.Exception ) {
                }
            }
            else if (ShP.wL(fileName)) {
                context.NM("FileData", ShP.Yi(schema));
            }
            else {
                eIa.u(context, schema, fileName, 2, false);
            }
            context.NM("result", "success");
            context.sk();
        }
        
        /// <summary>
        /// Copies each key of tableInfo into a flat list as the key followed by its value,
        /// substituting the chosen URI for "other:uri". For example, keys ["other:uri", "k"] give
        /// ["other:uri", uri, "k", v]. The result keeps the other seven constructor values of the
        /// original.
        /// </summary>
        private Ceb BuildTableInfo(string tableName) {
            Ceb tableInfo = SoS.C(((Sgu)(E)), E.ht(), E.hk(), tableName, true, true);
            string uri = Q.jp("URI");
            // Q's "URI" input is preferred unless ShP.wL holds for it, in which case U's "URI" is
            // used. The table's own "other:uri" is given to ShP.yP as the alternative.
            uri = ShP.yP(!ShP.wL(uri) ? uri : U.jE("URI"), tableInfo.BL("other:uri"));
            string[] keys = tableInfo.BZ();
            eKe<string> entries = new eKe<string>();
            int keyIndex = 0;
            for (; (keyIndex < keys.Length); keyIndex++) {
                string key = keys[keyIndex];
                entries.Add(key);
                if (key.Equals("other:uri")) {
                    entries.Add(uri);
                }
                else {
                    entries.Add(tableInfo.BL(key));
                }
            }
            Ceb result = new Ceb(tableInfo.J(), tableInfo.A(), tableInfo.D(), tableInfo.o(), tableInfo.b(), tableInfo.H(), tableInfo.l(), entries);
            return result;
        }
        
        /// <summary>
        /// Keeps columns whose F() equals tableName once both are lowered, so case is ignored. A
        /// column is added only when columns.J does not hold for its x() and di(), so the first of
        /// any such pair wins.
        /// </summary>
        private eld GetColumns(Stu connection, string tableName) {
            eld columns = new eld();
            string lowerTableName = tableName.ToLower();
            CSe[] allColumns = SoS.S(((Sgu)(connection)), tableName);
            int columnIndex = 0;
            for (; (columnIndex < allColumns.Length); columnIndex++) {
                CSe column = allColumns[columnIndex];
                if ((column.F().ToLower().Equals(lowerTableName) && !columns.J(column.x(), column.di()))) {
                    columns.e(column);
                }
            }
            eld result = columns;
            return result;
        }
        
        public string XL() {
            string a = "";
            return a;
        }
    }
}
