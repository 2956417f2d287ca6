/*
 * Runs a REST request (GET, POST, PUT, PATCH or DELETE) using the bearer token of the language
 * service's "_connection", then gives the JSON response to an FsK parser. vs sends the request and
 * feeds the parser, which receives this object through parser.L(this). vH keeps row state across
 * calls: it counts rows, stops at the limit and emits a paging marker. The failed field carries an
 * error from vs to vH.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;

using evdefen.util;
using evdefen.security;

namespace cx160D {
  internal class Fbr : cr, Nu, vP {
    public void vH(Fia input) {
      // After a failed request, every call throws code 400 with the input's error_message.
      if(failed) {
        throw new Fiq("400", input.sv().GetAttr("error_message"));
      }

      // Rows past the limit are dropped. With limit=10 and resultsSoFar=8, the third call gives
      // 3+8=11>10 and returns without sn.
      rowCount++;
      if (rowCount + resultsSoFar > limit && limit != -1) {
        return;
      }
      // On the row whose count equals parser.d().S(), if there is room below the limit, that row's
      // __next__ attribute becomes "rows@next" as "link|offset". With 5 rows, resultsSoFar 0 and
      // limit 10, the offset is 5.
      if (parser.d().S() == rowCount && (limit == -1 || (limit > 0 && rowCount + resultsSoFar < limit))) {
        var next = input.sv().GetAttr("__next__#" + rowCount);
        if (!FKy.Ov(next)) {
          input.uw("rows@next", next + "|" + (rowCount + resultsSoFar));
        }
      }
      input.sn();
    }

    public void vs(Fia input) {
      var languageService = (FJv) input.jK("language.service");
      var connection = languageService.sw("_connection");
      http = new Fso(input.si());
      http.F("application/json");
      http.R("Bearer " + connection.GetAttr("oauthaccesstoken"));
      var url = input.se("url");
      var requestType = input.se("requesttype");
      string response = "";
      var xpaths = new FoD();
      string repeatPath = "/json";
      parser = new FsK(input);
      // limit and resultsSoFar are read only for GET, through int.Parse.
      if (requestType.Equals("GET") ) {
        if (!FKy.Ov(input.se("limit"))) {
          limit = int.Parse(input.se("limit"));
        }
        if (!FKy.Ov(input.se("resultsSoFar"))) {
          resultsSoFar = int.Parse(input.se("resultsSoFar"));
        }
        parser.L(this);
        try {
          response = http.o(url);
        }
        catch (Fiq) {
          failed = true;
        }
        if (!failed) {
          // A response that starts with "{" is wrapped in brackets, so one object parses the same
          // way as an array.
          if (response.Trim()[0] == '{') {
            response = "[" + response + "]";
          }
          parser.V(false);
          parser.cod = true;
          parser.o("json");
          var aggregates = new FoD();
          // aggregatexpaths and aggregatenames are paired by index.
          for (int i = 0; i < input.sm("aggregatexpaths"); i++) {
            aggregates.a(input.uD("aggregatexpaths", i), input.uD("aggregatenames", i));
          }
          parser.b(aggregates);
          // Without queryById, rows come from /json/value and odata.nextLink is captured as
          // __next__. With queryById set, rows come from /json.
          if (FKy.Ov(input.se("queryById"))) {
            xpaths.a("/json/[@odata.nextLink]", "__next__");
            repeatPath = "/json/value";
          }
        }
      }
      else if (requestType.Equals("POST") ) {
        http.z("application/json");
        http.t(input.se("postdata"));
        try {
          response = http.I(url);
        }
        catch (Fiq) {
          failed = true;
        }
      }
      else if (requestType.Equals("PUT") || requestType.Equals("PATCH") ) {
        http.z("application/json");
        http.t(input.se("postdata"));
        http.U(url);
        try {
          if (requestType.Equals("PUT") ) {
            // PUT uses I() and PATCH uses N() after the URL is set with U. Both results are
            // wrapped in brackets.
            response = "[" + http.I() + "]";
          }
          else {
            response = "[" + http.N() + "]";
          }
          parser.L(this);
        }
        catch (Fiq) {
          failed = true;
        }
      }
      else if (requestType.Equals("DELETE") ) {
        try {
          response = http.N(url);
        }
        catch (Fiq) {
          failed = true;
        }
      }
      // On failure, the parser gets http.x() instead of a response. Because failed stays true, vH
      // then throws.
      if (failed) {
        parser.L(this);
        parser.U(http.x());
      }
      else {
        parser.L(response, xpaths, repeatPath, true);
      }
    }

    public string iY() {
      var info = new FDx();
      info.jO("<rsb:info                     desc='Executes a request against Hubspot.'>");
      info.jO("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      info.jO("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      info.jO("</rsb:info>");
      string result = info.ToString();
      return result;
    }

    public void vn(Fxq connection) {
    }

    private Fso http;
    /// <summary>
    /// -1 means no limit.
    /// </summary>
    private int limit = -1;
    private int rowCount = 0;
    private int resultsSoFar = 0;
    private bool failed = false;
    private FsK parser;
  }
}
