/*
 * Plain holder for a feed's descriptive text fields, each starting as an empty string rather than
 * null, plus an initially empty ExtraFields name list for further values.
 */
using System;
namespace ODataConnector {
  internal sealed class FeedMetadata {
    public string Version="";
    public string Company="";
    public string Copyright="";
    public string Trademark="";
    public string Title="";
    public string Keywords="";
    public string Description="";
    public string Url="";
    public string Language="";
    public string Author="";
    public string Editor="";
    public string Link="";
    public NameList ExtraFields=new NameList();
    public FeedMetadata() {
    }
  }
}
