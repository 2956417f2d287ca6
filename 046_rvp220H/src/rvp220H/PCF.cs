/*
 * Performs one file operation (delete, copy or move, chosen by the "operation" input) and reports
 * the outcome in a "Success" output. Xc calls the inherited l first. It then calls
 * InitializeFileSettings, which fills the fileSettings field. The storage lookup and ResolvePath
 * both read that field, so it has to be filled before them. Input paths go through ResolvePath
 * against a root taken from the settings. Each resolved path is then wrapped together with the
 * settings' T() value.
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
    internal class PCF : PCS, ell {
        
        /// <summary>
        /// Null until InitializeFileSettings runs; Xc and ResolvePath read it afterwards.
        /// </summary>
        private Iod fileSettings;
        
        public void Xc(CWh context) {
            this.l(context);
            this.InitializeFileSettings(context, context.sL());
            Ita storage = Iov.I().u(this.fileSettings);
            string rootPath = Iou.H(this.fileSettings.b());
            string operation = context.jp("operation");
            bool success = true;
            try {
                if (ShP.wL(rootPath)) {
                    ((Stu)(context.jY("connection"))).S(eSX.a, operation);
                }
                // Only delete takes its result from the storage call. Copy, move and any operation
                // name that neither test matches leave success true unless they throw.
                if (ShP.yW(operation, "DeleteFile")) {
                    success = storage.ivL(new Ion(this.fileSettings.T(), this.ResolvePath(context.jp("Path"), rootPath)));
                }
                else {
                    string sourcePath = this.ResolvePath(context.jp("SourcePath"), rootPath);
                    string destinationPath = this.ResolvePath(context.jp("DestinationPath"), rootPath);
                    if (ShP.yW(operation, "CopyFile")) {
                        storage.hf(new Ion(this.fileSettings.T(), sourcePath), new Ion(this.fileSettings.T(), destinationPath));
                    }
                    else if (ShP.yW(operation, "MoveFile")) {
                        storage.ht(new Ion(this.fileSettings.T(), sourcePath), new Ion(this.fileSettings.T(), destinationPath));
                    }
                }
            }
            catch (System.Exception ex) {
                // The exception text is tested with ShP.DA against the formatted
                // unsupported-operation message. When that test holds, the error is rethrown as
                // SFC with code "500"; every other exception only sets success to false.
                if (ShP.DA(ShP.YR(ex), ShP.bu("The provider does not allow the \"{0}\" operation.", operation), true)) {
                    throw new SFC("500", ShP.bu("The provider does not allow the \"{0}\" operation.", operation));
                }
                success = false;
            }
            finally {
                // The finally block also runs after that SFC is thrown. So Success is set,
                // context.sk is called and storage.Ya is called in every outcome.
                context.NM("Success", ShP.hj(success));
                context.sk();
                storage.Ya();
            }
        }
        
        public string XL() {
            string a = null;
            return a;
        }
        
        private void InitializeFileSettings(CWh context, IlW input) {
            try {
                Stu connection = ((Stu)(context.jY("connection")));
                IlW settings = context.st();
                string uri = Iou.o(((Sgu)(connection)), input);
                ShP.bW(input, settings, false);
                settings.cY("URI", uri);
                SoS.V(settings, ((Sgu)(connection)));
                Iou.A(context, settings, ((Sgu)(connection)));
                this.fileSettings = new Iod(context, settings);
            }
            catch (System.Exception ex) {
                throw new SFC("", ShP.YR(ex));
            }
        }
        
        /// <summary>
        /// There are three cases. When ShP.wL holds for rootPath, fileSettings.P() is prefixed with
        /// no separator to paths that ShP.l accepts for "/" or "\", and other paths pass unchanged.
        /// Otherwise, a path that ShP.l accepts for rootPath goes through ShP.DR with "". In the
        /// remaining case, "/" and the path are appended to P(). With P() "/data", the path
        /// "/a.csv" in the first case and "a.csv" in the last both give "/data/a.csv".
        /// </summary>
        private string ResolvePath(string path, string rootPath) {
            string resolved;
            if (ShP.wL(rootPath)) {
                if ((ShP.l(path, "/", true) || ShP.l(path, @"\", true))) {
                    resolved = (this.fileSettings.P() + path);
                }
                else {
                    resolved = path;
                }
            }
            else if (ShP.l(path, rootPath, true)) {
                resolved = ShP.DR(path, rootPath, "");
            }
            else {
                resolved = (this.fileSettings.P() + ("/" + path));
            }
            return resolved;
        }
    }
}
