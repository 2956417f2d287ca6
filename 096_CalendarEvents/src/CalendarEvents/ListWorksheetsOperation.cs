/*
 * Lists the worksheets of one spreadsheet. It works out a worksheets feed address from the
 * feedlink, id or name input, checked in that order, and throws if none is given or if the name
 * lookup comes back empty. It then sends a version "3.0" GET request and walks the feed's entries,
 * passing each worksheet's id, title, feed and edit links, row and column counts and update time
 * to input.tD, and calls input.tY once per entry. The local id is reused for each entry's id once
 * the address is built. Describe returns the info block of accepted inputs and outputs.
 */
using System;

namespace CalendarEvents {
  internal class ListWorksheetsOperation : SheetOperationBase, ICommand {

    public static string SheetListWorksheets = "sheetlistworksheets";

    public void  Execute(ContactWriter input) {
      if (StringUtil2.V()) {
        StringUtil2.xx(input, null);
      }
      this.Context = input; // Set map.

      string           authToken     = this.GetAuthToken(input, SheetOperationBase.S);
      string           feedLink      = input.kJ("feedlink");
      string           id            = input.kJ("id");
      string           name          = input.kJ("name");
      // Starts empty, and each branch below either sets it or throws, so a request is never sent
      // to an empty address.
      string           worksheetsUri = "";

      // A feedlink, when present, wins over id and name and is used exactly as given.
      if (StringUtil2.LC(feedLink) == false) {
         worksheetsUri = feedLink;
      }
      else {
      if (StringUtil2.LC(id) == false) {
         // LastIndexOf("/") + 1 is the position just past the last slash, or 0 when id has no
         // slash. OptionMatcher.L receives id with that position, and its result goes between
         // worksheets/ and /private/full.
         worksheetsUri = SheetOperationBase.f + "worksheets/" + OptionMatcher.L(id, id.LastIndexOf("/") + 1) + "/private/full";
      }
      else {
      if (StringUtil2.LC(name) == false) {
         // Only the name-only path needs this extra lookup, and an empty result counts as not
         // found.
         worksheetsUri = V(input, authToken); // Get the workshare URI.

         if (StringUtil2.LC(worksheetsUri) == true) {
            throw ErrorFactory2.A("ListWorksheetsException", "The specified spreadsheet or worksheet cannot be found.");
         }
      }
      else {
         // Reached when feedlink, id and name are all blank, so nothing is requested.
         throw ErrorFactory2.A("ListWorksheetsException", "The feed link, Id, or name must be specified.");
      }
      }
      }

      string response = this.SendRequestVersion(GoogleServiceBase.GetMethod, null, authToken, worksheetsUri, "3.0");
      XmlFeedReader reader     = new XmlFeedReader(input, response);
      string        entryPath  = "/feed/entry";
      // Counts only entry positions, so /feed/entry[n] uses the 1-based index of the entry among
      // its siblings and not the raw position.
      int           entryIndex = 0;

      for (int position = 1; position <= reader.s(); position++) {
        if (reader.W(position-1).ToLower().Equals("entry") == true) {
          entryIndex++;
          string   title = reader.L(entryPath + "[" + entryIndex + "]/title"                    , null);
          // This overwrites the id input, which has no further use once worksheetsUri is built.
          id             = reader.L(entryPath + "[" + entryIndex + "]/id"                      , null);

          input.tD  ("id"                       , id);
          // Here rss:guid carries the worksheet id, whereas the spreadsheet listing uses the web
          // link.
          input.tD  ("rss:guid"                 , id);
          input.tD  ("sheetname"                , title);
          input.tD  ("listfeed"                 , reader.L(entryPath + "[" + entryIndex + "]/content"            , "src"));
          // The cells feed link is chosen by its full rel URI. SheetRangeOperation accepts this
          // value as its cellsfeed input and uses it as its request address without change.
          input.tD  ("cellsfeed"                , reader.L(entryPath + "[" + entryIndex + "]/link[@rel='http://schemas.google.com/spreadsheets/2006#cellsfeed']"       , "href"));
          input.tD  ("updated"                  , reader.L(entryPath + "[" + entryIndex + "]/updated"            , null));
          input.tD  ("rowcount"                 , reader.L(entryPath + "[" + entryIndex + "]/gs:rowCount"        , null));
          input.tD  ("colcount"                 , reader.L(entryPath + "[" + entryIndex + "]/gs:colCount"        , null));
          input.tD  ("visapilink"               , reader.L(entryPath + "[" + entryIndex + "]/link[@rel='http://schemas.google.com/visualization/2008#visualizationApi']", "href"));
          input.tD  ("editlink"                 , reader.L(entryPath + "[" + entryIndex + "]/link[@rel='edit']"  , "href"));
          // The label carries the 1-based entry count, for example "Google worksheet #2" for the
          // second entry, and the title goes as the second argument.
          input.tY  ("Google worksheet #" + entryIndex  , title);
        }
        // Called for every position, entry or not.
        reader.c("//");
      }
    }

    public string  Describe() {
      // Although the inputs are listed name first, Execute checks feedlink, then id, then name.
      XmlBuilder       builder = new XmlBuilder();
      builder.XG("<rsb:info desc='List the worksheets in a Google spreadsheet.'>");
      builder.XG(GoogleServiceBase.NamespaceDeclaration);
      builder.XG(GoogleServiceBase.AuthTokenInputDesc);
      builder.XG(GoogleServiceBase.EmailInputDesc);
      builder.XG(GoogleServiceBase.PasswordInputDesc);
      builder.XG(GoogleServiceBase.CommonInputsDesc);
      builder.XG("<input  name=name           desc='The spreadsheet name. If left blank the feedlink or id is required.' />");
      builder.XG("<input  name=feedlink       desc='The feed link of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.' />");
      builder.XG("<input  name=id             desc='The ID of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.'/>");
      builder.XG(GoogleServiceBase.ShareAuthTokenInputDesc);
      builder.XG("<output name=colcount       desc='Indicates the number of columns in the worksheet, including columns that contain only empty cells.'/>");
      builder.XG("<output name=id             desc='The ID of the worksheet.' />");
      builder.XG("<output name=rowcount       desc='Indicates the number of total rows in the worksheet, including rows that contain only empty cells.'/>");
      builder.XG("<output name=sheetname      desc='The name of the worksheet.'/>");
      builder.XG("<output name=updated        desc='The date and time the worksheet was last updated.'/>");
      builder.XG("<output name=listfeed       desc='The list feed link of the worksheet.'/>");
      builder.XG("<output name=cellsfeed      desc='The cells feed link of the worksheet.'/>");
      builder.XG("<output name=visfeedlink    desc='The Google visualization API link for the worksheet.'/>");
      builder.XG("<output name=editlink       desc='The edit URL of the worksheet contained within the spreadsheet.'/>");
      builder.XG("</rsb:info>");

      string           description = builder.ToString();
      return              description;
    }

  }
}
