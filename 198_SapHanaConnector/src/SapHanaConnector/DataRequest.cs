using System;
namespace SapHanaConnector {
   ///  <summary>
   /// This class reads the rows of a result set from the server, fetching further rows when needed.
   ///  </summary>
internal class DataRequest {
   ///  <summary>
   /// Internal data reader.
   ///  </summary>
private ColumnReader reader;
   ///  <summary>
   /// Connection.
   ///  </summary>
private HanaConnection2 connection;
   ///  <summary>
   /// Id of the result set.
   ///  </summary>
private byte[] statementId;
   ///  <summary>
   /// Ordered list of columns.
   ///  </summary>
private NameRecord[] columns;
   ///  <summary>
   /// The last received part.
   ///  </summary>
private MessagePart lastPart;
   private bool closed = false;
   public DataRequest() {
   }
   ///  <param name="connection">
   /// Connection.
   ///  </param>
   ///  <param name="statementId">
   /// Id of the result set.
   ///  </param>
   ///  <param name="columns">
   /// The columns.
   ///  </param>
   ///  <param name="lastPart">
   /// The last received part.
   ///  </param>
   ///  <summary>
   /// Constructor.
   ///  </summary>
public DataRequest(HanaConnection2 connection, byte[] statementId, NameRecord[] columns, MessagePart lastPart) {
      this.connection = connection;
      this.statementId = statementId;
      this.columns = columns;
      this.lastPart = lastPart;
   }
   ///  <param name="reader">
   /// Reader instance.
   ///  </param>
   ///  <summary>
   /// Underlying reader instance used to implement the methods specified by this class.
   ///  </summary>
public void SetHandler(ColumnReader reader) {
      this.reader = reader;
   }
   ///  <returns>
   /// Internal data reader.
   ///  </returns>
   ///  <summary>
   /// Get the underlying reader instance used to implement the methods specified by this class.
   ///  </summary>
public ColumnReader GetHandler() {
   ColumnReader result = reader;
   return result;
   }
   ///  <returns>
   /// TRUE if successfully moves to the next row, FALSE otherwise.
   ///  </returns>
   ///  <summary>
   /// Advances the reader to the next row.
   ///  </summary>
public bool HasMoreRows() {
      bool hasRow, result;
      bool check = reader == null;
      if (check) {
         result = false;
      } else {
         hasRow = reader.NextRow();

         check = hasRow || (lastPart != null && lastPart.IsLastPacket());
         if (!check) {
            FetchNext();
            result = reader.NextRow();
         } else {
            check = hasRow;
            if (!check) {
               this.Close();
            }

            result = hasRow;
         }
      }

      return result;
      }
      /// <param name="index">
      /// 0 based index of the column.
      ///  </param>
      ///  <returns>
      /// The column value.
      ///  </returns>
      ///  <summary>
      /// Get the value of the indexed column in the current row.
      ///  </summary>
      public object GetValue(int index) {
      object value = reader.ReadColumn(index);
      return value;
      }
   ///  <returns>
   /// The connection that created the reader.
   ///  </returns>
   ///  <summary>
   /// Get the connection specified in the constructor.
   ///  </summary>
public HanaConnection2 GetConnection() {
   HanaConnection2 result = connection;
   return result;
   }
   ///  <summary>
   /// Close the underlying data reader instance.
   ///  </summary>
public void Close() {
      bool check = this.closed;
      if (check) {
      } else {
         check = connection == null || !connection.IsConnected() || lastPart == null || lastPart.HasErrorFlag();
         if (!check) {
            this.CloseCursor();
         }

         check = reader != null;
         if (check) {
            reader.Close();
         }

         reader = null;
         closed = true;
      }
   }
   ///  <returns>
   /// TRUE if closed, FALSE otherwise.
   ///  </returns>
   ///  <summary>
   /// Check if the underlying data reader was closed.
   ///  </summary>
public bool IsClosedState() {
   bool result = closed;
   return result;
   }
   ///  <exception cref="LocalizedException">
   /// If the request fails.
   ///  </exception>
   ///  <summary>
   /// Sends the command that closes the result set on the server.
   ///  </summary>
   private void CloseCursor() {
      IValueStream response;
      PacketBuffer buffer = connection.RentBuffer();

      MessageBuilder message;
      try {
         message = MessageBuilder.Create(connection, buffer);

         var segment = message.AddSegment(69);
         segment.AddBinaryData(statementId);
         segment.Finish();

         message.Finish();

         var channel = connection.GetChannel();
         response = channel.Dispatch(buffer.GetBuffer(), 0, buffer.GetLength());
      } finally {
         bool hasBuffer = buffer != null;
         if (hasBuffer) {
            ((System.IDisposable)buffer).Dispose();
         }
      }

      var parts = new PartReader((ValueReader)response);
      parts.ReadAllParts();
      parts.SkipRemaining();
   }
   ///  <exception cref="LocalizedException">
   /// If the fetch request fails.
   ///  </exception>
   ///  <summary>
   /// Send fetch command.
   ///  </summary>
   private void FetchNext() {
      IValueStream response;
      PacketBuffer buffer;

      bool check = connection == null;
      if (check) {
         return;
      }

      buffer = connection.RentBuffer();
      try {
         var message = MessageBuilder.Create(connection, buffer);

         var segment = message.AddSegment(71);
         segment.AddBinaryData(statementId);
         segment.AddCount(connection.GetOptions().FetchSize);
         segment.Finish();

         message.Finish();

         var channel = connection.GetChannel();
         response = channel.Dispatch(buffer.GetBuffer(), 0, buffer.GetLength());
      } finally {
         bool hasBuffer = buffer != null;
         if (hasBuffer) {
            ((System.IDisposable)buffer).Dispose();
         }
      }


      var parts = new PartReader((ValueReader)response);
      parts.SetColumns(columns);
      MessagePart part = null;

      while (parts.ReadPart()) {
         part = parts.GetLastPart();
         if (part.GetKind() == 39) {
            EntryList entries = (EntryList)part;
            connection.SetServerKey((byte[])entries.GetFirstGroupArgument(1));
         }
      }

      reader.Close();
      reader.SetPacket((ResponseStream)response);
      if (part is TableWriter) {
         reader.SetRowLimit(((TableWriter)part).GetCount());
      }

      if (part != null) {
         this.lastPart = part;
      }
   }
}
}
