/*
 * Turns one trip response into seat rows for the air, rail and travel segment families. AddRow
 * records the booking locator, then output walks numbered seat key prefixes for each family. For
 * each prefix, add builds one 16-slot row from the table's columns and emits it only when some
 * value is present. All rows share the fixed column map built in the constructor.
 */
using System;
using System.Data;
using System.Data.Common;

using ODBCm.Schema;

namespace ODBCm.SAPConcur.API
{
  class TripSeatsHandler : ConcurOperation, ICallbackHandler
  {
    private ISource source;

    private string tripId;
    private string recordLocator;

    private ITable segmentHotelTable;
    private CaseInsensitiveHashtable segmentHotelHashTable = new CaseInsensitiveHashtable();
    /// <summary>
    /// Column indexes are fixed at 1 to 15, leaving slot 0 unused. Zero-row counting is switched on
    /// for the source's output as soon as the handler is built.
    /// </summary>
    public TripSeatsHandler(ISource source, string tripId, ITable segmentHotelTable) {
      this.source = source;
      this.source.getOutput().setAddZeroRowCount(true);
      this.segmentHotelTable = segmentHotelTable;
      this.segmentHotelHashTable.Put("tripid", 1);
      this.segmentHotelHashTable.Put("bookingrecordlocator", 2);
      this.segmentHotelHashTable.Put("segmenttype", 3);
      this.segmentHotelHashTable.Put("passengerrph", 4);
      this.segmentHotelHashTable.Put("amenities", 5);
      this.segmentHotelHashTable.Put("berthposition", 6);
      this.segmentHotelHashTable.Put("deck", 7);
      this.segmentHotelHashTable.Put("facingforward", 8);
      this.segmentHotelHashTable.Put("farespacecomfort", 9);
      this.segmentHotelHashTable.Put("seatnumber", 10);
      this.segmentHotelHashTable.Put("seatposition", 11);
      this.segmentHotelHashTable.Put("spacetype", 12);
      this.segmentHotelHashTable.Put("status", 13);
      this.segmentHotelHashTable.Put("wagonnumber", 14);
      this.segmentHotelHashTable.Put("wagontype", 15);
      this.tripId = tripId;
    }

    public void AddRow(IResultMap results) {
      this.recordLocator = results.GetValue("recordLocator");
      output(results, "segments_air_seats_airseat*", "Air");
      output(results, "segments_rail_seats_railseat*", "Rail");
      output(results, "segments_travel_seats_travelseat*", "Travel");
    }

    /// <summary>
    /// Scans prefixes in order. Example for Air: first "segments_air_seats_airseat_", then
    /// "segments_air_seats_airseat_1", then "_2" and so on, each passed to add. The loop stops
    /// after the first index n for which no key matches "segments_air_seats_airseat_n*".
    /// </summary>
    private void output(IResultMap results, string interim, string segmentType) {
      int i = 0;
      bool outerLoopIsTwoAndFalseFromBeginning = true;
      string searchSegment = evdeFen.Common.StringUtilities.ReplaceIgnoreCase(interim, "*", "_*");

      while (true) {
        if (i == 0) {
          searchSegment = evdeFen.Common.StringUtilities.ReplaceIgnoreCase(interim, "*", "_");
          add(results, searchSegment, segmentType);
        } else {
          searchSegment = evdeFen.Common.StringUtilities.ReplaceIgnoreCase(interim, "*", "_" + i + "*");
          add(results, evdeFen.Common.StringUtilities.ReplaceIgnoreCase(searchSegment, "*", ""), segmentType);
          string[] segments = results.getValues(searchSegment);
          // add has already run for this index, but with no matching keys it outputs nothing.
          outerLoopIsTwoAndFalseFromBeginning = segments.Length > 0;
        }
        i++;
        if (outerLoopIsTwoAndFalseFromBeginning == false) {
          break;
        }
      }
    }

    /// <summary>
    /// Fills tripid, segment type and locator, then copies each table column whose key has a value.
    /// The key is the prefix followed by the lowercased column name, for example
    /// "segments_air_seats_airseat_" plus "seatnumber". Every lowercased column name must be a key
    /// of the fixed map for the index cast to work.
    /// </summary>
    private void add(IResultMap results, string searchSegment, string segmentType) {

      bool atLeastOneNonEmptyValue = false;
      ResultMap outRow = new ResultMap();
      outRow.setColumns(16);
      outRow.SetValue((int)this.segmentHotelHashTable.Get("tripid"), this.tripId);
      outRow.SetValue((int)this.segmentHotelHashTable.Get("segmenttype"), segmentType);
      outRow.SetValue((int)this.segmentHotelHashTable.Get("bookingrecordlocator"), this.recordLocator);

      for (int i = 0; i < this.segmentHotelTable.getColumns().Length; i++) {
        string column = this.segmentHotelTable.getColumn(i).getName().ToLower();
        if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(results.GetValue(searchSegment + column))) {
          atLeastOneNonEmptyValue = true;
          outRow.SetValue((int)this.segmentHotelHashTable.Get(column), results.GetValue(searchSegment + column));
        }
      }

      // Row and column map are set on the output even when nothing is emitted; only output()
      // publishes them.
      this.source.getOutput().setRow(outRow);
      this.source.getOutput().setColumnMap(this.segmentHotelHashTable);
      if (atLeastOneNonEmptyValue) {
        this.source.output();
      }
    }
  }
}
