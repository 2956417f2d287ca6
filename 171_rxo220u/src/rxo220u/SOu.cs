/*
 * An SOM subclass whose BX adds source URL, file size, file type and check-in comment fields, and
 * whose Bg returns an empty string. BD runs SOM.BD and then writes webimageurl from
 * ows_encodedabsurl, along with sourceurl, filesize, filetype and checkincomment. Only filesize
 * and checkincomment pass through SOM.V, and FL then emits the row.
 */
using cefs;

namespace rxo220u
{
    internal class SOu : SOM, fV
    {
        protected internal override string Bg()
        {
            string fields = "";

            return fields;
        }

        protected internal override string BX()
        {
            string fields = "_SourceUrl,File_x0020_Size,File_x0020_Type,_CheckinComment";

            return fields;
        }


        public override void BD(cef context)
        {
            base.BD(context);
            cOA row = context.Jg();
            row.NI("webimageurl", row.MH("ows_encodedabsurl"));
            row.NI("sourceurl", row.MH("ows_sourceurl"));
            row.NI("filesize", SOM.V(row.MH("ows_file_x0020_size")));
            row.NI("filetype", row.MH("ows_file_x0020_type"));
            row.NI("checkincomment", SOM.V(row.MH("ows_checkincomment")));
            context.FL();
        }
    }
}
