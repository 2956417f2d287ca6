/*
 * Collects header-entry settings and a stored response for a request client, and forwards send,
 * log, failure and redirect calls to the owner when the owner is a MessageTarget. Header entries
 * are filled in three steps: grow the list with AddHeaderEntry, pick a slot with
 * SetCurrentEntryIndex, then call the SetEntry methods. processConfigOption answers the
 * TransferredHeaders and Response keys itself and passes every other key to the base class. reset
 * and reinitialize clear the collected state, but this class's reinitialize does not touch target
 * or reader.
 */
using System.Data;
#pragma warning disable 0618
#pragma warning disable 0168
namespace ConnectionProperties
{
   internal sealed class ServiceHeaderHandler : HttpRequestClient
   {
      private MessageTarget target = null;
      private ObjectList items = new ObjectList();
      private string action = null;
      private string targetName = null;
      private string pendingName = null;
      private ObjectList entries = new ObjectList();
      /// <summary>
      /// Starts at -1, so SetEntryName, SetEntryValue and SetEntryType change nothing until
      /// SetCurrentEntryIndex picks a valid slot.
      /// </summary>
      private int currentEntryIndex = -1;
      private string correlationId = null;
      private Certificate certificate = null;
      private string response = null;
      private AsnReader reader = null;
      public ServiceHeaderHandler(object owner,
               object context) : 
         base(owner, context)
      {
         reader = new AsnReader(null, context);
         reader.j(3);
         reader.Rx(true);
         // Any other owner type leaves target null, and every Send and raise method then returns
         // without doing anything.
         bool skip = !(owner is MessageTarget);
         if(!skip)
         {
            target = (MessageTarget)owner;
         }
      }

      public void SetAction(string value)
      {
         action = value;
      }

      public void SetTargetName(string value)
      {
         targetName = value;
      }

      public void SetPendingName(string value)
      {
         pendingName = value;
      }

      public void AddHeaderEntry(int value)
      {
         // Pads the list with blank entries until it holds value items. For example, value 3 on an
         // empty list adds entries at indexes 0, 1 and 2, while a value not above Count adds
         // nothing.
         while (this.entries.Count < value)
         {
            this.entries.Add(new ServiceHeaderHandler.HeaderEntry());
         }
         this.entries.w(value);
      }

      public void SetCurrentEntryIndex(int value)
      {
         currentEntryIndex = value;
      }

      public void SetEntryName(string value)
      {
         // An index below zero, or at or past Count, is ignored without throwing; the value and
         // type setters use the same check.
         bool outOfRange = currentEntryIndex >= this.entries.Count || currentEntryIndex < 0;
         if(!outOfRange)
         {
            ((ServiceHeaderHandler.HeaderEntry)this.entries[currentEntryIndex]).SetElementName(value);
         }
      }

      public void SetEntryValue(string value)
      {
         bool outOfRange = currentEntryIndex >= this.entries.Count || currentEntryIndex < 0;
         if(!outOfRange)
         {
            ((ServiceHeaderHandler.HeaderEntry)this.entries[currentEntryIndex]).SetElementValue(value);
         }
      }

      public void SetEntryType(string value)
      {
         bool outOfRange = currentEntryIndex >= this.entries.Count || currentEntryIndex < 0;
         if(!outOfRange)
         {
            ((ServiceHeaderHandler.HeaderEntry)this.entries[currentEntryIndex]).SetElementType(value);
         }
      }

      public void SetCorrelationId(string value)
      {
         correlationId = value;
      }

      public override void reset()
      {
         reinitialize();
      }

      /// <summary>
      /// Handles two keys itself: a name-only TransferredHeaders returns the transferred header
      /// text, and Response either returns the stored response (name only) or stores the given
      /// value. Everything else, including TransferredHeaders given with a value, falls through to
      /// the base class.
      /// </summary>
      protected internal override string processConfigOption(SettingEntry entry)
      {
         string result;
         bool skip = !entry.MatchesKey("TransferredHeaders") || !entry.IsNameOnly();
         if(!skip)
         {
            result = getTransferredHeaderText();
         }
         else
         {
            skip = !entry.MatchesKey("Response");
            if(!skip)
            {
               skip = !entry.IsNameOnly();
               if(!skip)
               {
                  result = response;
               }
               else
               {
                  // Setting a Response returns an empty string rather than the value; a later
                  // name-only Response query reads the value back.
                  response = entry.GetValue();
                  result = "";
               }
            }
            else
            {
               result = base.processConfigOption(entry);
            }
         }
         return result;
      }

      public void SendAttachment(string first, string second, byte[] data)
      {
         bool noTarget = target == null;
         if(!noTarget)
         {
            target.IA(first, second, data);
         }
      }

      public void SendRichMessage(string first,
                   string second,
                   string third,
                   string fourth,
                   string fifth,
                   string sixth)
      {
         bool noTarget = target == null;
         if(!noTarget)
         {
            target.YI(first, second, third, fourth, fifth, sixth);
         }
      }

      public void SendMessage(string first,
                   string second,
                   string third)
      {
         bool noTarget = target == null;
         if(!noTarget)
         {
            target.Iu(first, second, third);
         }
      }

      public override void raiseLogEvent(int level,
                               string message,
                               string type)
      {
         bool noTarget = target == null;
         if(!noTarget)
         {
            target.Ih(level, message, type);
         }
      }

      public override void raiseFailure(int code,
                              string description)
      {
         bool noTarget = target == null;
         if(!noTarget)
         {
            target.rt(code, description);
         }
      }

      public override void raiseRedirectEvent(string location,
                                bool[] cancel)
      {
         bool noTarget = target == null;
         if(!noTarget)
         {
            target.rI(location, cancel);
         }
      }

      protected internal override void reinitialize()
      {
         // The base state is cleared first and then this class's fields; target and reader keep
         // their current values.
         base.reinitialize();
         action = null;
         targetName = null;
         // New lists replace the old ones, so a list reference taken earlier keeps its old
         // contents.
         items = new ObjectList();
         pendingName = null;
         entries = new ObjectList();
         currentEntryIndex = -1;
         correlationId = null;
         certificate = null;
         response = null;
      }

      /// <summary>
      /// Holds one header entry's name, value and type. All three start as empty strings, so an
      /// entry padded in by AddHeaderEntry but never set still has non-null text.
      /// </summary>
      private sealed class HeaderEntry
      {
         private string name = null;
         private string value = null;
         private string type = null;
         private ObjectList children = new ObjectList();
         public HeaderEntry()
         {
            name = "";
            value = "";
            type = "";
         }

         public void SetElementValue(string text)
         {
            value = text;
         }

         public void SetElementName(string text)
         {
            name = text;
         }

         public void SetElementType(string text)
         {
            type = text;
         }
      }
   }
}
