/*
 * Holds one entry of a remote listing: its full path, leaf name, entry type, two long values and a
 * map of attributes. The full constructor works out the leaf name from the full path when no key
 * is given. It uses a separator chosen by whether the entry kind is EntryKind.AmazonUrl, and it
 * copies supplied properties in through AddAttribute. The shorter constructors pass -1 for both
 * long values and null properties. Clone is shallow and shares the attribute map, and Equals
 * compares path, name and entry type.
 */
using System;

namespace DataProvider
{
    internal partial class RemoteItem : ICloneable
    {
        private readonly EntryKind serverType;
        private string fullPath;
        private readonly string fileName;
        private readonly long lastModified;
        private readonly long contentSize;
        /// <summary>
        /// Stays None for entries made with the two-argument constructor; IsFile and IsDirectory
        /// both return false then.
        /// </summary>
        private EntryType entryType = EntryType.None;
        /// <summary>
        /// Shared between an item and its clones, since MemberwiseClone does not copy the
        /// referenced CookieJar.
        /// </summary>
        private readonly CookieJar attributes = new CookieJar();
        private readonly bool isUrlService;

        /// <summary>
        /// <c>RemoteItem</c> Shortcut construtor.
        /// </summary>
        public RemoteItem(
          EntryKind pService,
          string pFullKey
    ) : this(pService, pFullKey, null, EntryType.None, -1, -1, null)
        { }

        /// <summary>
        /// <c>RemoteItem</c> Shortcut construtor.
        /// </summary>
        public RemoteItem(
          EntryKind pService,
          string pFullKey,
          string pKey,
          bool pIsFile
      ) : this(pService, pFullKey, pKey, pIsFile ? EntryType.File : EntryType.Directory, -1, -1, null)
        { }

        /// <summary>
        /// <c>RemoteItem</c> Shortcut construtor.
        /// </summary>
        public RemoteItem(
          EntryKind pService,
          string pFullKey,
          string pKey,
          bool pIsFile,
          long pLastModified
      ) : this(pService, pFullKey, pKey, pIsFile ? EntryType.File : EntryType.Directory, pLastModified, -1, null)
        { }

        /// <summary>
        /// <c>RemoteItem</c> Shortcut construtor.
        /// </summary>
        public RemoteItem(
          EntryKind pService,
          string pFullKey,
          string pKey,
          bool pIsFile,
          long pLastModified,
          long pContentSize
      ) : this(pService, pFullKey, pKey, pIsFile ? EntryType.File : EntryType.Directory, pLastModified, pContentSize, null)
        { }

        /// <summary>
        /// The other constructors funnel into this one, turning their bool into File or Directory
        /// and filling -1 for any missing long value.
        /// </summary>
        public RemoteItem(
          EntryKind pService,
          string pFullKey,
          string pKey,
          EntryType pIsFile,
          long pLastModified,
          long pContentSize,
          CookieJar properties
      )
        {
            serverType = pService;
            fullPath = pFullKey;
            // Must be set before the GetSeparator call below, which reads it to choose the
            // separator.
            isUrlService = pService == EntryKind.AmazonUrl;
            if (StringUtil.vO(pKey))
            {
                // Takes the last element of the array that StringUtil.k returns for the path; an
                // empty array gives an empty name.
                string[] parts = StringUtil.k(pFullKey, true, GetSeparator(), true);
                fileName = parts.Length == 0 ? "" : parts[parts.Length - 1];
            }
            else
            {
                fileName = pKey;
            }

            entryType = pIsFile;
            lastModified = pLastModified;
            contentSize = pContentSize;

            // Each property key passes through AddAttribute, so it is stored with lowercasing
            // requested.
            if (properties != null)
            {
                ConnectionStringEnumerator enm = StringUtil.xt(properties);
                while (enm.ie())
                {
                  string key = (string)enm.ib();
                  string value = (string)properties.Y(key);
                  AddAttribute(key, value);
                }   
            }
        }

        /// <summary>
        /// <c>GetFileName</c> Gets the filename only.
        /// </summary>
        public string GetFileName()
        {
            return fileName;
        }

        public string GetFullPath()
        {
            return fullPath;
        }

        public string GetSeparator()
        {
            // Returns "/" for every kind except the URL service, which uses PathSeparators.B().
            return isUrlService ? PathSeparators.B () : "/";
        }

        public long GetSize()
        {
            return lastModified;
        }

        public long GetTimestamp()
        {
            return contentSize;
        }

        public void AddAttribute(string pKey, string pValue)
        {
            StoreAttribute(pKey, pValue, true) ;
        }
        
        /// <summary>
        /// With pDoLowerCase false the key is stored as given, while GetAttribute looks up
        /// pKey.ToLower(); pKey must not be null there.
        /// </summary>
        public void StoreAttribute(string pKey, string pValue, bool pDoLowerCase)
        {
          attributes.U(pDoLowerCase ? StringUtil.SZ(pKey) : pKey, pValue);
        }
        
        public string GetAttribute(string pKey)
        {
            string propValue = (string) attributes.Y(pKey.ToLower()) ;
            return propValue ;
        }

        public CookieJar GetAttributes()
        {
            return attributes;
        }

        /// <summary>
        /// <c>IsFile</c> Is a file.
        /// </summary>
        public bool IsFile()
        {
            return entryType == EntryType.File; ;
        }

        /// <summary>
        /// <c>IsDirectory</c> Is a directory.
        /// </summary>
        public bool IsDirectory()
        {
            return entryType == EntryType.Directory; ;
        }

        public void SetEntryType(EntryType pIsFile)
        {
            entryType = pIsFile;
        }
        
        public void SetFullPath(string pFullKey)
        {
          fullPath = pFullKey;
        }
        
        public EntryKind GetServerType()
        {
          return serverType;
        }

        /// <summary>
        /// The clone shares the attribute map, so adding an attribute to one is seen by the other.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        
        /// <summary>
        /// <c>Equals</c> inherited from System.Object.  Returns true if the full path, the file name and the entry type are equal.
        /// </summary>
        /// <param name="obj"></param>
        public override bool Equals(object obj)
        {
            // obj must be a non-null RemoteItem, or the cast throws. Equality is ordinal on path
            // and name, and the two long values and the server type are not compared.
            return GetFullPath().Equals(((RemoteItem)obj).GetFullPath()) && GetFileName().Equals(((RemoteItem)obj).GetFileName()) && entryType == ((RemoteItem)obj).entryType;
        }
    }
}
