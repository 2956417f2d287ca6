/*
 * Lists the files under the configured folder, one output per entry. Xc calls the inherited l,
 * then y, which builds fileSettings before the storage is created from them. For each entry from
 * storage.ivi where file.y() is false, it sets FileName, LastModified and CreatedAt and calls
 * context.sk. The enumerator is disposed and storage.Ya called in finally blocks, so both happen
 * even when listing throws.
 */
using System;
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
    internal class PCh : PCS, ell {
        
        private Iod fileSettings;
        
        public void Xc(CWh context) {
            this.l(context);
            this.y(context, context.sL());
            Ita storage = Iov.I().u(this.fileSettings);
            try {
                IuZ files = storage.ivi(new Ion(this.fileSettings.T(), this.fileSettings.P()));
                ICM<Ion> enumerator = files.l();
                try {
                    for (; enumerator.MoveNext(); ) {
                        Ion file = enumerator.Current;
                        if (!file.y()) {
                            context.NM("FileName", file.S());
                            context.NM("LastModified", ShP.hZ(file.I()));
                            context.NM("CreatedAt", ShP.hZ(file.e()));
                            context.sk();
                        }
                    }
                }
                finally {
                    if ((enumerator != null)) {
                        ((System.IDisposable)(enumerator)).Dispose();
                    }
                }
            }
            finally {
                storage.Ya();
            }
        }
        
        public void y(CWh context, IlW input) {
            try {
                Stu connection = ((Stu)(context.jY("connection")));
                IlW settings = context.st();
                string uri = Iou.o(((Sgu)(connection)), input);
                ShP.bW(input, settings, false);
                settings.cY("URI", uri);
                SoS.V(settings, ((Sgu)(connection)));
                Iou.A(context, settings, ((Sgu)(connection)));
                this.fileSettings = new Iod(context, settings);
                // The "mask" input becomes the IncludeFiles filter, with "*" given to ShP.yP as
                // the alternative. y is public and sets the field that Xc reads, so it must run
                // before the storage is requested. Errors become SFC with an empty code.
                this.fileSettings.l("IncludeFiles", ShP.yP(context.jp("mask"), "*"));
            }
            catch (System.Exception ex) {
                throw new SFC("", ShP.YR(ex));
            }
        }
        
        public string XL() {
            string a = null;
            return a;
        }
    }
}
