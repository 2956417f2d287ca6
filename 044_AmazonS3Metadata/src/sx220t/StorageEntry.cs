/*
 * Holds a stored item's name, id, folder and key, and joins folder and name into a path that
 * Matches tests alongside key and name.
 */
using System;

namespace sx220t
{
    internal sealed class StorageEntry
    {
        public string Name;

        public string Id;

        public string Folder;

        public string Key;

        public StorageEntry()
        {
            this.Name = "";
            this.Id = "";
            this.Folder = "";
            this.Key = "";
        }

        /// <summary>
        /// Key defaults to the name.
        /// </summary>
        public StorageEntry(string name)
        {
            this.Name = name;
            this.Id = "";
            this.Folder = "";
            this.Key = name;
        }

        public StorageEntry(string id, string name, string folder, string key)
        {
            this.Name = name;
            this.Id = id;
            this.Folder = folder;
            this.Key = key;
        }

        /// <summary>
        /// Folder "docs" and Name "a.txt" give "docs/a.txt"; Folder "docs/" gives the same without
        /// a doubled slash; an empty Folder returns Name alone.
        /// </summary>
        public string GetFullPath()
        {
            string text = this.Name;
            bool flag = this.Folder.Length > 0 && !this.Folder.EndsWith("/");
            if (flag)
            {
                text = "/" + text;
            }
            text = this.Folder + text;
            string result;
            result = text;
            return result;
        }

        public bool Matches(string value)
        {
            // The third call passes value first, unlike the other two; evaluation stops at the
            // first true result.
            bool result = global::sx222.uuc.t(this.Key, value) || global::sx222.uuc.t(this.Name, value) || global::sx222.uuc.t(value, this.GetFullPath());
            return result;
        }
    }
}
