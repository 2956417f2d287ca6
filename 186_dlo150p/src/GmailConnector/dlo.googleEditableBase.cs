/*
 * Turns a Google Data Atom reply into operation outputs. ProcessFeed wraps the XML in an
 * XPathRowReader stored in Feed; ProcessEntry and CollectEntryValues then reposition that reader
 * with SetXPath, so ProcessFeed must run first. A single entry ends in one pv call. A feed ends in
 * one pv call per entry, with feed-level values gathered into a JsonObject and repeated on each
 * entry as feed_ keys. Child elements are walked recursively, and attribute outputs are named from
 * the element name plus the attribute name.
 */
using System;

namespace GmailConnector {
internal class EntryOperationBase : DocsConstants {

    /// <summary>
    /// Feed is null until ProcessFeed assigns it, and each ProcessFeed call replaces it. The other
    /// methods work from its current position, so they depend on call order.
    /// </summary>
    protected internal XPathRowReader Feed = null;

    protected internal void ProcessFeed(IRequestContext context, String title, String description, String xml)
    {
        JsonObject feedValues = new JsonObject();
        JsonObject values;
        bool isEntry;
        JsonArray paths;
        JsonKeyEnumerator keys;
        // A title for which Bh holds becomes "Google Data Entry". For a feed of three entries, the
        // per-entry titles are then "Google Data Entry 1" through "Google Data Entry 3".
        if (OperationHelper.Bh(title)) {
            title = "Google Data Entry";
        }
        if (OperationHelper.Bh(description)) description = null;
        this.Feed = new XPathRowReader(context, xml);

        paths = this.Feed.GetIndexedPaths(this.Feed.GetCurrentKey(), "");
        isEntry = false;
        // A document whose current key starts with /entry is handled as a single entry; anything
        // else is walked as a feed.
        if (this.Feed.GetCurrentKey().StartsWith("/entry")) {
            isEntry = true;
        }
        if (isEntry) {
            // The element map of /entry is set first. Each child path is then processed with no
            // prefix and no collector, so the children go straight to context outputs.
            values = this.Feed.ReadElementMap("/entry");
            keys = values.F();
            while (keys.tE()) {
                string key = (string) keys.tx();
                context.ps(key, (string) values.g(key));
            }
            int index = 0;
            while (index < paths.X()) {
                string path = (string) paths.P(index);
                ProcessEntry(context, path, null, null);
                index++;
            }
            context.pv(title, description);
        } else {
            // entryCount also serves as the 1-based XPath position, so the n-th entry child is
            // read as /feed/entry[n]. Element names are compared lower-cased.
            int entryCount = 0;
            int index = 0;
            while (index < paths.X()) {
                string path = (string) paths.W(index);
                this.Feed.SetXPath(path);
                if (this.Feed.GetCurrentName().ToLower().Equals("entry")) {
                    entryCount++;
                    values = this.Feed.ReadElementMap("/feed/entry[" + entryCount + "]");
                    keys = values.F();
                    while (keys.tE()) {
                        string key = (string) keys.tx();
                        context.ps(key, (string) values.g(key));
                    }
                    JsonArray entryPaths = this.Feed.GetIndexedPaths(path, "");
                    for (int entryIndex = 0; entryIndex < entryPaths.X(); entryIndex++) {
                            ProcessEntry(context, (string) entryPaths.P(entryIndex), null, null);
                    }
                    // feedValues holds only the feed-level children met before this entry in
                    // document order. A feed element placed after the first entry therefore
                    // appears only on later entries. Lists are emitted as feed_<key># once per
                    // item, and single strings as feed_<key>.
                    keys = feedValues.F();
                    while (keys.tE()) {
                        string key = (string) keys.tx();
                        if (feedValues.g(key) is JsonArray) {
                            JsonArray list = (JsonArray) feedValues.g(key);
                            for (int listIndex = 0; listIndex < list.X(); listIndex++) {
                                context.ps("feed_" + key + "#", (string) list.W(listIndex));
                            }
                        } else {
                            context.ps("feed_" + key, (string) feedValues.g(key));
                        }
                    }
                    context.pv(title + " " + entryCount, description);
                } else ProcessEntry(context, path, null, feedValues);
                index++;
            }
        }
    }

    protected internal void ProcessEntries(IRequestContext context, JsonArray paths, String prefix, JsonObject values)
    {
        for (int num = 0; num < paths.X(); num++) 
            ProcessEntry(context, (string) paths.P(num), prefix, values);
      
    }

    /// <summary>
    /// Handles one element in one of four cases: it has child nodes, it has text, it is a link, or
    /// it is anything else, in which case only its attributes are collected. With values null,
    /// results go to context under keys ending in #; otherwise they are stored in values.
    /// </summary>
    protected internal void ProcessEntry(IRequestContext context, string path, string prefix, JsonObject values)
    {
        this.Feed.SetXPath(path);
        string name = this.Feed.GetCurrentName();
        string value = this.Feed.GetCurrentContent();
        string namePrefix = "";
        if (prefix != null) 
            namePrefix = prefix + "_";
        try
        {
            // For an element with children, its attributes are collected, and then each child is
            // processed with Feed.GetCurrentName() as the prefix instead of namePrefix. The
            // incoming prefix is therefore not carried further down; for example,
            // /entry/author/name gives author_name.
            if (this.Feed.GetNodeCount() > 0) {
                CollectEntryValues(context, path, namePrefix + name, values);
                ProcessEntries(context, this.Feed.GetIndexedPaths(path, ""), this.Feed.GetCurrentName(), values);
                return;
            }
            // An element with text has its text stored under the prefixed name, and its attributes
            // are collected as well.
            if (OperationHelper.Bh(this.Feed.GetCurrentContent())==false) {
                if (values == null) {
                    context.ps(OperationHelper.Bn(namePrefix + name) + "#", value);
                    CollectEntryValues(context, path, namePrefix + name, values);
                    return;
                }
                values.g(OperationHelper.Bn(namePrefix + name), value);
                CollectEntryValues(context, path, namePrefix + name, values);
                return;
            }

            // A link is reported as <rel>link holding its href; for example, rel "edit" gives the
            // editlink output, and a link without rel stays "link". For rel "replies", the
            // adjusted type is appended before "link". Only href is reported; the link's other
            // attributes are not collected.
            if (name.Equals("link")) {
                JsonObject attributes = this.Feed.ReadElementMap(path);
                if (attributes.ContainsKey("rel")) {
                    string rel = (string) attributes.g("rel");
                    if (rel.Equals("replies")) {
                        string type = (string) attributes.g("type");
                        if (type.IndexOf("/") > -1) 
                            type = StringHelper.c(type, type.LastIndexOf('/') + 1);
                        rel = rel + type.Replace("+", "");
                    }
                    if (rel.IndexOf("#") > -1)
                        rel = StringHelper.c(rel, rel.LastIndexOf('#') + 1);
                    name = rel + "link";
                }
                value = (string) attributes.g("href");
                if (values == null) {
                    context.ps(OperationHelper.Bn(namePrefix + name) + "#", value);
                    return;
                }
                values.g(OperationHelper.Bn(namePrefix + name), value);
                return;
            }
            CollectEntryValues(context, path, namePrefix + name, values);
        }
        catch (GoogleApiException) {}
      
    }

    /// <summary>
    /// Adds each attribute under &lt;name&gt;_&lt;attribute&gt;, with the key passed through Bn.
    /// With no collector, each value goes to context under a # key. Otherwise the values accumulate
    /// in one JsonArray per key, created on first use, so two same-named elements carrying the same
    /// attribute build a two-item list.
    /// </summary>
    protected internal void CollectEntryValues(IRequestContext context, String path, String name, JsonObject values)
    {
        JsonObject attributes = this.Feed.ReadElementMap(path);
        JsonKeyEnumerator enumerator = attributes.F();
        while (enumerator.tE()) 
        {
            string value;
            string key = (string) enumerator.tx();
            if (values == null) {
                value = (string) attributes.g(key);
                context.ps(OperationHelper.Bn(name + "_" + key) + "#", value);
                continue;
            }
            string valueKey = OperationHelper.Bn(name + "_" + key);
            if (values.g(valueKey) != null) {
                JsonArray list = (JsonArray) values.g(valueKey);
                value = (string) attributes.g(key);
                list.Add(value);
                continue;
            }
            JsonArray newList = new JsonArray();
            value = (string) attributes.g(key);
            newList.Add(value);
            values.g(OperationHelper.Bn(name + "_" + key), newList);
        }
    }

    /// <summary>
    /// These static strings are rsb:info fragments that the subclasses' GetDescription methods
    /// reuse.
    /// </summary>
    protected internal static string ServiceInputDefinition = "<input name=service desc='The service identifier to authenticate with (i.e. blogger, cl, writely, etc.). Refer to Google Data API documentation for details.' required='true'/>";

        protected internal static string UrlInputDefinition = "<input name=url desc='The endpoint URL to submit gdata requests to.' required='true' />";

    protected internal static string IdOutputDefinition = "<output name=id desc='The identifier of the entry.'/>";

           protected internal static string TitleOutputDefinition = "<output name=title desc='The title of the entry.'/>";

    protected internal static string UpdatedOutputDefinition = "<output name=updated desc='The last updated date and time of the entry.'/>";

        protected internal static string EditLinkOutputDefinition = "<output name=editlink desc='The edit link for the entry. Used for subsequent updating and/or deleting.'/>";
  
}
}
