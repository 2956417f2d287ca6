/*
 * Reads an XML document through element and text events and tracks the current element path. Each
 * uri element directly under a links root becomes one committed row on Q. Any failure is kept in
 * `error`, stops further work and is thrown from D after reading. XBH and XBj only hold public
 * string fields, and XBj also holds an XOj.
 */
using meltevik;
using System;

namespace meltevik
{
  internal class XBf : XBL, QL
  {
    internal XHB Q;
    internal Qf cme = new Qf();
    /// <summary>
    /// text collects the current element's text. altText collects it instead while useAltText is
    /// true.
    /// </summary>
    private string text = "", path = "", altText = "";
    private Exception error = null;
    private bool useAltText = false;

    public XBf(XHB target)
    {
      Q = target;
    }

    public void D(string data)
    {
      cme.t(this);
      cme.Q(false);
      cme.I(false);
      cme.EF(data);
      // Reading completes first, and only then is the stored error thrown, as it is for XHz or
      // wrapped with code "xml" otherwise.
      if (error == null)
        return;
      else if (error is XHz)
        throw (XHz)error;
      else
        throw new XHz("xml", XDz.hy(error));
    }

    public void EL(byte[] bytes)
    {
      try
      {
        if (error != null)
          return;
        if (useAltText)
          altText += XDz.Wm(XDz.Ws(bytes, E));
        else
        {
          if (text != null)
            text += XDz.Wm(XDz.Ws(bytes, E));
        }
      }
      catch (Exception ex)
      {
        text = "";
        error = ex;
      }
    }

    public void sT(string value)
    {
    }

    public void sr(string value)
    {
    }

    public void ch(int code, string value)
    {
    }

    public void cV(string name, string[] values)
    {
    }

    public void sX(string value)
    {
    }

    public void sE(string value)
    {
    }

    public void ss(string value)
    {
    }

    public void cf(string name, string value)
    {
    }

    public void cL(string name, string value)
    {
    }

    public void M(string uri, string localName, string qName, bool isEmpty)
    {
      path = path + "/" + StripPrefix(qName);
      // Clearing at every start means only text after the last start tag is kept for the uri
      // value.
      text = "";
    }

    public void W(string uri, string localName, string qName, bool isEmpty)
    {
      path = XOv.v(path, 0, path.LastIndexOf('/'));
      // The path is popped first, so this matches a uri whose parent is /links. Each such uri sets
      // "links:uri" and commits a row.
      if (!(path.Equals("/links") && qName.Equals("uri")))
        return;
      SetAttribute("links", qName, text);
      CommitRow();
    }

    private void SetAttribute(string prefix, string name, string content)
    {
      try
      {
        if (error != null)
          return;
        name = StripPrefix(name);
        name = XDz.Wl(name);
        if (XDz.WB(prefix))
          Q.rJ(name + "#", content);
        else
          Q.rJ(prefix + ":" + name + "#", content);
      }
      catch (Exception ex)
      {
        error = ex;
      }
    }

    private void CommitRow()
    {
      try
      {
        if (error != null)
          return;
        Q.qp();
      }
      catch (Exception ex)
      {
        error = ex;
      }
    }

    private string StripPrefix(string name)
    {
      // Cuts at the first colon.
      if (name.IndexOf(':') != -1)
        return XOv.l(name, name.IndexOf(':') + 1);
      else
        return name;
    }
  }

  internal sealed class XBH
  {
    public string Q = "", H = "", A = "";
  }

  internal sealed class XBj
  {
    public string O = "", T = "";
    public XOj f = new XOj();
  }
}
