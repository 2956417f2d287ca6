/*
 * Holds shared character, byte and string constants for carriage return, line feed, space, tab and
 * colon, plus platform values read from the runtime. The static constructor fills every non-const
 * field once, before first use, and also reads the "melmetro/http/server" configuration section.
 */
using System;
using MelmeTro.core.java;
using MelmeTro.core.jdbc;
using System.Configuration;

namespace MelmeTro.core.j2cs
{
    public class Constant
    {
        public const char CRC = '\r';
        public const char LFC = '\n';
        public const char SPACEC = ' ';
        public const char TABC = '\t';
        public const char COLC = ':';
        /// <summary>
        /// These byte constants are the ASCII codes of the char constants above, so CR matches CRC,
        /// LF matches LFC, and so on.
        /// </summary>
        public const byte CR = 13;
        public const byte LF = 10;
        public const byte SPACE = 32;
        public const byte TAB = 9;
        public const byte COLB = 58;
        public static byte[] BYTE0;
        public static char[] CHAR0;
        public static String STRING0;
        public static String CRS;
        public static String LFS;
        public static String COLS;
        public static String CRLFS;
        public static byte[] CRB;
        public static byte[] LFB;
        public static byte[] SPACEB;
        public static byte[] TABB;
        public static byte[] CRLFB;
        public static byte[] CRLFCRLFB;
        public static String FILE_SEPARATOR;
        public static String EOLS;
        public static byte[] EOLB;
        public static String platform;

        /// <summary>
        /// Returns the runtime's newline sequence, for example "\r\n" on Windows, and EOLS and EOLB
        /// are built from it.
        /// </summary>
        public static String GetEOL()
        {
            String result = Environment.NewLine;
            return result;
        }


        public static String GetPlatform()
        {
            // The major OS version is appended as decimal digits, so a major version of 10 yields
            // "Windows10".
            String result = "Windows" + Environment.OSVersion.Version.Major + "";
            return result;
        }

        public static String GetEdition()
        {
            String edition = "Express";
            return edition;
        }

        public static int GetWinVer()
        {
            // This is the same major version number that GetPlatform embeds in its string.
            int id = Environment.OSVersion.Version.Major;
            return (id);
        }

        static Constant()
        {           
            BYTE0 = new byte [0];

            CHAR0 = new char [0];

            STRING0 = new String((char[])null);

            CRS = '\r' + "";

            LFS = '\n' + "";

            COLS = ':' + "";

            // CRLFS is built from CRS and LFS, so those two must be assigned before this line.
            CRLFS = CRS + LFS;

            CRB = new byte [1];
            CRB[0] = CR;

            LFB = new byte [1];
            LFB[0] = LF;

            SPACEB = new byte [1];
            SPACEB[0] = SPACE;

            TABB = new byte [1];
            TABB[0] = TAB;

            CRLFB = new byte [2];
            CRLFB[0] = CR;
            CRLFB[1] = LF;

            // These are two CR LF pairs in a row, the byte form of a line ending followed by an
            // empty line.
            CRLFCRLFB = new byte [] {CR, LF, CR, LF};  

            FILE_SEPARATOR = System.IO.Path.DirectorySeparatorChar + "";

            EOLS = GetEOL();
            // EOLB is derived from EOLS, so this line has to follow the EOLS assignment.
            EOLB = Converter.GetUtf8Bytes(EOLS);

            platform = GetPlatform();

            // Exceptions while reading the "melmetro/http/server" section are swallowed so that
            // they cannot make the type initializer fail, which would leave Constant unusable for
            // the rest of the process.
            try
            {
                ConfigurationSettings.GetConfig("melmetro/http/server");
            }
            catch (Exception e)
            {
            }
        }
        
    }

}
