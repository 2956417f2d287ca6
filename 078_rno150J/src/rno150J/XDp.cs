/*
 * Loads application settings from ~/MelmeTro.config into a Hashtable with lower-cased names and
 * caches it in ASP.NET application state under "MelmeTroGlobalProfile". c looks up one setting and
 * goes through v on every call, so the file is parsed only while the cache is empty. Outside a
 * request there is no path and the table stays empty.
 */
using System;
using System.IO;
using System.Data.Common;
using System.Collections;
using System.Security.Cryptography;
using System.Web;

namespace rno150J
{
    internal class XDp
    {
        private string configPath = null;
        internal static String Y = "http://www.melmetro.com/ns?Profile/v2/";

        /// <summary>
        /// The settings file is always ~/MelmeTro.config under the application root; the argument is
        /// ignored. Outside ASP.NET the path stays null and no file is read.
        /// </summary>
        public XDp(string name)
        {
            if (HttpContext.Current != null)
            {
                configPath = HttpContext.Current.Server.MapPath("~/MelmeTro.config");
            }
        }

        /// <summary>
        /// The key is lower-cased to match how v stores names, so lookups ignore case. Returns null
        /// for an unknown key.
        /// </summary>
        public string c(string key)
        {
            Hashtable settings = this.v();
            string value = (string)settings[key.ToLower()];
            return value;
        }

        /// <summary>
        /// Checks the application cache first and reads the file only on a miss. An empty table is
        /// not cached, so a missing or empty file is checked again on every call. Any exception is
        /// swallowed. If parsing fails partway, the partly filled table is returned but not cached,
        /// because caching comes after the loop.
        /// </summary>
        public Hashtable v()
        {
            Hashtable settings = null;
            FileStream file = null;

            try
            {
                if (HttpContext.Current != null)
                {
                    settings = (Hashtable)HttpContext.Current.Application.Get("MelmeTroGlobalProfile");
                }
                if (settings == null)
                {
                    settings = new Hashtable();
                    // File.Exists returns false for a null path, which covers the case where no
                    // request existed at construction.
                    if (File.Exists(configPath))
                    {
                        Xbp reader = new Xbp(this, this);
                        reader.iY(true);
                        file = new FileStream(configPath, FileMode.Open, FileAccess.Read);
                        byte[] content = new byte[file.Length];
                        file.Read(content, 0, content.Length);
                        reader.iV(XTK.Na(content));
                        reader.ia("/MelmeTroGlobalProfile/");
                        // Child paths are 1-based, "/MelmeTroGlobalProfile/[1]" up to the count
                        // from reader.cai.i(). After each child the root is selected again, so the
                        // next indexed path resolves from the root.
                        for (int i = 1; i <= reader.cai.i(); i++)
                        {
                            reader.ia("/MelmeTroGlobalProfile/" + "[" + i + "]");
                            string name = reader.Cj();
                            string value = reader.CC();
                            // A later entry whose name differs only in case overwrites the earlier
                            // one.
                            settings[name.ToLower()] = value;
                            reader.ia("/MelmeTroGlobalProfile/");
                        }
                    }

                    if (HttpContext.Current != null && settings != null && settings.Count > 0)
                    {
                        HttpContext.Current.Application.Set("MelmeTroGlobalProfile", settings);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }

            return settings;
        }
    }
}
