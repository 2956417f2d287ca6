/*
 * Abstract base that runs insert, update or delete for a table whose file may sit behind a remote
 * URI. Subclasses supply the three operations (ivs, ivZ, iiv), a file extension (iii) and a file
 * name for inserts (ivY). When Iou.K holds for the connection's base URI, Xc fetches the file into
 * a temporary local file through storage.ivv. It then runs the chosen operation with settings
 * pointed at that path and passes a stream over the file to storage.hk for the remote file.
 * Finally it deletes the temp file. Otherwise, the operation runs directly on the context input.
 */
using System;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualBasic.Devices;
using System.Runtime.InteropServices;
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
    internal abstract class PCb : ell {
        
        protected internal abstract ell ivs();
        
        protected internal abstract ell ivZ();
        
        protected internal abstract ell iiv();
        
        protected internal abstract string iii();
        
        protected internal abstract string ivY(CWh context);
        
        public void Xc(CWh context) {
            Stu connection = ((Stu)(context.jY("connection")));
            etC query = ((etC)(context.jY("query")));
            string tableName = query.D().n();
            bool downloadFile = true;
            string baseUri = Iou.o(((Sgu)(connection)), ((IlW)(null)));
            if (Iou.K(baseUri)) {
                string fileUri = null;
                // The table's URI comes from "other:uri", with "other:absolutepath" given to
                // ShP.yP as the alternative. Non-insert queries on a missing table throw a
                // ListTables error.
                eKa tables = connection.K(connection.ht(), connection.hk(), tableName);
                bool tableExists = tables.I(tableName);
                if (tableExists) {
                    Ceb tableInfo = tables.D(tableName);
                    fileUri = ShP.yP(tableInfo.BL("other:uri"), tableInfo.BL("other:absolutepath"));
                }
                // Inserts target baseUri plus a trailing "/" (added when ShP.z does not hold) plus
                // ivY(context), ignoring the table's URI. The existing file is fetched only when
                // the table exists and ShP.DD does not find InsertMode among "Overwrite", "Batch"
                // and "FilePerBatch".
                if ((query.W() == eub.Insert)) {
                    baseUri = (ShP.z(baseUri, "/", false) ? baseUri : (baseUri + "/"));
                    downloadFile = (tableExists 
                                && !(ShP.DD(new String[] {
                                        "Overwrite",
                                        "Batch",
                                        "FilePerBatch"}, connection.wL("InsertMode"), true)));
                    fileUri = (baseUri + this.ivY(context));
                }
                else if (!(tableExists)) {
                    throw MessageFormatter.u("ListTables", "A table could not be found that matches {0}.", new object[] {
                                tableName});
                }
                // When ShP.wL holds for ShP.cE(fileUri), "." and iii() are appended. With iii()
                // returning "csv", "orders" becomes "orders.csv".
                if (ShP.wL(ShP.cE(fileUri))) {
                    fileUri = (fileUri + ("." + this.iii()));
                }
                string tempPath = null;
                
                Ita storage = null;
                try {
                    // tempPath is assigned first inside the try. The finally can therefore delete
                    // the temp file through ShP.ht whatever fails afterwards.
                    tempPath = ((ShP.W(ShP.D(), ShP.cN(fileUri)) + "_") 
                                + ShP.l());
                    Itl tempOutput = ItI.T(tempPath, true);
                    
                    IlW settings = context.st();
                    ShP.bW(context.sL(), settings, false);
                    Iou.A(context, settings, ((Sgu)(connection)));
                    Iod fileSettings = new Iod(context, settings, fileUri);
                    // The ItI.T output on tempPath is attached to the settings before storage is
                    // created from them. Its Ya is called in a finally right after the fetch,
                    // before the operation uses the same path.
                    fileSettings.V(tempOutput);
                    storage = Iov.I().u(fileSettings);
                    Ion remoteFile = new Ion(fileSettings.T(), fileSettings.P());
                    try {
                        if (downloadFile) {
                            storage.ivv(remoteFile);
                        }
                    }
                    finally {
                        tempOutput.Ya();
                    }
                    // URI, OutputStreamURI and, except for inserts, InputStreamURI are pointed at
                    // tempPath. Together with GetUriFromTableInfo "false" and ConnectionType
                    // Local, this directs the operation to the local copy.
                    settings.cY("URI", tempPath);
                    if ((query.W() != eub.Insert)) {
                        settings.cY("InputStreamURI", tempPath);
                    }
                    settings.cY("OutputStreamURI", tempPath);
                    settings.cY("GetUriFromTableInfo", "false");
                    settings.cY("ConnectionType", IoF.Local.ToString());
                    context.NB(this.GetOperation(query.W()), settings);
                    ICZ tempStream = new ICZ(tempPath);
                    try {
                        storage.hk(remoteFile, tempStream);
                    }
                    finally {
                        tempStream.sv();
                    }
                }
                catch (System.Exception ex) {
                    // Errors are logged through hN().ft when hN() is not null. If SoS.JT holds for
                    // the table, WriteErrorResult turns the failure into result rows instead of
                    // throwing SFC.
                    string message = ShP.YR(ex);
                    if (connection.hN() != null) {
                        connection.hN().ft(3, "500", message);
                    }
                    if (SoS.JT(query.D())) {
                        PCb.WriteErrorResult(context, message);
                    }
                    else {
                        throw new SFC("", message);
                    }
                }
                finally {
                    if (storage != null) {
                        storage.Ya();
                    }
                    if (tempPath != null) {
                        ShP.ht(tempPath);
                    }
                }
                // Returning here keeps the remote path from also running the operation directly
                // below.
                return;
            }
            context.NB(this.GetOperation(query.W()), context.sL());
        }
        
        public string XL() {
            string a = null;
            return a;
        }
        
        /// <summary>
        /// Select and any other query type map to null, which is then passed to context.NB.
        /// </summary>
        private ell GetOperation(eub queryType) {
            if ((queryType == eub.Insert)) {
                ell operation = this.ivs();
                return operation;
            }
            if ((queryType == eub.Update)) {
                ell operation = this.ivZ();
                return operation;
            }
            if ((queryType == eub.Delete)) {
                ell operation = this.iiv();
                return operation;
            }
            return null;
        }
        
        /// <summary>
        /// Writes one shared row to the output rowCount times: AffectedRows "0", Success "false",
        /// ErrorMessage set to the message, and every other column null. With a count of 3,
        /// output.o is called three times, then output.W three times with the same row object.
        /// Nothing is written when the count is 0 or less. Any exception becomes SFC with the
        /// original as the inner exception.
        /// </summary>
        private static void WriteErrorResult(CWh context, string message) {
            try {
                SoY result = ((Stu)(context.jY("connection"))).wL();
                etC query = ((etC)(context.jY("query")));
                int rowCount = result.S(new etK(ShP.yP(SoS.JP(query.D()), query.D().n()))).Yw();
                if ((rowCount > 0)) {
                    ebe output = result.o();
                    eKe<CSe> columns = result.u();
                    int rowIndex = 0;
                    for (; (rowIndex < rowCount); rowIndex++) {
                        output.o();
                    }
                    ICl row = new ICl(columns.Gs());
                    ICM<CSe> enumerator = columns.l();
                    try {
                        for (; enumerator.MoveNext(); ) {
                            CSe column = enumerator.Current;
                            string columnName = column.x();
                            string value = null;
                            if (columnName.Equals("AffectedRows")) {
                                value = "0";
                            }
                            else if (columnName.Equals("Success")) {
                                value = "false";
                            }
                            else if (columnName.Equals("ErrorMessage")) {
                                value = message;
                            }
                            row.Add(value);
                        }
                    }
                    finally {
                        if ((enumerator != null)) {
                            ((System.IDisposable)(enumerator)).Dispose();
                        }
                    }
                    rowIndex = 0;
                    for (; (rowIndex < rowCount); rowIndex++) {
                        output.W(row);
                    }
                }
            }
            catch (System.Exception ex) {
                throw new SFC("", IIY.H(ex), ex);
            }
        }
    }
}
