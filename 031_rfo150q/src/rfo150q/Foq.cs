/*
 * Downloads the attachments of one parent object to a local folder. For.A prepares the settings,
 * and a loop then queries attachments by Id, by Name within the parent, or by parent alone; later
 * passes continue through FqP with the stored query locator. Ie buffers each returned row in rows.
 * Each row with a name and a body is decoded, written under the local path and pushed as filename
 * and fullpath outputs. The loop repeats while the last written row carried a query locator.
 */
using System;
using rfo150q.rfp120q;
using SelneVio.cd;
using SelneVio.co;

namespace rfo150q
{
    class Foq : Hs, oC
    {
        public void Gm(FDX input)
        {
            String queryLocator = "";
            FKE settings = input.Wd();
            FvE.z(input.We(), settings, false);
            // Fills settings with credentials and session details; it must run before any query
            // below.
            For.A(input, settings);

            bool check = !FvE.Bj(input.WO("ObjectId"));
            if (check == false)
            {
                throw new FvX("The ObjectId field must be specified to retrieve attachments.");
            }

            String localPath = "";
            check = !FvE.Bj(input.WO("localpath"));
            if (check == false)
            {
                // Without a localpath input, files go to the path that new FJY(".").o() yields.
                localPath = new FJY(".").o();
            }
            else
            {
                localPath = input.WO("localpath");
            }

            do
            {
                // The first non-empty selector wins: Id, then Name within the parent, then a
                // parent query, or the next page through FqP once a locator is known. Values pass
                // through FvE.BK before being placed inside the quoted SOQL literals.
                check = FvE.Bj(input.WO("Id"));
                if (check == false)
                {
                    settings.PS("query", "SELECT Name,Body FROM Attachment WHERE Id = '" + FvE.BK(input.WO("Id")) + "'");
                    ((FDU)(input)).tu(new FqH(), settings, this);
                }
                else
                {
                    check = FvE.Bj(input.WO("Name"));
                    if (check == false)
                    {
                        settings.PS("query", "SELECT Name,Body FROM Attachment WHERE Name = '" + FvE.BK(input.WO("Name")) + "' And ParentId='" + FvE.BK(input.WO("ObjectId")) + "'");
                        ((FDU)(input)).tu(new FqH(), settings, this);
                    }
                    else
                    {
                        check = !FvE.Bj(queryLocator);
                        if (check == false)
                        {
                            settings.PS("query", "SELECT Name,Body FROM Attachment WHERE ParentId = '" + FvE.BK(input.WO("ObjectId")) + "'");
                            ((FDU)(input)).tu(new FqH(), settings, this);
                        }
                        else
                        {
                            settings.PS("querylocator", queryLocator);
                            ((FDU)(input)).tu(new FqP(), settings, this);
                        }
                    }
                }

                // Rows lacking a body or a name are skipped and produce no output.
                for (int index = 0; index < this.rows.J(); index++)
                {
                    FDn row = (FDn)this.rows.Y(index);

                    check = FvE.Bj(row.R("body")) || FvE.Bj(row.R("name"));
                    if (check == false)
                    {
                        // Names are joined to the folder with a backslash. A name such as ..\x
                        // resolves outside localPath and stops the whole download.
                        String fullPath = localPath + "\\" + row.R("name");
                        if (!IsInsideFolder(localPath, fullPath))
                        {
                            throw new FvX("The attachment name '" + row.R("name") + "' does not resolve to a file inside the local path.");
                        }
                        String body = row.R("body");

                        // The body is decoded by FvE.yD before it is written to fullPath.
                        FvE.E(input, FvE.yD(body), fullPath);

                        input.dO("filename", row.R("name"));
                        input.dO("fullpath", fullPath);
                        // The locator of the last written row decides whether another pass
                        // follows.
                        queryLocator = row.R("querylocator");

                        input.WP();
                    }
                }

                // Cleared so that the next pass sees only its own rows.
                this.rows.Clear();
                check = !FvE.Bj(queryLocator);
            }
            while (check);
        }

        private FJA rows = new FJA();

        /// <summary>
        /// Appends a separator to the full folder path before the case-insensitive prefix test, so
        /// C:\out2\a is not taken to be inside C:\out.
        /// </summary>
        private static bool IsInsideFolder(String folder, String path)
        {
            String basePath = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            String targetPath = System.IO.Path.GetFullPath(path);
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public void Ie(FKE row)
        {
            FDn record = ((FKD)(row)).N();
            this.rows.Add(record);
        }

        public String Pm()
        {
            FwY info = new FwY();
            info.vf("<rsb:info                     desc='Perform a SalesforceOps operation.'>");
            info.vf("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.vf("<output name='id'             desc='Id of the returned entity.' />");
            info.vf("<output name='*'              desc='Entities may be returned with many values.' />");
            info.vf("</rsb:info>");

            String result = info.ToString();
            return result;
        }
    }
}
