/*
 * Gets XML text from the inherited FetchSource and configures an NLs instance from the operation's
 * options. It then builds FormatCache maps that pair element, array, aggregate and delimited
 * XPaths with names, and calls wa.J with the element map and the repeat-element XPaths. Every
 * option and map reaches wa before wa.J runs. Afterwards it looks at wa.kc and throws
 * OperationException when a result code entry does not match resultsuccesscode, or when an error
 * message entry is present.
 */
using System;

namespace AttributeFormatters
{
  internal class GetXmlData : XmlRequestBase, IOperation
  {
    public string /* IOperation */ Describe()
    {
      // The shared namespace, common options, OAuth, uri and text definitions come first from
      // XmlRequestBase's static fields. The inputs that Execute reads follow them.
      string val =
        "<rsb:info desc='Get, put, or post a XML file using the specified URI.'> " +
        XmlRequestBase.NamespaceDeclaration +
        XmlRequestBase.CommonOptionsDefinition +
        XmlRequestBase.OAuthInputDefinition +
        XmlRequestBase.UriInputDefinition +
        XmlRequestBase.TextInputDefinition +
        "<input name=user                     desc='The username used for authentication.' />" +
        "<input name=password                 desc='The password used for authentication.' />" +
        "<input name=authscheme               desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' />" +
        "<input name=kerberostoken            desc='The kerberos token used for authentication.' />" +
        "<input name=paramname#               desc='The name for each parameter to pass with the request.'/>" +
        "<input name=paramvalue#              desc='The value for each parameter to pass with the request.'/>" +
        "<input name=cookie:*                 desc='Any cookies that should be added to the request.' />" +
        "<input name=method                   desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/>" +
        "<input name=data                     desc='Data to include in the put or the post. To post a file use a file:// URI.' default='' />" +
        "<input name=contenttype              desc='The content type of the post. Relevant only if data is specified.' default='' />" +
        "<input name=repeatelement#           desc='The XPath to an element that is repeated in the document (for example, /rss/channel/item).' default='/' />" +
        "<input name=subrepeatelement         desc='XPath of sub-repeat element.'/>" +
        "<input name=indexparentnodes         desc='Multiple occurrences of the same element will be indexed if this is set to true.  If set to false, multiple occurrences will be combined into an array.' default='TRUE' values='TRUE, FALSE'/>" +
        "<input name=getallrepeatelementtags  desc='Gets all elements under repeatelement regardless of whether or not they&apos;re specified in the elementmap or elementarraymap.' default='TRUE' values='TRUE, FALSE'/>" +
        "<input name=elementmappath#          desc='The XPath to the subelement that you want to specify as columns within your chosen row. This can be relative to the item (for example, title) or absolute (for example, /rss/@version).'  default='' />" +
        "<input name=elementmapname#          desc='The name of the chosen elementmappath. The elementmapname input can be used to give a name to the XPath chosen in elementmappath.'  default='' />" +
        "<input name=elementarraymappath#     desc='The XPath to the element that you want to specify as an array.'/>" +
        "<input name=elementarraymapname#     desc='The name of the chosen elementarraymappath.  The elementarraymapname input can be used to give a name to the XPath chosen in elementarraymappath.'/>" +
        "<input name=aggregateformat          desc='The format to use with aggregate values.' values='json, xml' default='xml'/>" +
        "<input name=aggregatepath#           desc='The XPath to the element that you want to return as an aggregate.'/>" +
        "<input name=aggregatename#           desc='The name of the chosen aggregate.  The aggregatename input can be used to give a name to the aggregate XPath chosen in aggregatexpath.'/>" +
        "<input name=delimitedpath#           desc='The XPath to the element that you want to return as a delimited list.'/>" +
        "<input name=delimitedname#           desc='The name of the chosen delimited list.  The delimitedname input can be used to give a name to the delimited list XPath chosen in delimitedxpath.'/>" +
        "<input name=fielddelimiter           desc='The field delimiter to use when creating a delimited list. default=','/>" +
        "<input name=pushprefix               desc='The prefix to be prepended to each item attr that is pushed.'  default=''/>" +
        "<input name=outputprefix             desc='Specifies whether the prefix should be output with each attr of an item pushed.' default='FALSE' values='TRUE, FALSE'/>" +
        "<input name=resultcodexpath          desc='XPath of the result code element in the response.'/>" +
        "<input name=resultsuccesscode        desc='Success code of the value located at \"resultcodexpath\" that is used to verify and identify the request as being successful.'/>" +
        "<input name=errormsgxpath            desc='XPath of the error message returned in the response.'/>" +
        "<input name=usevectoritems           desc='Specifies whether to use vector items instead of hash items.'  default='FALSE' values='TRUE, FALSE'/>" +
        "<output name='*'                     desc='The elements and the attributes found within each item element.' /></rsb:info>";
      return val;
    }

    public void /* IOperation */ Execute(IExecutionContext context)
    {
      // FetchSource returns either the fetched XML or the text input, or it throws. When it
      // throws, no map is built and wa is never created.
      string xml = FetchSource(context);

      // NLs is given the context when it is constructed. usevectoritems, pushprefix and
      // outputprefix go to ParseHelper with the second arguments false, "" and false, which match
      // the Describe defaults FALSE, '' and FALSE.
      NLs wa = new NLs(context);
      wa.C(ParseHelper.Ip(context.Ld("usevectoritems"), false));
      wa.e(ParseHelper.Iv(context.Ld("pushprefix"), ""));
      wa.F(ParseHelper.Ip(context.Ld("outputprefix"), false));
      FormatCache elementMap = new FormatCache();
      // Paths and names are paired by the same index c, so the path at index 0 is stored under the
      // name at index 0. If the counts differ, the operation throws before any entry is added.
      if (context.NZ("elementmappath") != context.NZ("elementmapname"))
        throw new OperationException("XMLGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
      for (int c = 0; c < context.NW().Lp("elementmappath"); c++)
        elementMap.x(context.Rp("elementmappath", c), context.Rp("elementmapname", c));
      // Array-mapped paths are handed to wa through wa.g, separately from elementMap. elementMap
      // itself only reaches wa as an argument to wa.J.
      FormatCache elementArrayMap = new FormatCache();
      if (context.NZ("elementarraymappath") != context.NZ("elementarraymapname"))
        throw new OperationException("XMLGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
      for (int c = 0; c < context.NZ("elementarraymappath"); c++)
        elementArrayMap.x(context.Rp("elementarraymappath", c), context.Rp("elementarraymapname", c));
      wa.g(elementArrayMap);
      // Aggregates follow the same pairing and count check as the element map. Their format comes
      // from aggregateformat, with NLs.L as the second argument when it is resolved.
      FormatCache aggregateMap = new FormatCache();
      if (context.NZ("aggregatepath") != context.NZ("aggregatename"))
        throw new OperationException("XMLGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
      for (int c = 0; c < context.NZ("aggregatepath"); c++)
        aggregateMap.x(context.Rp("aggregatepath", c), context.Rp("aggregatename", c));
      wa.K(aggregateMap);
      wa.y(ParseHelper.Iv(context.Ld("aggregateformat"), NLs.L));
      // Delimited lists are paired the same way. The fielddelimiter input is then resolved with
      // "," as its second argument, which matches the separator named in Describe.
      FormatCache delimitedMap = new FormatCache();
      if (context.NZ("delimitedpath") != context.NZ("delimitedname"))
        throw new OperationException("XMLGetOps", "You must specify an delimitedpath for each delimitedname, and vice versa.");
      for (int c = 0; c < context.NZ("delimitedpath"); c++)
        delimitedMap.x(context.Rp("delimitedpath", c), context.Rp("delimitedname", c));
      wa.n(delimitedMap);
      wa.h(ParseHelper.Iv(context.Ld("fielddelimiter"), ","));
      // These entries are stored in elementMap under the fixed names resultcodexpath,
      // resultsuccesscode and errormsgxpath. The checks after wa.J look these names up in wa.kc,
      // so renaming a key on only one side disables its check.
      if (!ParseHelper.ak(context.Ld("resultcodexpath")))
        elementMap.x(context.Ld("resultcodexpath"), "resultcodexpath");
      if (!ParseHelper.ak(context.Ld("resultsuccesscode")))
        elementMap.x(context.Ld("resultsuccesscode"), "resultsuccesscode");
      if (!ParseHelper.ak(context.Ld("errormsgxpath")))
        elementMap.x(context.Ld("errormsgxpath"), "errormsgxpath");
      // Repeat-element XPaths are collected in index order and passed to wa.J together with
      // elementMap. The Describe default for repeatelement# is '/'.
      ItemList2<string> xpaths = new ItemList2<string>();
      for (int c = 0; c < context.NW().Lp("repeatelement"); c++)
        xpaths.Add(context.Rp("repeatelement", c));
      wa.b(ParseHelper.Ip(context.Ld("indexparentnodes"), true));
      if (!ParseHelper.ak(context.Ld("subrepeatelement")))
        wa.S(context.Ld("subrepeatelement"));
      // Any new option has to be handed to wa above this call, because wa.J is the only processing
      // step. getallrepeatelementtags is resolved here with true as its second argument.
      wa.J(xml, elementMap, xpaths, ParseHelper.Ip(context.Ld("getallrepeatelementtags"), true));
      //
      // If resultcodexpath is specified, ensure result is a match
      //
      LookupTable<string, ItemList<string>> results = wa.kc();
      // Both sides are lower-cased before comparing, so a result of "OK" matches a
      // resultsuccesscode of "ok". The compared value is results.o("resultcodexpath").o(0).
      if (results.ContainsKey("resultcodexpath"))
      {
        if (!(results.o("resultcodexpath")).o(0).ToLower().Equals(context.Ld("resultsuccesscode").ToLower()))
          throw new OperationException("XMLGetOps", (results.o("")).o(0));
      }
      else if (results.ContainsKey("errormsgxpath"))//if errormsgxpath specified, ensure it's empty
      {
        // This branch runs only when there is no result code entry. In that case, the presence of
        // an errormsgxpath entry throws regardless of what it contains.
        throw new OperationException("XMLGetOps", (results.o("")).o(0));
      }
    }
  }
}
