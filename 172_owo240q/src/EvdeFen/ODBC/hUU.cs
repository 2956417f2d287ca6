/*
 * Downloads one staged file from S3 into a local folder, decrypting it when encryption material is
 * present, and records a result row. ConstructGenSetting adds the region, path, bucket and AWS
 * credentials from the stage to the base settings, plus the object name picked by index from
 * stageInfo.R. The inherited retry loop in oj then calls Transfer, which fetches the data,
 * decrypts it, checks the output path and writes the file.
 */
using System;
using System.IO;

namespace EVDEFEN.ODBC
{
    internal sealed class hUU : hUm
    {
        public hUU(Int32 index, String destination, hlY stageInfo, Af connection) :
            base(index, destination, stageInfo, connection)
        {
        }

        public override String E()
        {
            String item = "S3DownloadJob";
            return item;
        }

        protected internal override void Transfer(heX settings)
        {
            hpO encryption = hXX.W(settings, false, logger);
            TV data = hXX.W(settings, logger);

            // The size is read after this step, so the Size column gives the length of the bytes
            // actually written.
            if (encryption != null) data = encryption.O(data);
            String folder = OK.i(destination);
            // The destination folder is created first when OK.AA reports that it does not exist.
            if (OK.AA(folder) == false) OK.f(folder);
            Int32 filelength = data.x();
            String outputname = OK.V(folder, settings.kL("_uploadobjectidentifier"));
            // An object name containing parent-directory segments could resolve outside the
            // destination. Such a name is rejected before anything is written, and the IT raised
            // here is not a TU, so oj does not retry it.
            if (IsWithinFolder(folder, outputname) == false)
            {
                throw new IT("CoreException", OK.pW("The file name '{0}' resolves outside the destination folder.", new String[] { settings.kL("_uploadobjectidentifier") }));
            }
            String pathOnly = OK.AU(outputname);
            // The object name may contain subfolders, so the parent of the output path is created
            // as well.
            if (OK.AA(pathOnly) == false) OK.f(pathOnly);

            ggl.x(ggU.p, data.N(), outputname, 2, false, 0, data.x());
            // Download rows use the hlb.t column list, which differs from the upload list hlb.j.
            this.result = new String[hlb.t.Length];
            hlb.R("File", settings.kL("_uploadobjectidentifier"), hlb.t, this.result);
            hlb.R("Size", OK.Az(filelength), hlb.t, this.result);
            hlb.R("Status", "Downloaded", hlb.t, this.result);
            hlb.R("Encryption", encryption == null ? "None" : "Decrypted", hlb.t, this.result);
            hlb.R("Message", "", hlb.t, this.result);
            return;
        }
        protected internal override heX ConstructGenSetting()
        {
            heX settings = base.ConstructGenSetting();
            settings.qr("_s3region", this.stageInfo.L);
            settings.qr("_s3resourcepath", this.stageInfo.o);
            settings.qr("_s3bucket", this.stageInfo.d);
            settings.qr("_s3accesskey", this.stageInfo.dok.V("AWS_ID"));
            settings.qr("_s3secretkey", this.stageInfo.dok.V("AWS_SECRET_KEY"));
            settings.qr("_s3securitytoken", this.stageInfo.dok.V("AWS_TOKEN"));
            settings.qr("UseVirtualHosting", "True");
            if (stageInfo.R != null) settings.qr("_uploadobjectidentifier", stageInfo.R[index]);
            return settings;
        }

        private static Boolean IsWithinFolder(String folder, String path)
        {
            // An empty folder means the current directory. The trailing separator stops a sibling
            // such as out2 from passing as inside out. For example, folder out with the name ../x
            // resolves beside out, so the check returns false. The comparison is ordinal and
            // ignores case.
            String basePath = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
            if (basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) == false) basePath += Path.DirectorySeparatorChar;
            String fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
