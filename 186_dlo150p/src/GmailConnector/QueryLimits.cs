/*
 * Copies limits and filters from the parsed query into request parameters before a handler is
 * chosen. ApplyQueryLimits reads the language service's _query row and applies one rule per
 * requested key. maxresults takes the query limit only when it is below DefaultMaxResults.
 * maxitems takes the limit or a per-table default. orderby throws when the query orders its
 * results. Any other key copies the query value stored under the table name followed by the key.
 */
using System.Web;

namespace GmailConnector
{
    internal class QueryLimits
    {
        /// <summary>
        /// For example, a limit of 50 gives maxresults "50", while a limit of 500 or no limit gives
        /// this default, formatted by Bj.
        /// </summary>
        internal static int DefaultMaxResults = 100;

        public static void ApplyQueryLimits (IRequestContext refSelf, AttributeRow prms, string tableName, string [] keys) {
            ILanguageService languageService = (ILanguageService)refSelf.tu ("language.service");
            AttributeRow queryInfo = languageService.lI ("_query");

            //now fix limits
            if (queryInfo != null) {
                // Without a _query row, prms is left exactly as it was passed in.
                for(int x = 0; x < keys.Length; x++) {
                    string key = keys[x];
                    //handle limits
                    if (StringHelper.V (key, "maxresults")) {
                        if (!OperationHelper.Bh (queryInfo.GetAttr ("limit")) && OperationHelper.BM (queryInfo.GetAttr ("limit")) < QueryLimits.DefaultMaxResults) {
                            prms.SetAttr ("maxresults", queryInfo.GetAttr ("limit"));
                        } else {
                            prms.SetAttr ("maxresults", OperationHelper.Bj(QueryLimits.DefaultMaxResults));
                        }
                    } else if(StringHelper.V(key, "maxitems")) {
                        // handle the MaxItems first. We should only set if not already set
                        if (!OperationHelper.Bh (queryInfo.GetAttr ("limit"))) {
                            prms.SetAttr ("maxitems", queryInfo.GetAttr ("limit"));
                        } else {
                            if(!OperationHelper.Bh(prms.GetAttr("maxitems"))) {
                                continue;
                            }
                            
                            if(StringHelper.V(tableName, "MailMessages")) {
                                prms.SetAttr ("maxitems", "100");
                            } else {
                                prms.SetAttr ("maxitems", "0");
                            }
                        }

                    } else if(StringHelper.V(key, "orderby")) {
                        // Any value under orderby in the query makes the whole request fail, since
                        // results cannot be ordered.
                        if(!OperationHelper.Bh(queryInfo.GetAttr(key))){
                            throw GmailErrorMessages.CreateException("AdoQuery", "Gmail does not support ordering results.");
                        }
                    } else {
                        // The key is read with the table name in front. For example, MailMessages
                        // and searchcriteria read MailMessagessearchcriteria, and the value is
                        // copied only when present.
                        string val = queryInfo.GetAttr (tableName + key);
                        if (!OperationHelper.Bh (val)) {
                            prms.SetAttr (key, val);
                        }
                    }
                }
            }
        }
    }
}
