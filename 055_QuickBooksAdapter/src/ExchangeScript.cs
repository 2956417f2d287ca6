/*
 * Records request and response exchanges in a script file and replays them. WriteLines appends a
 * header line holding "RequestLines", "ResponseLines" and "NextData" ranges, followed by the
 * request and response text. ValidateRequest reads the header at the current position and pulls
 * out the recorded lines. It keeps the response for GetResponseData and compares the recorded
 * request XML with the submitted post data, element by element. The static workingLine and
 * lastScriptPath are shared by every instance, so successive instances on one path step through
 * the file one exchange at a time.
 */
using System;
using System.Xml.Serialization;
using System.Web;
using System.Web.Security;

namespace QuickBooksAdapter
{
	class ExchangeScript
	{ 
		string scriptPath; 
		string options; 
		string responseData; 
		bool hasFile; 
		bool hasPostData; 
		string[] lines; 
		string newLine = "\n"; 
		/// <summary>
		/// Ranges are 1-based, inclusive line numbers read from a header; -1 means the header gave
		/// none.
		/// </summary>
		int requestStart = -1; 
		int requestEnd = -1; 
		int responseStart = -1; 
		int responseEnd = -1; 
		/// <summary>
		/// Static, so the position survives from one instance to the next. It is the 0-based index
		/// of the next header line to read.
		/// </summary>
		static int workingLine = 0; 
		static string lastScriptPath = ""; 
		public ExchangeScript(RequestContext context)
		{
			scriptPath = context.GetInput("");
			options = context.GetInput("");
			hasFile = !StringHelper2.IsNullOrEmpty(scriptPath);
			
			if (!hasFile) 
			{ 
				scriptPath = context.GetInput("");
				
				if (!StringHelper2.IsNullOrEmpty(scriptPath) || !StringHelper2.IsNullOrEmpty(options)) 
				{ 
					hasPostData = true;
				} 
			} 
			
			// Switching to a different path (ignoring case) resets the shared position to the
			// first line. Reusing the same path continues where the previous instance stopped.
			if (!StringHelper2.EqualsIgnoreCase(lastScriptPath, scriptPath)) 
			{ 
				lastScriptPath = scriptPath; 
				workingLine = 0; 
			} 
		}
		
		protected internal void WriteLines(string request, string response)
		{
			QbXmlBuffer header = new QbXmlBuffer();
			QbXmlBuffer body = new QbXmlBuffer();
			int count;
			int lastLine = 1;
			// GetNextLineNumber gives 1 for an empty or missing file; otherwise it gives the
			// file's line count plus 3.
			int firstLine = GetNextLineNumber();
			bool writeRequest = false;
			bool writeResponse = false;
			
			string[] optionList = StringHelper2.Split(options, ",");
			
			foreach (string option in optionList) 
			{ 
				if (StringHelper2.EqualsIgnoreCase(option, "requestlines")) 
				{ 
					writeRequest = true; 
				} 
				else if (StringHelper2.EqualsIgnoreCase(option, "responselines")) 
				{ 
					writeResponse = true; 
				} 
			}
			
			if (header.Length() > 0) 
			{ 
				header.Append(" | "); 
			}
			
			// Worked example on an empty file: firstLine 1 becomes 3. A 4-line request gives
			// lastLine 3 + 4 - 1 = 6 and writes "RequestLines=3,6".
			if (writeRequest && !StringHelper2.IsNullOrEmpty(request)) 
			{ 
				firstLine += 2; 
				count = StringHelper2.Split(request, newLine).Length; 
				lastLine = firstLine + count - 1; 

				header.Append("RequestLines=").Append(firstLine).Append(",").Append(lastLine); 
				
				body.Append(StringHelper2.FormatText(request)).Append(newLine).Append(newLine); 
			} 
			else 
			{ 
				header.Append("RequestLines=-1,-1"); 
			}
			
			// Continuing the example, the response starts two lines after the request ends. A
			// 2-line response gives 8,9, and NextData becomes 9 + 3 = 12. A skipped or empty part
			// is written as -1,-1, which HasRequestLines and HasResponseLines read as absent.
			if (writeResponse && !StringHelper2.IsNullOrEmpty(response)) 
			{ 
				firstLine = lastLine + 2; 
				count = StringHelper2.Split(response, newLine).Length; 
				lastLine = firstLine + count - 1; 
				header.Append(" | ").Append("ResponseLines=").Append(firstLine).Append(",").Append(lastLine);
				body.Append(StringHelper2.FormatText(response)).Append(newLine).Append(newLine); 
			} 
			else 
			{ 
				header.Append(" | ").Append("ResponseLines=-1,-1"); 
			}
			
			// ReadHeader follows NextData to move the shared position past this exchange.
			header.Append(" | ").Append("NextData=").Append(lastLine + 3).Append(newLine);
			
			StringHelper2.WriteFile(header.ToString(), scriptPath, true);
			StringHelper2.WriteFile(body.ToString(), scriptPath, true);
		}
		
		protected internal void ValidateRequest(string postData)
		{
			string content = ReadScriptFile(); 
			// The lines are kept in a field because GetRequestText and GetResponseText index into
			// them by the parsed ranges.
			lines = StringHelper2.SplitLines(content, false, newLine, false); 
			string expectedRequest = null; 
			
			try 
			{ 
				// Any header error, including a position past the end of the file, surfaces as a
				// QbException.
				ParseLineRanges(ReadHeader(lines)); 
			} 
			catch (Exception ex) { 
				throw new QbException("Validate HTTP Request", ex.Message); 
			} 
			
			if (HasRequestLines()) 
			{ 
				expectedRequest = this.GetRequestText(); 
			} 
			
			if (HasResponseLines()) 
			{ 
				responseData = GetResponseText(); 
			} 
			
			// The XML comparison runs only when both a recorded request and post data exist. An
			// exchange with only a response just stores responseData.
			if (!StringHelper2.IsNullOrEmpty(expectedRequest) && !StringHelper2.IsNullOrEmpty(postData)) 
			{ 
				CompareXml(expectedRequest, postData); 
			} 
		}
		
		private void CompareXml(string expectedXml, string submittedXml)
		{
			if (submittedXml == null) 
			{ 
				throw new ProcessingException("Component failed to submit postdata when postdata was expected."); 
			} 
			
			ResponseReader actual, expected;
			
			actual = new ResponseReader();
			expected = new ResponseReader();
			
			actual.Config("ResolveXPathOnSet=false");
			expected.Config("ResolveXPathOnSet=false");
			
			actual.SetInput(submittedXml);
			expected.SetInput(expectedXml);
			
			// Both readers start at the root element of their document.
			actual.SetXPath("/[1]");
			expected.SetXPath("/[1]");
			
			try 
			{ 
				// The comparison starts case-insensitive and matches children by position only.
				CompareElements(actual, expected, false, false); 
			} 
			catch (QbException e) 
			{ 
				throw new QbException("400", StringHelper2.GetMessage(e) + 
				" Lines: " + requestStart + "-" + responseStart + "."); 
			} 
		}
		
		private string[] ReadHeader(string[] fileLines)
		{
			if (workingLine >= fileLines.Length) 
			{ 
				throw new ProcessingException("The working line: " + workingLine + " is greater than file lines."); 
			}

			string[] parts = StringHelper2.TrimAll(StringHelper2.Split(fileLines[workingLine], "|"));
			foreach (string part in parts) 
			{ 
				if (StringHelper2.StartsWith(part, "nextdata=", true)) 
				{ 
					// NextData is 1-based and becomes a 0-based index, so NextData=12 moves the
					// position to index 11. A value that ParseInt cannot read yields 0 and is not
					// decremented.
					workingLine = StringHelper2.ParseInt(StringHelper2.Split(part, "=")[1], 0); 
					if (workingLine > 0) 
					{ 
						workingLine--;
					} 
					break; 
				} 
			}
			
			// When the next header position holds an empty line, the position wraps to 0, so the
			// following call starts again at the first exchange.
			if (StringHelper2.IsNullOrEmpty(fileLines[workingLine])) 
			{ 
				workingLine = 0; 
			}

			return parts; 
		}
		
		private void ParseLineRanges(string[] parts)
		{
			foreach (string part in parts) 
			{   
				string entry = part.Trim();                         
				string lowerEntry = entry.ToLower(); 
				if (lowerEntry.StartsWith("requestlines="))
				{ 
					// 13 and 14 are the lengths of "requestlines=" and "responselines=", which
					// leaves text such as "3,6". A value with no comma, or with a leading comma,
					// leaves that range at -1.
					entry = StringHelper.Substring(entry, 13); 
					if (entry.IndexOf(",") > 0) 
					{ 
						requestStart = StringHelper2.ToInt(StringHelper.Substring(entry, 0, entry.IndexOf(",")).Trim());
						requestEnd = StringHelper2.ToInt(StringHelper.Substring(entry, entry.IndexOf(",") + 1).Trim());
					} 
				} 
				else if (lowerEntry.StartsWith("responselines=")) 
				{ 
					entry = StringHelper.Substring(entry, 14); 
					if (entry.IndexOf(",") > 0) 
					{ 
						responseStart = StringHelper2.ToInt(StringHelper.Substring(entry, 0, entry.IndexOf(",")).Trim());
						responseEnd = StringHelper2.ToInt(StringHelper.Substring(entry, entry.IndexOf(",") + 1).Trim());
					} 
				} 
			} 
		}
		
		private string GetRequestText()
		{
			QbXmlBuffer buffer = new QbXmlBuffer(); 
			int i; 
			// Example: RequestLines=3,6 copies indices 2 to 5, four lines, each ended with CRLF. A
			// start below 1, an end before the start, or an end past the file throws.
			if ((requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= lines.Length)) 
			{ 
				for (i = requestStart - 1; i < requestEnd; i++) { 
					buffer.Append(lines[i]); 
					buffer.Append("\r\n");
				} 
			} 
			else 
			{ 
				throw new ProcessingException("There is a problem with the test. Please make sure the RequestLines are set properly."); 
			} 
			string text = buffer.ToString(); 
			return text; 
		}
		
		private string GetResponseText()
		{
			QbXmlBuffer buffer = new QbXmlBuffer(); 
			int i; 
			// The same 1-based, inclusive range rule as GetRequestText, applied to the response
			// lines.
			if ((responseEnd > responseStart - 1 && responseStart - 1 > -1 && responseEnd <= lines.Length)) 
			{ 
				for (i = responseStart - 1; i < responseEnd; i++) 
				{ 
					buffer.Append(lines[i]); 
					buffer.Append("\r\n"); 
				} 
			} 
			else 
			{ 
				throw new ProcessingException("There is a problem with the test. Please make sure the ResponseLines are set properly."); 
			} 
			string text = buffer.ToString(); 
			return text; 
		}
		
		private string ReadScriptFile()
		{
			string content = null; 
			
			// A missing file is an error only when the path came from the file input; otherwise
			// the content stays null.
			if (new FileChecker(scriptPath).Exists()) 
			{ 
				content = StringHelper2.ReadFile(scriptPath, "utf-8"); 
			} 
			else if (hasFile) 
			{ 
				throw new ProcessingException(scriptPath + " (The system cannot find the file specified)"); 
			} 
			string result = content; 
			return result; 
		}
		
		private int GetNextLineNumber()
		{
			string content = ReadScriptFile();
			int lineNumber;
			if (StringHelper2.IsNullOrEmpty(content))
			{
				lineNumber = 1;
			}
			else
			{
				// A file that splits into 10 pieces gives line number 13.
				lineNumber = StringHelper2.Split(content, newLine).Length + 3;  
			}
			return lineNumber; 
		}
		
		protected internal bool HasRequestLines()
		{
			// Either bound alone counts, so a half-set range reaches GetRequestText, which then
			// throws.
			bool result = requestStart > -1 || requestEnd > -1; 
			return result; 
		}
		
		protected internal bool HasResponseLines()
		{
			bool result = responseStart > -1 || responseEnd > -1; 
			return result; 
		}
		
		private void CompareElements(ResponseReader actual, ResponseReader expected, bool caseSensitive, bool searchChildren)
		{
			// Checks run in this order: name, prefix, child count, attribute count, each
			// attribute, value, then children recursively. The first mismatch throws a
			// ProcessingException.
			if ((!caseSensitive && !expected.GetLocalName().ToLower().Equals(actual.GetLocalName().ToLower())) || 
			(caseSensitive && !expected.GetLocalName().Equals(actual.GetLocalName()))) { 
				throw new ProcessingException("Element names do not match. Expected " + expected.GetLocalName() + " but found " + actual.GetLocalName()); 
			}
			
			if ((!caseSensitive && !expected.GetPrefix().ToLower().Equals(actual.GetPrefix().ToLower())) || 
			(caseSensitive && !expected.GetPrefix().Equals(actual.GetPrefix()))) { 
				throw new ProcessingException("Prefixes do not match. For element " + expected.GetLocalName() + " expected prefix " + 
				expected.GetPrefix() + " but found " + actual.GetPrefix()); 
			} 
			
			if (expected.GetChildCount() != actual.GetChildCount()) { 
				throw new ProcessingException("Children count does not match for element " + expected.GetLocalName() + ".");
			}
			
			if (expected.GetAttributeCount() != actual.GetAttributeCount()) { 
				throw new ProcessingException("Attribute count does not match for element " + expected.GetLocalName() + ".");
			}
			
			for (int u = 0; u < expected.GetAttributeCount(); u++) 
			{ 
				string name = expected.GetAttributeName(u); 
				string prefix = expected.GetAttributePrefix(u); 
				string value = expected.GetAttributeValue(u); 
				
				string matchedName = null; 
				string matchedPrefix = null; 
				string matchedValue = null; 
				
				for (int i = 0; i < actual.GetAttributeCount(); i++) 
				{ 
					// Attributes are matched by name and prefix, ignoring case and regardless of
					// their order.
					if (StringHelper2.EqualsIgnoreCase(name, actual.GetAttributeName(i)) && StringHelper2.EqualsIgnoreCase(prefix, actual.GetAttributePrefix(i))) 
					{ 
						matchedName = actual.GetAttributeName(i); 
						matchedPrefix = actual.GetAttributePrefix(i); 
						// For newMessageSetID the expected value is copied in, so that attribute's
						// value never causes a mismatch.
						matchedValue = StringHelper2.EqualsIgnoreCase(name, "newMessageSetID") ? value : actual.GetAttributeValue(i); 
						break; 
					} 
				}
				
				if (matchedName == null) { 
					throw new ProcessingException("Provider missing attribute [" + name + "] for element [" + expected.GetLocalName() + "]"); 
				}
				
				if (caseSensitive && !name.Equals(matchedName)) 
				{ 
					throw new ProcessingException("Attributes do not match for element " + expected.GetLocalName() + ". Expected attribute named " + expected.GetAttributeName(u) + " but instead found " + actual.GetAttributeName(u) + "."); 
				}
				
				if ((!caseSensitive && !StringHelper2.EqualsIgnoreCase(prefix, matchedPrefix)) || (caseSensitive && !prefix.Equals(matchedPrefix))) { 
					throw new ProcessingException("Attribute prefixes do not match for element " + expected.GetLocalName() + " attribute " + expected.GetAttributeName(u) + ". Expected prefix " + expected.GetAttributePrefix(u) + " but instead found " + actual.GetAttributePrefix(u) + "."); 
				}
				
				if (!value.Equals(matchedValue)) 
				{ 
					throw new ProcessingException("Attribute values do not match for element " + expected.GetLocalName() + " attribute " + expected.GetAttributeName(u) + ". Expected value " + expected.GetAttributeValue(u) + " but instead found " + actual.GetAttributeValue(u) + "."); 
				}
			}
			
			// An expected value of "*" accepts any element value.
			if (!expected.GetValue().Equals("*") && !expected.GetValue().Equals(actual.GetValue())) 
			{ 
				throw new ProcessingException("Element values do not match. Expected element " + expected.GetLocalName() + " to have value " + expected.GetValue() + ", but instead found " + actual.GetValue() + "."); 
			}
			
			for (int u = 0; u < expected.GetChildCount(); u++) 
			{
				string expectedPath = expected.GetXPath(); 
				string actualPath = actual.GetXPath(); 
				expected.SetXPath(expectedPath + "/[" + (u + 1) + "]"); 
				
				// The child count is read before the actual reader moves, because it belongs to
				// the parent element.
				int childCount = actual.GetChildCount(); 
				actual.SetXPath(actualPath + "/[" + (u + 1) + "]"); 
				
				// With searchChildren, a child whose name differs at the same position is looked
				// up by name among all of the actual parent's children, and the first match is
				// compared.
				if (searchChildren && !StringHelper2.EqualsIgnoreCase(actual.GetLocalName(), expected.GetLocalName())) 
				{ 
					bool found = false; 
					for (int i = 0; i < childCount; i++) 
					{ 
						actual.SetXPath(actualPath + "/[" + (i + 1) + "]"); 
						if (StringHelper2.EqualsIgnoreCase(actual.GetLocalName(), expected.GetLocalName())) 
						{ 
							found = true; 
							break; 
						} 
					} 
					if (!found) 
					{ 
						throw new ProcessingException("Element name not found in submitted xml. Expected " + expected.GetLocalName() + " but could not find it.");
					} 
				}  
				
				CompareElements(actual, expected, caseSensitive, searchChildren); 
				
				// Both paths are restored so the next pass of the loop addresses the next sibling
				// under the same parent.
				expected.SetXPath(expectedPath); 
				actual.SetXPath(actualPath); 
			} 
		}
		
		public bool HasFileContent()
		{
			bool result = hasFile; 
			return result; 
		}
		
		public bool HasPostData()
		{
			bool result = hasPostData; 
			return result; 
		}
		
		public string GetResponseData()
		{
			string result = responseData;  
			return result; 
		}
	}
}
