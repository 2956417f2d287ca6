/*
 * Keeps a process-wide table that maps generated string ids to opened XML reader or writer
 * handles, so callers pass ids around instead of the objects. Mode 1 always means a reader and
 * mode 2 a writer. CreateHandle opens a handle and registers it under a fresh id, and CloseHandle
 * removes it. GetReader and GetWriter look an id up, or open an unregistered handle from the
 * context's "uri" value when ParseHelper.ak(id) holds. The XPath and WriteNodes helpers then act
 * on the handles they return, and syncRoot guards the shared counter and table.
 */
using System;

namespace AttributeFormatters
{
  internal class XmlHandleRegistry
  {
    /// <summary>
    /// Only ever increases, and each id is its decimal text, so the first id issued is "1".
    /// </summary>
    private static int handleCounter = 0;
    private static FormatCache handles = new FormatCache();
    private static object syncRoot = new object();

    /// <summary>
    /// The handle is opened before the lock is taken, so a failed open throws without using up an
    /// id or touching the table.
    /// </summary>
    public static string CreateHandle(int mode, string uri, string name, IExecutionContext context)
    {
      object handle = OpenHandle(context, mode, uri);
      lock (syncRoot)
      {
        // NextHandleId takes syncRoot again, which is allowed because C# locks are reentrant for
        // the thread that already holds them.
        string id = NextHandleId();
        handles.x(id, handle);
        return id;
      }
    }

    /// <summary>
    /// Throws HandleException for a null or unknown id. A writer has b() called before its id is
    /// removed, while a reader is removed without further calls.
    /// </summary>
    public static void CloseHandle(string id)
    {
      if (id == null || !handles.ContainsKey(id))
      {
        throw new HandleException("The handle '" + id + "' is invalid.");
      }
      object handle = handles.y(id);
      XmlWriterHandle writer = handle as XmlWriterHandle;
      if (writer != null)
      {
        writer.b();
      }
      lock (syncRoot)
      {
        handles.l(id);
      }
    }

    /// <summary>
    /// A handle opened from the uri here is never stored in the table, so it has no id and cannot
    /// be closed through CloseHandle. An id that refers to a writer throws the mode error.
    /// </summary>
    public static XmlReaderHandle GetReader(IExecutionContext context, string id)
    {
      if (ParseHelper.ak(id))
      {
        return (XmlReaderHandle) OpenFromUri(context, 1);
      }
      XmlReaderHandle reader = LookupHandle(id) as XmlReaderHandle;
      if (reader == null)
      {
        throw new HandleException("The mode is not matched. The handle is not a valid MyXMLReader handle.");
      }
      return reader;
    }

    public static XmlWriterHandle GetWriter(IExecutionContext context, string id)
    {
      if (ParseHelper.ak(id))
      {
        return (XmlWriterHandle) OpenFromUri(context, 2);
      }
      XmlWriterHandle writer = LookupHandle(id) as XmlWriterHandle;
      if (writer == null)
      {
        throw new HandleException("The mode is not matched. The handle is not a valid MyXMLWriter handle.");
      }
      return writer;
    }

    /// <summary>
    /// An OperationException is rethrown unchanged. Any other failure while opening is wrapped in a
    /// HandleException whose message ends with ParseHelper.kg(ex).
    /// </summary>
    private static object OpenFromUri(IExecutionContext context, int mode)
    {
      string uri = context.Ld("uri");
      if (ParseHelper.ak(uri))
      {
        throw new HandleException("The attribute handle or uri is required by the current operation.");
      }
      try
      {
        return OpenHandle(context, mode, uri);
      }
      catch (OperationException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new HandleException("Open xml file failed. " + ParseHelper.kg(ex));
      }
    }

    private static object OpenHandle(IExecutionContext context, int mode, string uri)
    {
      if (mode == 1)
      {
        XmlReaderHandle reader = new XmlReaderHandle();
        reader.J(true);
        reader.XJ(uri);
        return reader;
      }
      if (mode == 2)
      {
        XmlWriterHandle writer = new XmlWriterHandle();
        writer.g(ParseHelper.K(context, uri, true));
        return writer;
      }
      // Any mode other than 1 or 2 is rejected.
      throw new HandleException("Unknown open mode");
    }

    /// <summary>
    /// Skips any number whose text is already a key: with the counter at 4 and "5" taken, the loop
    /// returns "6".
    /// </summary>
    private static string NextHandleId()
    {
      lock (syncRoot)
      {
        string id = null;
        while (id == null || handles.ContainsKey(id))
        {
          handleCounter++;
          id = handleCounter.ToString();
        }
        return id;
      }
    }

    private static object LookupHandle(string id)
    {
      lock (syncRoot)
      {
        if (id == null || !handles.ContainsKey(id))
        {
          throw new HandleException("The handle '" + id + "' is invalid.");
        }
        return handles.y(id);
      }
    }

    public static string SelectXPathValue(XmlReaderHandle reader, string xpath)
    {
      if (reader == null)
      {
        throw new HandleException("Reader must be set");
      }
      if (ParseHelper.ak(xpath))
      {
        throw new HandleException("Invalid xpath.");
      }
      return XPathHelper.GetXPathValue(reader, xpath);
    }

    /// <summary>
    /// Returns an empty list when ParseHelper.ak(xpath) holds, and a path ending in "]" unchecked
    /// as its only entry.
    /// </summary>
    public static ItemList<string> SelectXPathNodes(XmlReaderHandle reader, string xpath)
    {
      if (reader == null)
      {
        throw new HandleException("Reader must be set");
      }
      ItemList<string> paths = new ItemList<string>();
      if (!ParseHelper.ak(xpath))
      {
        if (xpath.EndsWith("]"))
        {
          paths.Add(xpath);
        }
        else
        {
          // XPath positions start at 1. If reader.WL holds for "/a/b[1]" and "/a/b[2]" but not
          // "/a/b[3]", the list is those two paths.
          for (int index = 1; ; index++)
          {
            string path = xpath + "[" + index + "]";
            if (!reader.WL(path))
            {
              break;
            }
            paths.Add(path);
          }
        }
      }
      return paths;
    }

    public static void WriteNodes(XmlWriterHandle writer, int mode, ItemList<string> names, ItemList<string> values, ItemList<string> namespaces)
    {
      if (writer == null)
      {
        throw new HandleException("Writer must be set");
      }
      if (names == null || values == null || namespaces == null)
      {
        throw new HandleException("names, values and namespaces should not be null");
      }
      // Modes 1 to 3 pair each name with the value and namespace at the same index, using null
      // where those lists are shorter.
      if (mode == 1 || mode == 2 || mode == 3)
      {
        for (int i = 0; i < names.S(); i++)
        {
          string name = names.o(i);
          string value = i < values.S() ? values.o(i) : null;
          string ns = i < namespaces.S() ? namespaces.o(i) : null;
          if (mode == 1)
          {
            if (value == null)
            {
              writer.o(name, ns);
            }
            else
            {
              writer.I(name, ns, value);
            }
          }
          else if (mode == 3 && value != null)
          {
            // In mode 3, a name with a null value writes nothing.
            writer.g(name, ns, value);
          }
          else if (mode == 2)
          {
            writer.n();
          }
        }
        // Makes mode 2 call n() once even when names is empty. Otherwise it is called once per
        // name.
        if (mode == 2 && names.S() <= 0)
        {
          writer.n();
        }
      }
      else
      {
        // Modes 4 to 7 use only values, but the length of names sets how many are read. Any other
        // mode writes nothing.
        for (int i = 0; i < names.S(); i++)
        {
          string value = values.o(i);
          if (mode == 4)
          {
            writer.q(value);
          }
          else if (mode == 5)
          {
            writer.w(value);
          }
          else if (mode == 6)
          {
            writer.x(value);
          }
          else if (mode == 7)
          {
            writer.P(value);
          }
        }
      }
    }
  }
}
