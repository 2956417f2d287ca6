/*
 * ResourceCursor extends GraphDriveClient with path-based drive operations: each public method
 * sets the remote path, prepares the item list when needed, then calls one inherited action such
 * as DeleteItem, DownloadItem, CreateFolder, UploadFile or MoveOrRename. The resourceIndex field,
 * set through ResolveSetting, lets SetParentFolderId take an entry from the shared-resource list
 * instead of looking the path up. The drive and remote ids set for a download are reset to empty
 * afterward.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace ConnectionProperties
{
    internal sealed class ResourceCursor : GraphDriveClient
    {
        private StorageContext context;
        /// <summary>
        /// -1 means no entry is chosen; SetParentFolderId uses the value only when it lies between
        /// 0 and GetItemCount() minus one.
        /// </summary>
        private int resourceIndex;

        public ResourceCursor(Object obj1, Object obj2, StorageContext obj3) : base(obj1, obj2)
        {
            context = obj3;
            resourceIndex = -1;
        }

        protected internal override string ResolveSetting(ChannelRequest iml)
        {
            String result;

            // Only the OneDriveResourceIndex setting is handled here; every other name goes to the
            // base class.
            if (iml.u("OneDriveResourceIndex"))
            {
                // When iml.l() is true the index is returned as text, so -1 gives "-1"; otherwise
                // iml.a() replaces the index and an empty string is returned.
                if (iml.l())
                {
                    result = resourceIndex + "";
                }
                else
                {
                    resourceIndex = iml.a();
                    result = "";
                }
            }
            else
            {
                result = base.ResolveSetting(iml);
            }

            return result;
        }

        /// <summary>
        /// Deletes the item found at the given path.
        /// </summary>
        public new void HasName(String path)
        {
            SetRemotePath(path);

            DeleteItem();
        }

        public new void SetParentFolderId(String path)
        {
            try
            {
                DriveItem metadata = new DriveItem();

                // With 3 listed items, index 1 uses that item's drive and remote ids, while index
                // 5 or -1 falls back to a lookup by path.
                if (GetListSharedResources() && resourceIndex >= 0 && resourceIndex < GetItemCount())
                {
                    DriveItem item = GetItem(resourceIndex);
                    SetDriveId(item.F());
                    base.SetRemoteId(item.N());
                }
                else
                {
                    // The path's metadata becomes the only entry in the item list.
                    GetItemMetadata("", path, "", metadata);

                    GetItems().Clear();
                    GetItems().Add(metadata);
                }
            }
            finally
            {}

            try
            {
                SetRemotePath(path);
                DownloadItem();
            }
            finally
            {
                // Clearing the ids in finally keeps them from carrying over to later calls, even
                // when the download throws.
                SetDriveId("");
                base.SetRemoteId("");
            }
        }

        public bool TestPath(string path)
        {
            DriveItem metadata = new DriveItem();

            try
            {
                GetItemMetadata("", path, "", metadata);
                return true;
            }
            catch (EdiException)
            {}

            return false;
        }

        public new void SetBaseUrl(String path)
        {
            SetRemotePath(path);

            // Listing repeats until SetDeltaToken, given the parent folder id, returns zero or
            // less.
            do
            {
                ListChildren();
            }
            while (SetDeltaToken(GetParentFolderId()) > 0);
        }

        public void ApplyFilter(String path, String value)
        {
            SetRemotePath(path);
            CreateFolder(value);
        }

        public new void SetRemoteId(String name)
        {
            // Delegates to HasName, which deletes the item at name.
            HasName(name);
        }
   
        public void SetEntry(String data1, string data2)
        {
            DriveItem desc1;

            desc1 = new DriveItem();

            // The stored metadata is passed data2 through hh and then becomes the only list entry
            // for UpdateSelectedItem.
            GetItemMetadata("", data1, "", desc1);
            desc1.hh(data2);

            GetItems().Clear();
            GetItems().Add(desc1);

            SetRemotePath(data1);
            UpdateSelectedItem();
        }

        public void Reopen(String c, String value)
        {
            SetRemotePath(c);
            D(true);
            UploadFile(value);
        }
       
        public void SplitAndStore(String c, String value)
        {
            DriveItem tdesc, cdesc;
            TextBuilder tableName, columnName;

            tdesc = new DriveItem();
            cdesc = new DriveItem();

            tableName = new TextBuilder();
            columnName = new TextBuilder();

            // The part written to tableName is looked up as a path; its N() value and the part in
            // columnName go to MoveOrRename after the item at c is selected by its own N().
            ParameterizedRequest.xJ(value, tableName, columnName, true);

            GetItemMetadata("", c, "", tdesc);
            GetItemMetadata("", tableName.w(), "", cdesc);

            SetRemotePath(c);
            base.SetRemoteId(tdesc.N());
            MoveOrRename(cdesc.N(), columnName.w());
        }
    }
}
