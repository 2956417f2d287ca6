/*
 * Keeps user-defined views in a file at a configured location. LoadViews reads name and query
 * pairs from it into the base class's parallel ViewNames and ViewQueries arrays.
 * ExecuteViewCommand rewrites the whole file for each create, alter or drop, then clears those
 * arrays and the column cache so the next call rereads the file. GetOrCreate keeps one instance in
 * the cache returned by the context's GetRowCache2.
 */
using System;
namespace DataProvider
{
    internal sealed class JsonViewProvider : ViewProviderBase, IResettable
    {
        private string viewsLocation;
        private bool enabled;

        /// <summary>
        /// Returns the instance stored under JSONViewsInstance when there is one. The location
        /// argument is then ignored, so a later call with a different location still gets the first
        /// instance and its file.
        /// </summary>
        public static JsonViewProvider GetOrCreate(ConnectionContext context, string location)
        {
            ICacheEntry k;
            k = context.GetRowCache2();
            JsonViewProvider retValue;
            retValue = (JsonViewProvider)k.Fetch("JSONViewsInstance");
            if (retValue != null)
            {
                return retValue;
            }

            retValue = new JsonViewProvider(context, location);
            k.Store("JSONViewsInstance", retValue);
            return retValue;
        }

        public JsonViewProvider(ConnectionContext context, string location)
        : base(context)
        {
            viewsLocation = location;
            // enabled records StringUtil.Y(location) once. LoadViews repeats the same test on
            // viewsLocation to choose between reading the file and having no views.
            if (StringUtil.Y(location))
            {
                enabled = true;
            }
            else
            {
                enabled = false;
            }
        }

        public override bool IsEnabled()
        {
            return enabled;
        }

        protected internal override void LoadViews()
        {
            // A non-null ViewNames means the views are already loaded, so the file is read on the
            // first call and again only after ResetCache.
            if (ViewNames == null)
            {
                if (StringUtil.Y(viewsLocation))
                {
                    UserViewReader codeFileParser;
                    codeFileParser = new UserViewReader(viewsLocation, Context.GetEventLog());
                    try
                    {
                        codeFileParser.Load();
                    }
                    catch (Exception we)
                    {
                        string message;
                        message = we.InnerException.Message;
                        throw new ScriptEngineException("JSONViews", message, we);
                    }

                    RecordList2<string> al;
                    al = new RecordList2<string>();
                    RecordList2<string> def;
                    def = new RecordList2<string>();
                    // Names and texts are collected in step, so index k of ViewNames and
                    // ViewQueries describes the same view. ValidateViewNames then throws on
                    // duplicate names.
                    while (codeFileParser.MoveNext())
                    {
                        al.Add(codeFileParser.CurrentName());
                        def.Add(codeFileParser.CurrentText());
                    }

                    ViewNames = al.ToTypedArray(typeof(string));
                    ViewQueries = def.ToTypedArray(typeof(string));
                    ValidateViewNames();
                }
                else
                {
                    // Empty arrays rather than null mark the views as loaded, so later calls do
                    // not test the location again.
                    ViewNames = new string[0];
                    ViewQueries = new string[0];
                }
            }
        }

        protected internal override bool ExecuteViewCommand(int operation, string viewName, SelectStatement query)
        {
            LoadViews();
            int i;
            // i is -1 when no view matches. For create it must stay -1, and for alter and drop a
            // match must exist; otherwise an error is thrown before the file is touched.
            i = IndexOfView(viewName);
            if (operation == ViewProviderBase.OpCreate)
            {
                if (i != -1)
                {
                    throw ErrorFactory5.d("CustomizedSchemaDataContext", "CREATE LOCAL VIEW failed. The local view already exists. View: {0}", viewName);
                }
            }
            else if (operation == ViewProviderBase.OpAlter)
            {
                if (i == -1)
                {
                    throw ErrorFactory5.d("CustomizedSchemaDataContext", "ALTER LOCAL VIEW failed. The local view does not exist. View: {0}", viewName);
                }
            }
            else if (operation == ViewProviderBase.OpDrop)
            {
                if (i == -1)
                {
                    throw ErrorFactory5.d("CustomizedSchemaDataContext", "DROP LOCAL VIEW failed. The local view does not exist. View: {0}", viewName);
                }
            }

            UserViewWriter codeFileSerializer;
            codeFileSerializer = null;
            try
            {
                string ds;
                ds = null;
                if (query != null)
                {
                    IdentifierFormatter serializer;
                    serializer = IdentifierFormatter.I();
                    // Drop passes a null query, so ds stays null and is never written.
                    ds = serializer.Ak(query);
                }

                // The file is rebuilt from the loaded arrays. For views [A, B, C] with B at index
                // 1, alter writes A, the new B and C, and drop writes only A and C.
                codeFileSerializer = new UserViewWriter(viewsLocation, Context.GetEventLog());
                codeFileSerializer.Open();
                int j;
                for (j = 0; j < ViewNames.Length; j++)
                {
                    if (i == j)
                    {
                        if (operation == ViewProviderBase.OpAlter)
                        {
                            codeFileSerializer.WriteQuery(ViewNames[j], ds);
                        }
                        else if (operation == ViewProviderBase.OpDrop)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        codeFileSerializer.WriteQuery(ViewNames[j], ViewQueries[j]);
                    }
                }

                // For create, i is -1, so the loop copied every existing view and the new view is
                // appended last.
                if (operation == ViewProviderBase.OpCreate)
                {
                    codeFileSerializer.WriteQuery(viewName, ds);
                }
            }
            finally
            {
                // The writer stays null if its constructor throws, so Close runs only for a writer
                // that was created.
                if (codeFileSerializer != null)
                {
                    codeFileSerializer.Close();
                }
            }

            ResetCache();
            return true;
        }

        /// <summary>
        /// Linear scan that returns the first i for which StringUtil.tA(viewName, ViewNames[i])
        /// holds. It returns -1 when nothing matches or when the views are not loaded.
        /// </summary>
        private int IndexOfView(string viewName)
        {
            if (ViewNames != null)
            {
                int i;
                for (i = 0; i < ViewNames.Length; i++)
                {
                    if (StringUtil.tA(viewName, ViewNames[i]))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        private void ResetCache()
        {
            // CachedColumns must be cleared together with the names, because its slots are indexed
            // by position in ViewNames and a reload can shift those positions.
            ViewNames = null;
            ViewQueries = null;
            CachedColumns = null;
        }
    }
}
