/*
 * An SOM subclass for document items. BX adds the file size, file type, checkout user and check-in
 * comment fields, and Bg returns an empty string. BD lets SOM.BD run first, then copies five ows_
 * values into filename, filesize, filetype, checkincomment and checkedoutto, passing all but
 * filetype through SOM.V, and calls FL.
 */
using cefs;
using System.Runtime;

namespace rxo220u
{
    internal class SOt : SOM, fV
    {

        protected internal override string Bg()
        {
            string fields = "";

            return fields;
        }

        protected internal override string BX()
        {
            string fields = ",File_x0020_Size,File_x0020_Type,CheckoutUser,_CheckinComment";

            return fields;
        }


        public override void BD(cef context)
        {
            base.BD(context);
            cOA row = context.Jg();
            row.NI("filename", SOM.V(row.MH("ows_fileleafref")));
            row.NI("filesize", SOM.V(row.MH("ows_file_x0020_size")));
            // filetype is copied as it is, without SOM.V, unlike the other four columns.
            row.NI("filetype", row.MH("ows_file_x0020_type"));
            row.NI("checkincomment", SOM.V(row.MH("ows_checkincomment")));
            row.NI("checkedoutto", SOM.V(row.MH("ows_checkoutuser")));
            context.FL();
        }
    }
}
