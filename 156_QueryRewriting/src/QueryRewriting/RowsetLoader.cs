namespace QueryRewriting
{
	/// <summary>
	/// Utilities for DML commands, including embedded data.
	/// </summary>
	internal class RowsetLoader
	{
		/// <summary>
		/// Loads rows from inline XML or JSON data, or from a temporary table.
		/// </summary>
		/// <param name="tables">The manager of temporary tables.</param>
		/// <param name="node">The inline data or the temporary table name.</param>
		/// <param name="action">The operation being performed, so as to generate a good error message.</param>
		/// <param name="recordTag">The name of the element that encloses the XML rows.</param>
		/// <param name="allowJson">Whether JSON input is accepted.</param>
		/// <param name="allowXml">Whether XML input is accepted.</param>
		/// <returns>The rows read from the input.</returns>
        public static ResultRow[] LoadRows(BulkRowsManager tables, string node, string action, string recordTag, bool allowJson, bool allowXml)
        {
            ResultRow[] _result = null;
            // The input is cleaned and trimmed before checking its first and last characters.
            node = StringUtil2.CleanInput(node);
            node = StringUtil2.TrimInput(node);
            bool _needsTable = false;
            bool _needsXMLArrayEval = false;
            bool _needsEval = false;
            // Null or empty input returns null instead of throwing.
            if(StringUtil2.IsNullOrEmpty(node) == false)
            {
               if(node.StartsWith("<") == true && node.EndsWith(">") == true)
               {
                  _needsXMLArrayEval = true;
               }
               else if((node.StartsWith("{") == true && node.EndsWith("}") == true) || (node.StartsWith("[") == true && node.EndsWith("]") == true))
               {
                  _needsEval = true;
               }
               else
               {
                  // A "#temp" marker in the name means a temporary table. The name is cut just
                  // before the marker, and a marker at position 0 is not recognized.
                  if(node.ToLower().IndexOf("#temp") > 0)
                  {
                     node = node.Substring(0, node.ToLower().IndexOf("#temp"));
                     _needsTable = true;
                  }
               }

               if(_needsXMLArrayEval == true && allowXml == true)
               {
                  string _recordTag = recordTag;

                  RequestContext _doc = new DatabaseSession().CreateContext();
                  XmlRowReader _read = new XmlRowReader(_doc);

                  RowCollector _sink = new RowCollector();
                  _read.SetHandler(_sink);
                  _read.SetValidate(false);

                  // A bare "<Row>" or "<row>" list gets wrapped in the record tag, so the
                  // "/tag/Row" path below can match it.
                  if(StringUtil2.IsNullOrEmpty(_recordTag) == false && (node.IndexOf("<Row>") == 0 || node.IndexOf("<row>") == 0))
                  {
                     node = "<" + _recordTag + ">" + node + "</" + _recordTag + ">";
                  }
                  _read.Parse(node, (StringUtil2.IsNullOrEmpty(_recordTag) == false ? ("/" + _recordTag) : "") +  "/Row");
   
                  ColumnList<ResultRow> _nodes = _sink.GetRows();
               
                  _result = new ResultRow[_nodes.Count()];
                  for(int i = 0; i < _nodes.Count(); i++)
                  {
                     _result[i] = _nodes.Get(i);
                  }
               }
               else if(_needsEval == true && allowJson == true)
               {
                  RequestContext _doc = new DatabaseSession().CreateContext();

                  PathNormalizer _read = new PathNormalizer(_doc);

                  RowCollector _sink = new RowCollector();
                  _read.SetHandler(_sink);
                  _read.SetValidate(false);
                  _read.Parse(node, "/json");

                  ColumnList<ResultRow> _nodes = _sink.GetRows();
                  _result = new ResultRow[_nodes.Count()];
                  for(int i = 0; i < _nodes.Count(); i++)
                  {
                     _result[i] = _nodes.Get(i);
                  }                  
               }
               else if(_needsTable == true && tables != null)
               {
                  _result = tables.ReadRowsByName(node);
               }
               else
               {
                  // The error is also raised when the format was recognized but that format is
                  // turned off, or when no table manager was given.
                  throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().WithSource(ErrorCode.General).WithResourceFormat((IFormatter2)MessageFormatter2.Default, "The input for [{0}] was not recognized as a valid table name or aggregate.", new object[] { action }).WithProperty("exception.code", "500").Complete());
               }
            }
            return _result;
        }
	}
}
