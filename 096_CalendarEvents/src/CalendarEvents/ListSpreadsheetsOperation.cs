/*
 * Sends an authenticated protocol version "3.0" GET request for the private full spreadsheets feed
 * under SheetOperationBase.f and walks the feed that comes back, entry by entry. For each entry it
 * looks up the title, alternate link, id, author, content src and updated values by XPath and
 * passes them to input.tD under fixed output names, then calls input.tY with the title. Describe
 * returns the matching info block of inputs and outputs.
 */
using System;

namespace CalendarEvents {
  internal class ListSpreadsheetsOperation : SheetOperationBase, ICommand {

    public static string SheetListSpreadsheets = "sheetlistspreadsheets";

    public void  Execute(ContactWriter input) {
      if (StringUtil2.V()) {
        StringUtil2.xx(input, null);
      }
      this.Context = input; // Set map.

      string           authToken  = this.GetAuthToken(input, SheetOperationBase.S);
      string           requestUri = SheetOperationBase.f + "spreadsheets/private/full";
      string           response   = this.SendRequestVersion(GoogleServiceBase.GetMethod, null, authToken, requestUri, "3.0");
      XmlFeedReader    reader     = new XmlFeedReader(input, response);
      // entryIndex counts only the positions recognised as entry, which keeps it in step with the
      // 1-based XPath predicate /feed/entry[n]. For example, if positions 1 to 3 hold title, id
      // and entry, the entry at position 3 is addressed as /feed/entry[1].
      int              entryIndex = 0;
      string           entryPath  = "/feed/entry";

      // Positions are counted from 1, but reader.W is passed position-1, and its result is
      // compared with entry without regard to case.
      for (int position = 1; position <= reader.s(); position++) {
        if (reader.W(position-1).ToLower().Equals("entry") == true) {
        entryIndex++;
        string  title   = reader.L(entryPath + "[" + entryIndex + "]/title"                        , null);
        // The alternate link is picked by its rel attribute and looked up with href as the second
        // argument, while title and id pass null.
        string  webLink = reader.L(entryPath + "[" + entryIndex + "]/link[@rel='alternate']"       , "href");
        string  id      = reader.L(entryPath + "[" + entryIndex + "]/id"                           , null);

        // The same link value goes out under three names, rss:link, rss:guid and weblink.
        input.tD ("rss:link"        , webLink);
        input.tD ("rss:guid"        , webLink);
        input.tD ("weblink"         , webLink);
        input.tD ("author_name"     , reader.L(entryPath + "[" + entryIndex + "]/author/name"       , null));
        input.tD ("author_email"    , reader.L(entryPath + "[" + entryIndex + "]/author/email"      , null));
        input.tD ("id"              , id);
        input.tD ("feedlink"        , reader.L(entryPath + "[" + entryIndex + "]/content"           , "src"));
        input.tD ("name"            , title);
        input.tD ("updated"         , reader.L(entryPath + "[" + entryIndex + "]/updated"           , null));
        input.tY ("Google spreadsheet " + title, null); // Return an entire element.
        }
        // This call runs for every position, whether or not that position was an entry.
        reader.c("//");
      }
    }

    public string  Describe() {
      // Every output name set in Execute is listed here except rss:link and rss:guid.
      XmlBuilder       builder = new XmlBuilder();
      builder.XG("<rsb:info desc='List the spreadsheets in a Google Spreadsheets account.'>");
      builder.XG(GoogleServiceBase.NamespaceDeclaration);
      builder.XG(GoogleServiceBase.AuthTokenInputDesc);
      builder.XG(GoogleServiceBase.EmailInputDesc);
      builder.XG(GoogleServiceBase.PasswordInputDesc);
      builder.XG(GoogleServiceBase.CommonInputsDesc);
      builder.XG(GoogleServiceBase.ShareAuthTokenInputDesc);
      builder.XG("<output name=author_email  desc='The email of the author of this spreadsheet.'/>");
      builder.XG("<output name=author_name   desc='The name of the author of this spreadsheet.'/>");
      builder.XG("<output name=id            desc='The assigned ID of the spreadsheet.'/>");
      builder.XG("<output name=feedlink      desc='The feed link to work for worksheets of the spreadsheet.'/>");
      builder.XG("<output name=name          desc='The name of this spreadsheet.'/>");
      builder.XG("<output name=updated       desc='The last updated date and time of this spreadsheet.'/>");
      builder.XG("<output name=weblink       desc='Link to the spreadsheet.'/>");
      builder.XG("</rsb:info>");

      string           description = builder.ToString();
      return              description;
    }

  }
}
