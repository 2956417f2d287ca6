/*
 * Turns one trip response into one row per booking segment type. AddRow collects the segment keys
 * and has reverseSortSegments list the segment names. For each name, output builds a row from the
 * keys under "segments_<name>", keeping only values whose last underscore-separated part names a
 * table column.
 */
using System;
using System.Data;
using System.Data.Common;

using ODBCm.Schema;

namespace ODBCm.SAPConcur.API
{
  class TripSegmentsHandler : ConcurOperation, ICallbackHandler
  {
    private ISource source;

    private string tripId;
    private string recordLocator;

    private ITable segmentHotelTable;
    private CaseInsensitiveHashtable segmentHotelHashTable = new CaseInsensitiveHashtable();
    /// <summary>
    /// Each column's index is its position in the table, keyed by lowercased name. The table must
    /// have tripid, segmenttype and bookingrecordlocator columns for output to fill them.
    /// </summary>
    public TripSegmentsHandler(ISource source, string tripId, ITable segmentHotelTable) {
      this.source = source;
      this.source.getOutput().setAddZeroRowCount(true);
      this.segmentHotelTable = segmentHotelTable;
      for (int i = 0; i < this.segmentHotelTable.getColumns().Length; i++) {
        this.segmentHotelHashTable.Put(this.segmentHotelTable.getColumn(i).getName().ToLower(), i);
      }
      this.tripId = tripId;
    }

    public void AddRow(IResultMap results) {
      recordLocator = results.GetValue("recordLocator");

      String[] segments = results.getValues("segments_*");
      ItemList<String> segmentRelationships = new ItemList<String>();
      reverseSortSegments(segmentRelationships, segments);
      foreach (string segment in segmentRelationships) {
        // Example: segment "hotel" gives the pattern "segments_hotel*".
        segments = results.getValues(evdeFen.Common.StringUtilities.ReplaceIgnoreCase("segments_*", "*", segment + "*"));
        output(results, segments, segment);
      }
    }

    private void output(IResultMap results, string[] segments, string segmentType) {
      if (segments.Length > 0) {
        bool atLeastOneNonEmptyValue = false;
        ResultMap outRow = new ResultMap();
        outRow.setColumns(this.segmentHotelHashTable.Size());
        outRow.SetValue((int)this.segmentHotelHashTable.Get("tripid"), tripId);
        // Example: "hotel" is written as "Hotel".
        outRow.SetValue((int)this.segmentHotelHashTable.Get("segmenttype"), evdeFen.Common.StringUtilities.ToFirstUpper(segmentType));
        outRow.SetValue((int)this.segmentHotelHashTable.Get("bookingrecordlocator"), recordLocator);

        foreach(string interimPath in segments){
          string[] interimSplit = evdeFen.Common.StringUtilities.SafeSplit(interimPath, "_");
          // Example: the path "segments_hotel_city" gives the column name "city".
          string lastInterimValue = interimSplit[interimSplit.Length - 1];
          bool hasColumn;
          // If getColumnType throws for an unknown name, that name counts as no column and the
          // value is skipped.
          try {
            hasColumn = !evdeFen.Common.StringUtilities.IsNullOrWhitespace(this.segmentHotelTable.getColumnType(lastInterimValue));
          } catch (System.Exception) {
            hasColumn = false;
          }
          if(!evdeFen.Common.StringUtilities.IsNullOrWhitespace(results.GetValue(interimPath)) && hasColumn) {
            atLeastOneNonEmptyValue = true;
            outRow.SetValue((int)this.segmentHotelHashTable.Get(lastInterimValue), results.GetValue(interimPath));
          }
        }

        // Nothing is emitted for a segment whose matched values are all empty or belong to unknown
        // columns.
        if (atLeastOneNonEmptyValue) {
          this.source.getOutput().setColumnMap(this.segmentHotelHashTable);
          this.source.getOutput().setRow(outRow);
          this.source.output();
        }
      }
    }
  }
}
