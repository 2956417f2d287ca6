/*
 * Collects the inputs of one WebHDFS call and turns them into a request URL. LoadFrom must run
 * first: it records the operation, starts a new query list and copies every setting and stream
 * from the RequestContext. AddParameters then appends op and the operation's own key-value pairs.
 * GetUrl joins baseUrl, path and the encoded query through BuildUrl. SetBaseUrl and SetPath may be
 * called after LoadFrom to override the loaded values.
 */
using System;
using System.Xml.Serialization;


using System.Text;
using System.IO;

using System.Security.Cryptography;

namespace DataProvider
{
	internal class RequestParameters
  {
    internal OperationNames.WebHdfsOperation operation;

    private DataStream StreamContent;

    private DataStream FileStream;

    private string baseUrl;

    private string BlockSize;

    private string Content;

    private string CreateParent;

    private string Destination;

    private string Encoding;

    private string FilePath;

    private string Group;

    private string NewLength;

    private string OldSnapshotName;

    private string Overwrite;

    private string Owner;

    private string path;

    private string Permission;

    private string Recursive;

    private string SnapshotName;

    private string Sources;

    private string User;

    private string WriteToFile;

    private string Offset;

    private string Length;

    private string BufferSize;

    /// <summary>
    /// Every call replaces queryParams with an empty list, so pairs added for an earlier operation
    /// do not carry over.
    /// </summary>
    public void LoadFrom(RequestContext pArg, OperationNames.WebHdfsOperation op)

    {
      this.operation = op;

      this.queryParams = new RecordList2<NameValuePair4>();

      this.baseUrl = pArg.La("baseurl");

      this.BlockSize = pArg.La("BlockSize");

      this.Content = pArg.La("Content");

      this.CreateParent = pArg.La("CreateParent");

      this.Destination = pArg.La("Destination");

      this.Encoding = StringUtil.tQ(pArg.La("Encoding"), "NONE");

      this.FilePath = pArg.La("FilePath");

      // The two stream entries are cast to DataStream, so an entry of any other type throws here.
      this.FileStream = (DataStream)pArg.Lk("stream:FileStream");

      this.Group = pArg.La("Group");

      this.NewLength = pArg.La("NewLength");

      this.OldSnapshotName = pArg.La("OldSnapshotName");

      this.Overwrite = pArg.La("Overwrite");

      this.Owner = pArg.La("Owner");

      this.path = pArg.La("Path");

      this.Permission = pArg.La("Permission");

      this.Recursive = pArg.La("Recursive");

      this.SnapshotName = pArg.La("SnapshotName");

      this.Sources = pArg.La("Sources");

      this.StreamContent = (DataStream)pArg.Lk("stream:Stream");

      this.User = pArg.La("User");

      this.WriteToFile = pArg.La("WriteToFile");

      this.Offset = pArg.La("Offset");

      this.Length = pArg.La("Length");

      this.BufferSize = pArg.La("BufferSize");

    }

    /// <summary>
    /// The list starts empty so that AddParameters also works without LoadFrom. In that case
    /// operation keeps its default value OPEN.
    /// </summary>
    internal RecordList2<NameValuePair4> queryParams = new RecordList2<NameValuePair4>();

    public RequestParameters()
    {
    }

    public void SetBaseUrl(string baseUrl)

    {
      this.baseUrl = baseUrl;

    }

    public string GetUrl()

    {
      string urlStr = BuildUrl(this.baseUrl, this.path, this.queryParams);

      return urlStr;
    }

    /// <summary>
    /// A slash is added before path only when it does not start with one, and after path only when
    /// it does not end with one. With base "B" and path "a/b" the result is "B/a/b/" followed by
    /// the encoded query, and the path "/a/b/" gives the same result. The base URL itself is used
    /// as given.
    /// </summary>
    public static string BuildUrl(string bUrl, string path, RecordList2<NameValuePair4> queryList)

    {
      string strB = bUrl;


      bool h = !StringUtil.vO(path);
      if(h)
      {
        // The path is passed through StringUtil.vj. Every occurrence of vj("/") in the result is
        // then replaced with a plain "/", so separators stay literal in the URL.
        path = StringUtil.vj(path).Replace(StringUtil.vj("/"), "/");


        strB += ((path.StartsWith("/"))?"" : "/") + path + ((path.EndsWith("/"))? "": "/");

      }

      // The query string is appended only when the list holds at least one pair.
      h = queryList != null && queryList.Length() > 0;
      if(h)
      {
        strB += ConnectionHelper.BuildEncodedQueryString(queryList, true);
      }

      string ret = strB;

      return ret;
    }

    /// <summary>
    /// A pair is skipped when StringUtil.vO returns true for its value, so settings that were never
    /// set can stay out of the query.
    /// </summary>
    public static void AddParameter(RecordList2<NameValuePair4> queryList, string key, string value)

    {
      bool h = StringUtil.vO(value);
      if(!h)
      {
        queryList.Add(new NameValuePair4(key, value));

      }
    }


    /// <summary>
    /// op is added before the other pairs, then keys and values are paired by index. arrValues must
    /// be at least as long as arrKeys. For MKDIRS with Permission "755" and User "hdfs" the list
    /// becomes op=MKDIRS, Permission=755, user.name=hdfs. Calling this twice without LoadFrom
    /// appends op and every key a second time.
    /// </summary>
    public void AddParameters(string[] arrKeys, string[] arrValues)

    {

      AddParameter(queryParams, "op", OperationNames.ToOperationName(operation));


      for(int i = 0; i < arrKeys.Length; i++)

      {
        AddParameter(queryParams, arrKeys[i], arrValues[i]);
      }
    }

    public DataStream GetInputStream()

    {
      DataStream ret = this.StreamContent;

      return ret;
    }

    public DataStream GetFileStream()

    {
      DataStream ret = this.FileStream;

      return ret;
    }

    public string GetBlockSize()

    {
      string ret = this.BlockSize;

      return ret;
    }

    public string GetContent()

    {
      string ret = this.Content;

      return ret;
    }

    public string GetCreateParent()

    {
      string ret = this.CreateParent;

      return ret;
    }

    public string GetDestination()

    {
      string ret = this.Destination;

      return ret;
    }

    public string GetEncoding()

    {
      string ret = this.Encoding;

      return ret;
    }

    public string GetFilePath()

    {
      string ret = this.FilePath;

      return ret;
    }

    public string GetGroup()

    {
      string ret = this.Group;

      return ret;
    }

    public string GetNewLength()

    {
      string ret = this.NewLength;

      return ret;
    }

    public string GetOldSnapshotName()

    {
      string ret = this.OldSnapshotName;

      return ret;
    }

    public string GetOverwrite()

    {
      string ret = this.Overwrite;

      return ret;
    }

    public string GetOwner()

    {
      string ret = this.Owner;

      return ret;
    }

    public void SetPath(string path)

    {
      this.path = path;

    }

    public string GetPermission()

    {
      string ret = this.Permission;

      return ret;
    }

    public string GetRecursive()

    {
      string ret = this.Recursive;

      return ret;
    }

    public string GetSnapshotName()

    {
      string ret = this.SnapshotName;

      return ret;
    }

    public string GetSources()

    {
      string ret = this.Sources;

      return ret;
    }

    /// <summary>
    /// Returns the value loaded from the "User" setting, which the operations send as the user.name
    /// query parameter.
    /// </summary>
    public string GetUserName()

    {
      string ret = this.User;

      return ret;
    }

    public string GetWriteToFile()

    {
      string ret = this.WriteToFile;

      return ret;
    }

    public string GetOffset()

    {
      string ret = this.Offset;

      return ret;
    }

    public string GetLength()

    {
      string ret = this.Length;

      return ret;
    }

    public string GetBufferSize()

    {
      string ret = this.BufferSize;

      return ret;
    }

  }
}
