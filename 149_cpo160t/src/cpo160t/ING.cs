/*
 * Handles events for an outgoing request. For action 1 it buffers a JSON response and turns its
 * "columns" and "rows" sections into output parameters. UB_OnStatus and V_OnResponseHeader set
 * statusOk and isJsonResponse. UB_OnBeforeRead appends each chunk to responseBuffer and parses the
 * whole buffer through ByteId. The OnJSON* methods keep a small state machine in inColumns,
 * inRows, inValues, columnIndex, tempData and elementPath: labels and types collected under
 * "columns" are later used to name each value under "rows". Errors are stored in processingError
 * instead of being thrown. target_OnJAWSActivityConstructed must run before any read, because it
 * creates ByteId.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace cpo160t
{
    class ING :
        ServiceEventHandler,
        IJAWSActivity
    {
        private ByteIdTrackerPanel ByteId;
        protected internal IRSBResult outputResult;

        /// <summary>
        /// Reads the "_userconnection" attribute of the "_connection" node of the language service;
        /// INm passes this value to its connection builder.
        /// </summary>
        protected internal static string GetUserConnection(IRSBResult result)
        {
            string userConnection = null;

            ServiceManager languageService = (ServiceManager)result.GetService("language.service");
            ParserNode connectionNode = languageService.GetConnectionNode("_connection");

            userConnection = connectionNode.GetAttr("_userconnection");

            return userConnection;
        }
        public void UI_OnBeforeSend(int actionID, string data)
        {
        }
        public void UB_OnContinue(string eventID, int HTTPStatusCode, string HTTPStatus)
        {
        }
        public void UI_OnBeforeRequestBody(int actionID, string data)
        {
        }
        /// <summary>
        /// Closing action 1 clears both flags, so the next request starts without a status or a
        /// JSON marker.
        /// </summary>
        public void UE_OnRequestClosed(int actionID)
        {
            if (actionID == 1)
            {
                statusOk = false;
                isJsonResponse = false;
            }
        }
        public void UH_OnBeforeSendFirstPacket(int actionID, string data)
        {
        }
        public void V_OnResponseHeader(string headerName, string headerValue)
        {
                // flag1 is false only when all three hold, so isJsonResponse is set only after a
                // 200 status was seen and the Content-Type contains "application/json". A value
                // such as "application/json; charset=utf-8" also matches. This method never sets
                // the flag back to false.
                bool flag1 = !statusOk || !headerName.Equals("Content-Type") || !headerValue.Contains("application/json");
                if (!flag1)
                {
                   isJsonResponse = true;
                }
        }
        public void J_OnAsyncEvent(string eventName, bool[] cancel)
        {
        }
        public void T_OnAsyncSend(byte[] toBeSent, string timeStamp, string toOrFrom, string socketId, bool[] cancel)
        {
        }
        public void Q_OnAfterClosesystem(string socketId)
        {
        }
        public void UB_OnResponseData(string eventID, string HTTPStatus, string HTTPVersion, string HTTPStatusCode, string HTTPStatusMessage, bool ReadHeader)
        {
        }
        public void US_OnContinue(int actionID)
        {
        }
        public void UB_OnStatus(string eventID, int HTTPStatusCode, string HTTPStatus)
        {
            // Only exactly 200 sets the flag; other codes leave it as the last reset left it.
            if (HTTPStatusCode == 200)
            {
                statusOk = true;
            }
        }
        public void UB_OnBeforeRead(int actionID, long bytesRemaining, int numBytes, byte[] data)
        {
            // The whole accumulated buffer, not just this chunk, is parsed on every call. Only an
            // RSBException is kept in processingError; other exceptions propagate to the caller.
            if (actionID == 1 && isJsonResponse)
            {
                try
                {
                    responseBuffer.Write(data);
                    ByteId.Parse(responseBuffer.ToByteArray());
                }
                catch (RSBException e)
                {
                    processingError = e;
                }
            }
        }

        public void target_OnJAWSActivityConstructed(object eventObject)
        {                      
            // Both constructor arguments are the same event object. The flags are reset here as
            // well as on close.
            ByteId = new ByteIdTrackerPanel((IJAWSActivity)eventObject, (IJAWSActivity)eventObject);
            ByteId.setServer(false);
            ByteId.setClient(false);
            ByteId.setMessageLogger(true);
            
            statusOk = false;
            isJsonResponse = false;
        }

        public void setParamDictionary(Dictionary<string, string> paramDictionary)
        {
            this.paramDictionary = paramDictionary;
        }

        /// <summary>
        /// Strips one pair of surrounding double quotes, so "\"abc\"" becomes "abc". The input
        /// needs at least one character, and at least two when it starts with a quote.
        /// </summary>
        public string removePaddingFromString(string hString)
        {
            string resultString;
            if (hString[0] == '"' && hString[hString.Length - 1] == '"')
                resultString = hString.Substring(1, hString.Length - 1 - 1);
            else
                resultString = hString;

            return resultString;
        }
        
        public void OnJSONColumn(string label)
        {
            // tempData collects text until a separator or a column end clears it.
            String eventType = removePaddingFromString(label);
            tempData.Append(eventType);
        }
		
		/// <summary>
		/// Inside "values", while the current column's type is "formatted", every label other than
		/// "{" or "[" is pushed onto elementPath with "/" between segments, so "a" then "b" give
		/// "a/b". Section labels then set the flags: "columns", "rows", and "values" (the last only
		/// inside rows, which also restarts columnIndex at 0). tempData is cleared in every case.
		/// </summary>
		public void OnJSONArrayMemberSeparator(string label)
		{
            bool contains = false;
            // The count check keeps columnIndex within columnTypes when a row has more values than
            // declared types.
            if (inValues && columnTypes.Count > columnIndex && columnTypes[columnIndex].Equals("formatted"))
            {
                contains = label.Equals("{") || label.Equals("[");
                if (!(contains))
                {
                    if (elementPath.Length > 0)
                    {
                        elementPath.Append("/");
                    }
                    elementPath.Append(label);
                }
            }
            contains = label.Equals("columns");
            if (contains)
            {
                inColumns = true;
            }
            else
            {
                contains = label.Equals("rows");
                if (contains)
                {
                    inRows = true;
                }
                else
                {
                contains = inRows && label.Equals("values");
                if (contains)
                {
                    inValues = true;
                    columnIndex = 0;
                }
                }
            }
            tempData.Length = 0;
		}
		
		public void OnJSONColumnEnd(string label)
		{
			int fLen;
			bool contains = label.Equals("columns");
			// Ending "columns" or "rows" only clears its flag and leaves tempData as it is.
			if (contains)
			{
			    inColumns = false;
			}
			else
			{
			    contains = label.Equals("rows");
			    if (contains)
			    {
			        inRows = false;
			    }
			    else
			    {
			        try
			        {
			            contains = inColumns;
			            if (contains)
			            {
			                contains = label.Equals("label");
			                if (contains)
			                {
			                    // Labels and types are appended in arrival order, so columnLabels
			                    // and columnTypes pair up only if every column supplies both.
			                    // Types are lowercased so the "formatted" test also matches other
			                    // casings.
			                    columnLabels.Add(tempData.ToString());
			                }
			                else
			                {
			                    contains = label.Equals("column_type");
			                    if (contains)
			                    {
			                        columnTypes.Add(tempData.ToString().ToLower());
			                    }
			                }
			            }
			            else
			            {
			                contains = inRows;
			                if (contains)
			                {
			                    // Values past the known column count produce no output, though the
			                    // "values" end check below still runs.
			                    contains = columnIndex < columnLabels.Count;
			                    if  (contains)
			                    {
			                        // For a field label, the value is stored under the mapped name
			                        // when paramDictionary has the column label as a key,
			                        // otherwise under the column label itself, and the column
			                        // index advances.
			                        contains = CoreUtils.IsValidField(label);
			                        if (contains)
			                        {
			                            contains = paramDictionary.ContainsKey(columnLabels[columnIndex]);
			                            if (contains)
			                            {
			                                this.outputResult.SetOutputParam(CoreUtils.DecodeValue(paramDictionary[columnLabels[columnIndex]]), tempData.ToString());
			                            }
			                            else 
			                            {
			                                this.outputResult.SetOutputParam(CoreUtils.DecodeValue(columnLabels[columnIndex]), tempData.ToString());
			                            }
			                            columnIndex = columnIndex + 1;
			                        }
			                        else
                                    {
                                        // Otherwise the lookup key is the column label, "|", and
                                        // the current path; for example, column "Props" at path
                                        // "a/b" looks up "Props|a/b". Only mapped paths give
                                        // output, and the column index does not advance here.
                                        String tempParent = columnLabels[columnIndex] + "|" + elementPath.ToString();
                                        contains = paramDictionary.ContainsKey(tempParent);
                                        if (contains)
                                        {
                                            this.outputResult.SetOutputParam(CoreUtils.DecodeValue(paramDictionary[tempParent]), tempData.ToString());
                                        }
                                    }
                                    
			                        fLen = elementPath.Length;
			                        contains = fLen > 0;
			                        if (contains)
			                        {
			                            contains = label.Equals("}") || label.Equals("]");
			                            if (!(contains))
			                            {
			                               // Pops the closing label and its "/". For example,
			                               // "a/b" closing "b" becomes "a/" and then "a". This
			                               // relies on the label matching the last pushed segment.
			                               elementPath.Length = fLen - label.Length;
			                               fLen = elementPath.Length;
			                               if (fLen > 0 && elementPath.ToString().LastIndexOf("/") == fLen-1)
			                               {
			                                   elementPath.Length = fLen - 1;
			                               }
			                            }
                                        
			                        }
			                        else
			                        {
			                            // With no nested path, a closing "}" inside values counts
			                            // the whole object as one column.
			                            contains = inValues && label.Equals("}");
			                            if (contains)
			                            {
			                                columnIndex = columnIndex + 1;
			                            }
			                        }
			                    }
			                    contains = label.Equals("values");
			                    if (contains)
			                    {
			                        // The end of "values" completes a row: OutputResponse emits it
			                        // and the column index restarts for the next row.
			                        columnIndex = 0;
			                        outputResult.OutputResponse();
			                        inValues = false;
			                    }
			                } 
			            }
			        } 
			        catch (System.Exception e)
			        {
			             // Any failure while mapping a value becomes processingError, and the
			             // handler goes on to clear tempData.
			             processingError = new RSBException("PEAnalyticsOpsEvbeNiaCore", CoreUtils.GetErrMsg(e));
			        }
			        tempData.Length = 0;
                       
			    }
			}
        }
		
		public void OnJSONEOL(string label)
		{
		}

        private bool statusOk = false;
        protected internal bool isJsonResponse = false;
        protected internal ByteArrayOutputStream responseBuffer = new ByteArrayOutputStream();
        protected internal RSBException processingError = null;
        protected internal bool enabled = true;
        private string infoText = "";
        private string detailText = "";
        /// <summary>
        /// Maps a column label, or "label|path", to an output name; setParamDictionary replaces it
        /// as a whole.
        /// </summary>
        private Dictionary<string, string> paramDictionary = new Dictionary<string, string>();
        public StringBuilder tempData = new StringBuilder();
        internal bool inColumns = false;
        internal bool inRows = false;
        internal bool inValues = false;
        internal int columnIndex = 0;
        internal List<string> columnLabels = new List<string>();
        internal List<string> columnTypes = new List<string>();
        internal StringBuilder elementPath = new StringBuilder();

        /// <summary>
        /// INm appends this declaration to its schema.
        /// </summary>
        public static string NamespaceDeclaration = "<ns name=http://www.melmetro.com/ns?EvbeniaOps/v1/>";
        protected internal static string QueryPath = "Interaction/query";
    }
}
