/*
 * Holds reusable descriptor fragments for archive operations: a namespace declaration and input
 * definitions whose wording differs by which archive types they accept. It also has two helpers.
 * One joins every excludefile input into a single string; the other formats a tick count as text.
 */
using System;
using MelmeTro;
using dwo240f;

namespace dwo240f
{
    class VNI
    {

        public static String R = "<ns prefix='zip' name='http://www.melmetro.com/ns?ZipOps/v1/' />";

        public static String t = "<input name='recurse' desc='Whether to recurse subdirectories in all paths or not.' default='FALSE' values='FALSE,TRUE' />";
        



        /// <summary>
        /// C and D describe the variant that also accepts GZIP, including its single-file rule. Y,
        /// Q and g are the plain include and exclude forms.
        /// </summary>
        public static String C = "<input name='includefile#' desc='The files or directories to include in the archive. This can include wildcards (i.e. *.txt, foobar.*) except for GZIP. For GZIP this must be an explicit single file path and only one includefile# value is allowed.' required=true />";

        public static String D = "<input name='excludefile#' desc='Files and/or directories to exclude from the archive.  Directories should end with a slash. This can include wildcards. Ignored for GZIP.' />";      

        public static String Y = "<input name='includefile#' desc='The files to include in the archive.' />";

        public static String Q = "<input name='includefolder#' desc='The folders to include in the archive.' />";

        public static String g = "<input name='excludefile#' desc='Files and/or directories to exclude from the archive.  Directories should end with a slash. This can include wildcards.' />";

        public static String o = "<input name='archive' desc='The path to the archive.' required=true />";

        /// <summary>
        /// J, n and L differ only in their type values and note: J adds GZIP and TARGZ, while n and
        /// L allow only ZIP, TAR and JAR.
        /// </summary>
        public static String J = "<input name='type' desc='The type of the archive.' required=true values='ZIP,TAR,JAR,GZIP,TARGZ' default='ZIP' />";

        public static String n = "<input name='type' desc='The type of the archive. Note that GZIP is not supported.' required=true values='ZIP,TAR,JAR' default='ZIP' />";

        public static String L = "<input name='type' desc='The type of the archive.' required=true values='ZIP,TAR,JAR' default='ZIP' />";





        /// <summary>
        /// Joins the excludefile values in index order with " | ". For example, a.txt and logs/
        /// give "a.txt | logs/". With no values the result is empty.
        /// </summary>
        public static String S(RSBContext rsbContext)
        {
            String sExFile = "";
            int iExFilesCount = rsbContext.GetInputCount("excludefile");
            if (iExFilesCount > 0)
            {
                for (int i = 0; i < iExFilesCount; i++)
                {
                    // The separator is added only once something has been collected, so an empty
                    // first value adds no leading " | ".
                    if (!sExFile.Equals(""))
                    {
                        sExFile += " | ";
                    }

                    sExFile += rsbContext.GetInput("excludefile", i);
                }

            }

            return sExFile;
        }

        public static String l(long dwMs)
        {
            // DateTime(long) reads its argument as 100-nanosecond ticks. The text is
            // year-month-day then a 24-hour time, and the null provider means the current culture
            // is used.
            DateTime date = new DateTime(dwMs);
            String strdwCurrTime = date.ToString("yyyy-MM-dd HH:mm:ss", null);
            return strdwCurrTime;
        }


    }

}
