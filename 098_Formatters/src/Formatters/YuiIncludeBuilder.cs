/*
 * Turns a comma-separated list of paths into include fragments of one kind, either script tags,
 * stylesheet links, a body skin setup block or a fixed script include, chosen by a
 * case-insensitive key type.
 */
using System;
using System.Web;

namespace Formatters {
    class YuiIncludeBuilder {
        public static string BuildIncludes(string keys, string keytype) {
            // Each comma-separated key yields one fragment; for "css" each key is appended to the
            // versioned base path, so two keys give two link tags.
            string[] usets = keys.Split(',');
            string results = "";
            String version = "2.8.0r4";
            int length = -1;

            for(int i = 0; i < usets.Length; i++) {
                string key = usets[i];
                if(length < 0) {
                    keytype = keytype.ToLower();
                    if(keytype.Equals("javascript")) {
                        results = results + "<script type='text/javascript' src='http://yui.yahooapis.com/" + version + key + "'></script>\r\n";

                    } else if(keytype.Equals("css")) {
                        results = results + "<link rel='stylesheet' type='text/css' href='http://yui.yahooapis.com/" + version + key + "'/>\r\n";
                    } else if(keytype.Equals("clearbody")) {
                        // "clearbody" ignores the key text but still emits its block once per key,
                        // so the single key "clearBody" gives one block.
                        results = results + "<script>YAHOO.util.Event.onDOMReady(function(){  document.body.className = 'yui-skin-sam';});</script>" + "<style type='text/css'>   body {    margin:0;    padding:0;  }  .yui-dt table { width:100%;}</style>";
                    } else if(keytype.Equals("jquery")) {
                        results = results + "<script type='text/javascript' src='http://ajax.googleapis.com/ajax/libs/jquery/1.4/jquery.min.js'></script>";
                    }
                }
            }

            // A key type matching none of the branches adds nothing, so the result is the empty
            // string.
            return results;
        }
    }

}
