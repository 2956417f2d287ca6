/*
 * Lists the columns of a SharePoint list through the synchronous ListsClient. GetListFields makes
 * the client raise OnField once per column, and each call builds a ListColumnInfo from the
 * callback arguments plus further queries on mClient, then adds it to mColumns. After the request,
 * PutIDFirst reorders the columns: key or "id" columns go first, and the rest are sorted by name.
 * Execute then sets one group of output parameters per column and calls Notify for each. A
 * ClientException is logged with the exchange and rethrown as an AddressException, and the
 * exchange is logged after the loop.
 */
using System;
using System.Collections.Generic;

namespace SharePointProvider
{
    /// <summary>
    /// remoting procedure for "ListColumns"
    /// </summary>
    class ListColumnsAction : ActivityBase, IListsCallback
    {
        ActivityContext mContext;
        /// <summary>
        /// Kept as a field because OnField, called back during GetListFields, queries it for
        /// per-column details. mColumns is filled by those callbacks and is read only after the
        /// request returns.
        /// </summary>
        ListsClient mClient;
        // return list of SPFields
        ItemList2<ListColumnInfo> mColumns = new ItemList2<ListColumnInfo>();

        public void Execute(ActivityContext context)
        {
            mContext = context;
            mClient = new ListsClient(this);

            // Set variables.
            SharePointConnector.ApplySyncConnectionSettings(context, mClient);

            if (PlatformHelper.IsPlatformGAE())
            {
                PlatformHelper.SetPlatform(context, null);
                mClient.ExecuteCommand("UsePlatformHTTPClient=true");
            }
            try 
            {
                // This call drives the OnField callbacks, so mColumns is complete only once it
                // returns.
                mClient.GetListFields(context.GetParam("list"));
            }
            catch(ClientException e1)
            {
                SharePointConnector.LogSyncExchangeAndError(context, mClient, e1);
                throw new AddressException(e1);
            }

            // put finding field at the first place.
            mColumns = PutIDFirst(mColumns);

            // Runs over the reordered list, so output order follows PutIDFirst.
            for(Int32 i = 0; i < mColumns.Size(); i++)
            {
                ListColumnInfo fieldInfo = mColumns.Get(i);
                context.SetParam("name", fieldInfo.Name);
                // A Calculated column with a result type is reported as, for example,
                // "Calculated(Number)"; with an empty detail it is reported as "Calculated".
                if(fieldInfo.TypeName.Equals("Calculated") && !fieldInfo.TypeDetail.Equals(""))
                {
                    context.SetParam("type",fieldInfo.TypeName+"("+ fieldInfo.TypeDetail +")");
                }
                else 
                {
                    context.SetParam("type", fieldInfo.TypeName);
                }
                // Term store ids are read from the client again, by the column's Index, rather
                // than from the values captured in OnField.
                if(fieldInfo.TypeName.Equals("TaxonomyFieldType"))
                {
                    context.SetParam("termstoreid", mClient.ExecuteCommand("ListFields[" + fieldInfo.Index + "].SspId"));
                    context.SetParam("termsetid", mClient.ExecuteCommand("ListFields[" + fieldInfo.Index + "].TermSetId"));
                    context.SetParam("anchorid", mClient.ExecuteCommand("ListFields[" + fieldInfo.Index + "].AnchorId"));
                }
                context.SetParam("displayname", fieldInfo.DisplayName);
                // Concatenating a Boolean with "" produces "True" or "False".
                context.SetParam("isrequired", ""+fieldInfo.IsRequired);
                context.SetParam("hidden", ""+fieldInfo.IsHidden);
                context.SetParam("iskey", ""+fieldInfo.IsKey);
                context.SetParam("readonly", ""+fieldInfo.IsReadOnly);
                context.SetParam("frombasetype", ""+fieldInfo.FromBaseType);

                // Notify is called once per column, after all of that column's parameters are set.
                context.Notify(fieldInfo.Name, "");
            }

            // update variables.
            SharePointConnector.LogSyncExchange(context, mClient);
        }

        public String GetDescription()
        {
            String stuffs =
            "<rsb:info desc='Lists all the columns of a list on a SharePoint site.'>" +
             TextHelper.ProvideHelp(SharePointConnector.ProviderPrefix) +
             SharePointConnector.AllInputDefinitions + SharePointConnector.ListInputDefinition +
            "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
            "<output name=displayname\t  desc='User friendly column name.' /><output name=isrequired   \tdesc='Indicates whether it is a required value.' /><output name=name         \tdesc='The internal name of the column. This can be used to pass into the &apos;GetListItem&apos; operation.' /><output name=type         \tdesc='The data type of the column.' /><output name=termstoreid   \tdesc='TermStore ID that TermSets belong to.' /><output name=termsetid     \tdesc='The termSetId of the specified term.' /><output name=anchorid     \tdesc='The anchorId of the term column.' /><output name=hidden     \t  desc='Boolean describing if the column is a hidden column.' /><output name=iskey     \t    desc='Boolean describing if the column is the primary key.' /><output name=readonly     \tdesc='Boolean indicating if the column is read only.' /></rsb:info>";

            return stuffs;
        }

        // put the element containing "id" to the beginning of the list.
        private ItemList2<ListColumnInfo> PutIDFirst(ItemList2<ListColumnInfo> list)
        {
            // Splits columns into key columns and the rest, sorts the rest by Name, then puts the
            // key columns in front.
            ItemList2<ListColumnInfo> idList = new ItemList2<ListColumnInfo>();
            ItemList2<ListColumnInfo> notIDList = new ItemList2<ListColumnInfo>();
            foreach (ListColumnInfo info in list)
            {
                // The name test ignores case, so "ID" and "Id" both count. Such a column is also
                // marked IsKey, which changes its iskey output to True.
                if (info.IsKey || info.Name.ToLower().Equals("id"))
                {
                    info.IsKey = true;
                    idList.Add(info);
                }
                else
                {
                    notIDList.Add(info);
                }
            }
            // The sort uses ListColumnInfo.CompareTo, that is, culture-aware String.Compare on
            // Name.
            List<ListColumnInfo> temp = notIDList.GetItems();
            temp.Sort();
            notIDList.SetItems(temp);
            // Each key column is inserted at position 0, so key columns end up in reverse order of
            // discovery. For example, keys found as [A, B] and sorted others [C, D] give [B, A, C,
            // D].
            foreach (ListColumnInfo field in idList)
            {
                notIDList.Insert(0, field);
            }
            return notIDList;
        }

        /// <summary>
        /// Called by mClient once per column while GetListFields runs, and it reads per-column
        /// details from the client by index.
        /// </summary>
        public void OnField(String type, String name, String displayName, Boolean required, String description)
        {
            ListColumnInfo field = new ListColumnInfo();
            // Assumes the client's field count already includes this column when the callback
            // fires; for example, the first column sees a count of 1 and gets Index 0.
            field.Index = mClient.GetListFieldCount() - 1;
            field.TypeName = type;
            // Only Calculated columns get a TypeDetail. For them it is the ResultType attribute,
            // read with the selector that BuildXPathAttributeSelector builds.
            if(type.Equals("Calculated"))
            {
                field.TypeDetail = mClient.GetBeforeField(SharePointConnector.BuildXPathAttributeSelector("ResultType"));
            }
            else if(type.Equals("TaxonomyFieldType")) 
            {
                field.SspId = mClient.ExecuteCommand("ListFields[" + field.Index + "].SspId");
                field.TermSetId = mClient.ExecuteCommand("ListFields[" + field.Index + "].TermSetId");
                field.AnchorId = mClient.ExecuteCommand("ListFields[" + field.Index + "].AnchorId");
            }
            // A byte order mark is stripped from the internal name before it is stored.
            field.Name = PlatformHelper.RemoveBOM(name);
            field.DisplayName = displayName;
            field.Description = description;
            field.IsRequired = required;
            // These flags are queried from the client by Index, so Index must be set first.
            field.IsHidden = mClient.IsFieldHidden(field.Index);
            field.IsKey = mClient.IsFieldKey(field.Index);
            field.IsReadOnly = mClient.IsFieldReadOnly(field.Index);
            field.FromBaseType = mClient.IsFieldFromBaseType(field.Index);
            mColumns.Add(field);
        }

        public void OnTitle(String dummy, String dummy2, String dummy3, String dummy4, String dummy5) { }
        public void OnIndex(String dummy, String dummy2, String dummy3, String dummy4, Int32 dummy5) { }
        public void OnCode(Int32 dummy, String dummy2) { }
        public void OnRequest(String dummy, Int32 dummy2, Int32 dummy3, String dummy4, String dummy5, String dummy6, String dummy7, Int32 dummy8, String dummy9) { }
        public void OnText(String dummy, String dummy2) { }
        public void OnDetail(String dummy, String dummy2, String dummy3, String dummy4) { }
        public void OnResponse(Byte[] data, String dummy2, String dummy3, String dummy4, Boolean[] dummy5)
        {
            try
            {
                dummy5[0] = ChunkHandler.RememberTraffic(mContext, data, dummy5[0]);
            }
            catch (System.Exception e) { }
        }
        public void OnWarning(String dummy) { }
    }

    /// <summary>
    /// A mutable record for one column. Its string fields start as "", so comparisons and Equals
    /// calls on them work before they are set, and Index stays -1 until OnField assigns it.
    /// </summary>
    internal sealed class ListColumnInfo : IComparable
    {
        public ListColumnInfo() {}

        public int CompareTo(object o)
        {
            // Orders by Name with culture-aware String.Compare. The cast throws if the object
            // compared against is not a ListColumnInfo.
            return String.Compare(Name, ((ListColumnInfo) o).Name);
        }

        public String DisplayName = "";
        public String Name = "";
        public String Description = "";
        public String TypeName = "";
        public String TypeDetail = "";
        public String SspId = "";
        public String TermSetId = "";
        public String AnchorId = "";

        public Boolean FromBaseType = false;
        public Boolean IsRequired = false;
        public Boolean IsHidden = false;
        public Boolean IsKey = false;
        public Boolean IsReadOnly = false;

        public int Index = -1;
    }
}
