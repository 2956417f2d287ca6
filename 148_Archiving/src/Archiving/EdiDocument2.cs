/*
 * Wraps an EdiReader2 and exposes its parse settings, current-segment data and per-field cursor
 * data through IDocumentSettings. Each enum-like setting has an integer getter and setter that go
 * straight to the reader. It also has a name form that maps codes to names through a switch;
 * string setters upper-case their input and then call the integer setter. Setters and action
 * methods catch EdiException and rethrow it as ClientException, while plain getters return reader
 * values directly. The reader is built in the constructor and released by Dispose, and the On*
 * methods forward to an optional IDocumentListener.
 */
using System;

namespace Archiving
{
	internal class EdiDocument2 : IDocumentSettings, System.IDisposable
	{
		/// <summary>
		/// Releases the reader and clears the field, so a second call does nothing; any later
		/// member call that uses reader then dereferences null.
		/// </summary>
		public void  Dispose()
		{
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }

		}

        /// <summary>
        /// Created in the constructor and cleared only by Dispose; every member except the On*
        /// methods goes through it.
        /// </summary>
        private EdiReader2 reader = null;
        /// <summary>
        /// May stay null; each On* method checks it and drops the event when it is null.
        /// </summary>
        private IDocumentListener eventHandler = null;

        /// <summary>
        /// Chains to the one-argument constructor with no listener, which in turn passes a null
        /// peer.
        /// </summary>
        public EdiDocument2() : this(null)
        {
        }

        public EdiDocument2(IDocumentListener eventHandler) :
            this(eventHandler, (object)null)
        {
        }

        /// <summary>
        /// When peer is null, the reader receives this object as both its first and second
        /// argument.
        /// </summary>
        public EdiDocument2(IDocumentListener eventHandler, object peer)
        {
            this.eventHandler = eventHandler;
            
            try
            {
                reader = new EdiReader2(this, ((peer == null) ? this : peer));
                // These are the calls SetLevel, SetStandard, SetSyntax, SetSeparator and SetTitle
                // make. Per those setters' tables, a new document starts at ENTIRE_DOCUMENT (0),
                // X12 (0) and AUTOMATIC (0), with an empty separator and an empty title.
                reader.SetParseState(0);
                reader.SetParseMode(0);
                reader.SetBufferText("");
                reader.P(0);
                reader.ValidateXPath("");
            }
            catch (EdiException e)
            {
            }
		}

		/// <summary>
		/// Returns the raw level code with no range check. This getter, like the other plain
		/// getters, has no try/catch, so anything thrown by the reader passes through without being
		/// wrapped in ClientException.
		/// </summary>
		public virtual int GetLevelIndex()
		{
            int ret__ = reader.GetParseState();
			return ret__;
		}

        /// <summary>
        /// Only codes 0 to 3 have names. Any other code, such as 4, reaches the default branch, and
        /// the catch below rethrows its EdiException as a ClientException.
        /// </summary>
        public virtual System.String GetLevel()
        {
            try
            {
                int enumValue = GetLevelIndex();

                switch (enumValue)
				{

					case 0: 
                        return "ENTIRE_DOCUMENT";
					
					case 1: 
                        return "INTERCHANGE";
					
					case 2: 
                        return "TRANSACTION";
					
					case 3: 
                        return "NONE";
					
					default: 
                        throw new EdiException("The Enum value \'" + enumValue + "\' is invalid.");
					
				}
			}
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// No range check is done here; values outside 0 to 3 go to the reader as given.
		/// </summary>
		public virtual void SetLevel(int nValue)
		{
            try
            {
                reader.SetParseState(nValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Matching is case-insensitive because the input is upper-cased first, so "transaction"
		/// selects code 2. A null or unknown name ends as ClientException.
		/// </summary>
		public virtual void SetLevel(System.String sValue)
		{
            try
            {
                if (sValue == null)
                {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (sValue.ToUpper())
                {

					case "ENTIRE_DOCUMENT": 
                        SetLevel(0);
                        break;
					
					case "INTERCHANGE": 
                        SetLevel(1);
                        break;
					
					case "TRANSACTION": 
                        SetLevel(2);
                        break;
					
                    case "NONE":
                        SetLevel(3);
                        break;
					
                    default: 
                        throw new EdiException("The Enum string value \'" + sValue + "\' is invalid.");

                }
			}
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// Raw standard code from reader.M(), returned without a range check.
		/// </summary>
		public virtual int GetStandardIndex()
		{
            int ret__ = reader.M();
			return ret__;
		}


		/// <summary>
		/// Code 2 has no case here. A reader holding 2 therefore makes GetStandard throw a
		/// ClientException, even though GetStandardIndex returns 2 without complaint.
		/// </summary>
		public virtual System.String GetStandard()
		{
            try
            {


                int enumValue = this.GetStandardIndex();
                
                switch (enumValue)
				{

					case 0: 
                        return "X12";
					
					case 1: 
                        return "EDIFACT";
					
					case 3: 
                        return "TRADACOMS";
					
					case 4: 
                        return "VDA";
					
					case 5: 
                        return "HL7";
					
					default: 
                        throw new EdiException("The Enum value \'" + enumValue + "\' is invalid.");
					
				}
			}
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }

		}
		

		/// <summary>
		/// Forwards any integer to SetParseMode, including 2 and other codes that GetStandard
		/// cannot name.
		/// </summary>
		public virtual void SetStandard(int nValue)
		{
            try
            {
                reader.SetParseMode(nValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// The input is upper-cased first, so "edifact" selects 1. The names map to 0, 1, 3, 4 and
		/// 5, so code 2 cannot be reached from a string.
		/// </summary>
		public virtual void SetStandard(System.String sValue)
		{
            try
            {
                if (sValue == null)
                {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (sValue.ToUpper())
                {

                    case "X12":
                        this.SetStandard(0);
                        break;
					
                    case "EDIFACT":
                        this.SetStandard(1);
                        break;
					
                    case "TRADACOMS":
                        this.SetStandard(3);
                        break;
					
                    case "VDA":
                        this.SetStandard(4);
                        break;
					
                    case "HL7":
                        this.SetStandard(5);
                        break;
					
                    default: 
                        throw new EdiException("The Enum string value \'" + sValue + "\' is invalid.");

                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// Reads the version by calling j() on the reader viewed as EdiEngineBase.
		/// </summary>
		public virtual System.String GetVersion()
		{
            System.String ret__ = ((EdiEngineBase) this.reader).j();
			return ret__;
		}
		

		public virtual System.String GetSyntaxId()
		{
            System.String ret__ = reader.GetTokenizerText();
			return ret__;
		}
		

		/// <summary>
		/// Pairs with SetSeparator, which writes through the reader's SetBufferText.
		/// </summary>
		public virtual System.String GetSeparator()
		{
            System.String ret__ = reader.GetBufferText();
			return ret__;
		}
		

		/// <summary>
		/// The string goes to the reader as given; the constructor itself starts with an empty
		/// separator.
		/// </summary>
		public virtual void  SetSeparator(System.String sValue)
		{
            try
            {
                reader.SetBufferText(sValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		public virtual System.String GetCharset()
		{
            System.String ret__ = reader.GetSourceText();
			return ret__;
		}
		

		/// <summary>
		/// The constructor sets no charset, so until this is called the value is whatever the
		/// reader starts with.
		/// </summary>
		public virtual void  SetCharset(System.String sValue)
		{
            try
            {
                reader.SetSourceText(sValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// Size comes from the reader's character count and is returned as a long.
		/// </summary>
		public virtual long GetSize()
		{
            long ret__ = reader.GetCharCount();
			return ret__;
		}
		

		public virtual int GetSyntaxIndex()
		{
            int ret__ = reader.G();
			return ret__;
		}
		

		/// <summary>
		/// Codes 0 to 6 have names, in the same order SetSyntax(string) uses, so 6 and JSON
		/// correspond in both directions.
		/// </summary>
		public virtual System.String GetSyntax()
		{
            try
            {
                int enumValue = GetSyntaxIndex();
                
                switch (enumValue)
				{

					case 0: 
                        return "AUTOMATIC";
					
					case 1: 
                        return "BINARY";
					
					case 2: 
                        return "BIZ_TALK";
					
					case 3: 
                        return "SEF";
					
					case 4: 
                        return "BOTS";
					
					case 5: 
                        return "ALTOVA";
					
					case 6: 
                        return "JSON";
					
					default: 
                        throw new EdiException("The Enum value \'" + enumValue + "\' is invalid.");
					
				}
			}
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Syntax is written through reader.P and read through reader.G; integers are not
		/// range-checked here.
		/// </summary>
		public virtual void SetSyntax(int nValue)
		{
            try
            {
                reader.P(nValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Case-insensitive, so "biz_talk" becomes BIZ_TALK and selects 2.
		/// </summary>
		public virtual void SetSyntax(System.String sValue)
		{
            try
            {
                if (sValue == null)
                {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (sValue.ToUpper())
                {

                    case "AUTOMATIC":
                        this.SetSyntax(0);
                        break;
					
                    case "BINARY":
                        this.SetSyntax(1);
                        break;
					
                    case "BIZ_TALK":
                        this.SetSyntax(2);
                        break;
					
                    case "SEF":
                        this.SetSyntax(3);
                        break;
					
                    case "BOTS":
                        this.SetSyntax(4);
                        break;
					
                    case "ALTOVA":
                        this.SetSyntax(5);
                        break;
					
                    case "JSON":
                        this.SetSyntax(6);
                        break;
					
                    default: 
                        throw new EdiException("The Enum string value \'" + sValue + "\' is invalid.");

                }
			}
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// Reports the reader's current index as the segment count.
		/// </summary>
		public virtual int GetSegmentCount()
		{
            int ret__ = reader.GetCurrentIndex();
			return ret__;
		}
		

		/// <summary>
		/// nIndex selects an entry of the reader's node list, which is cast to FieldCursor; every
		/// Item*At accessor repeats this lookup and reads a different cursor property. This one
		/// returns the cursor's GetItemCount.
		/// </summary>
		public virtual int GetItemFlagsAt(int nIndex)
		{
            int ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetItemCount();
			return ret__;
		}
		

		/// <summary>
		/// Returns the cursor's active index, the same value SetItemCountAt writes through
		/// SetActiveIndex.
		/// </summary>
		public virtual int GetItemCountAt(int nIndex)
		{
            int ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetActiveIndex();
			return ret__;
		}
		

		/// <summary>
		/// Only EdiException from SetActiveIndex is converted. An entry that is not a FieldCursor
		/// throws InvalidCastException from the cast, and this catch does not convert it.
		/// </summary>
		public virtual void  SetItemCountAt(int nIndex, int nValue)
		{
            try
            {
                ((FieldCursor) this.reader.GetNodeList()[nIndex]).SetActiveIndex(nValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		public virtual System.String GetItemNameAt(int nIndex)
		{
            System.String ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetActiveValue();
			return ret__;
		}
		
		/// <summary>
		/// Returns the schema kind of the cursor's active item; GetItemAliasAt reads the cursor's
		/// own GetSchemaKind instead.
		/// </summary>
		public virtual System.String GetItemCodeAt(int nIndex)
		{
            System.String ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetActiveSchemaKind();
			return ret__;
		}
		

		/// <summary>
		/// Active schema name, the counterpart of the cursor-level GetSchemaName that
		/// GetItemTitleAt returns.
		/// </summary>
		public virtual System.String GetItemTagAt(int nIndex)
		{
            System.String ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetActiveSchemaName();
			return ret__;
		}
		

		/// <summary>
		/// Returns the active item's number as text, not as an int.
		/// </summary>
		public virtual System.String GetItemLabelAt(int nIndex)
		{
            System.String ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetActiveNumberText();
			return ret__;
		}
		

		public virtual System.String GetItemTypeAt(int nIndex)
		{
            System.String ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetActiveText();
			return ret__;
		}
		

		public virtual System.String GetItemRuleAt(int nIndex)
		{
            System.String ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetKindName();
			return ret__;
		}
		

		/// <summary>
		/// Effective text is a separate cursor value from the active text that GetItemTypeAt
		/// returns and the current text that GetItemDescriptionAt returns.
		/// </summary>
		public virtual System.String GetItemTextAt(int nIndex)
		{
            System.String ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetEffectiveText();
			return ret__;
		}
		

		/// <summary>
		/// Returns the cursor's extra repeat count, not a position.
		/// </summary>
		public virtual int GetItemIndexAt(int nIndex)
		{
            int ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetExtraRepeats();
			return ret__;
		}
		

		/// <summary>
		/// Reads the repeat index that SetItemPositionAt writes.
		/// </summary>
		public virtual int GetItemPositionAt(int nIndex)
		{
            int ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetRepeatIndex();
			return ret__;
		}
		
		/// <summary>
		/// Writes the selected cursor's repeat index; only an EdiException from SetRepeatIndex
		/// becomes ClientException.
		/// </summary>
		public virtual void  SetItemPositionAt(int nIndex, int nValue)
		{
            try
            {
                ((FieldCursor) this.reader.GetNodeList()[nIndex]).SetRepeatIndex(nValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		public virtual System.String GetItemAliasAt(int nIndex)
		{
            System.String ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetSchemaKind();
			return ret__;
		}
		

		public virtual System.String GetItemTitleAt(int nIndex)
		{
            System.String ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetSchemaName();
			return ret__;
		}

		public virtual System.String GetItemDescriptionAt(int nIndex)
		{
            System.String ret__ = ((FieldCursor) this.reader.GetNodeList()[nIndex]).GetCurrentText();
			return ret__;
		}
		
		/// <summary>
		/// The title is read as the reader's current path but set through ValidateXPath in
		/// SetTitle.
		/// </summary>
		public virtual System.String GetTitle()
		{
            System.String ret__ = reader.GetCurrentPath();
			return ret__;
		}
		

		/// <summary>
		/// The string is passed to ValidateXPath, so an EdiException raised for it surfaces as
		/// ClientException.
		/// </summary>
		public virtual void  SetTitle(System.String sValue)
		{
            try
            {
                reader.ValidateXPath(sValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		public virtual System.String GetNote()
		{
            System.String ret__ = reader.GetCurrentSegmentId();
			return ret__;
		}
		

		/// <summary>
		/// Segment total is the reader's element count, which is separate from the current index
		/// that GetSegmentCount returns.
		/// </summary>
		public virtual int GetSegmentTotal()
		{
            int ret__ = reader.GetElementCount();
			return ret__;
		}
		

		public virtual int GetSegmentKindIndex()
		{
            int ret__ = reader.GetCurrentCode();
			return ret__;
		}
		

		/// <summary>
		/// Codes 0 to 11 have names, and there is no matching setter. Here 0 means NONE, whereas
		/// GetLevel uses 3 for NONE.
		/// </summary>
		public virtual System.String GetSegmentKind()
		{
            try
            {
                int enumValue = GetSegmentKindIndex();
                
                switch (enumValue)
				{

					case 0: 
                        return "NONE";
					
					case 1: 
                        return "INTERCHANGE";
					
					case 2: 
                        return "FUNCTIONAL_GROUP";
					
					case 3: 
                        return "TRANSACTION";
					
					case 4: 
                        return "INTERCHANGE_HEADER";
					
					case 5: 
                        return "FUNCTIONAL_GROUP_HEADER";
					
					case 6: 
                        return "TRANSACTION_HEADER";
					
					case 7: 
                        return "TRANSACTION_SEGMENT";
					
					case 8: 
                        return "TRANSACTION_LOOP";
					
					case 9: 
                        return "TRANSACTION_FOOTER";
					
					case 10: 
                        return "FUNCTIONAL_GROUP_FOOTER";
					
					case 11: 
                        return "INTERCHANGE_FOOTER";
					
					default: 
                        throw new EdiException("The Enum value \'" + enumValue + "\' is invalid.");
					
				}
			}
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// Returns the text form of the current value; GetSegmentTag returns the current value
		/// itself.
		/// </summary>
		public virtual System.String GetSegmentName()
		{
            System.String ret__ = reader.GetCurrentValueText();
			return ret__;
		}
		
		public virtual System.String GetSegmentTag()
		{
            System.String ret__ = reader.GetCurrentValue();
			return ret__;
		}
		

		/// <summary>
		/// Forwards the pair to reader.ui unchanged; LookupValue calls reader.ddB with a name.
		/// </summary>
		public virtual void  AddEntry(System.String sName, System.String sValue)
		{
            try
            {
                reader.ui(sName, sValue);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		public virtual System.String LookupValue(System.String sName)
		{

            try
            {
                return reader.ddB(sName);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Returns the result of reader.Mj.
		/// </summary>
		public virtual System.String ReadRemaining()
		{

            try
            {
                return reader.Mj();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}


        /// <summary>
        /// Returns the reader's ToXml output.
        /// </summary>
        public virtual System.String GetRemainder()
		{
            try
            {
                return reader.ToXml();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// Calls the reader's ValidateCompletion; any EdiException from it is rethrown as
		/// ClientException.
		/// </summary>
		public virtual void  Normalize()
		{

            try
            {
                reader.ValidateCompletion();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// Returns what the reader's HasNode reports for the path; an EdiException from the path
		/// becomes ClientException.
		/// </summary>
		public virtual bool IsKnown(System.String sOutputPath)
		{

			try
			{
                return reader.HasNode(sOutputPath);
			}
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// Hands the string to reader.dSB; ImportStream uses dSN with a stream instead.
		/// </summary>
		public virtual void  ImportText(System.String sOutputPath)
		{
            try
            {
                reader.dSB(sOutputPath);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// The Stream must actually be a NativeStream. Any other Stream makes the cast throw
		/// InvalidCastException, which is not an EdiException and so leaves without ClientException
		/// wrapping.
		/// </summary>
		public virtual void  ImportStream(System.IO.Stream stmInBound)
		{
            try
            {
                reader.dSN(((NativeStream) stmInBound));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// Starts the reader's ParseCurrentInput step.
		/// </summary>
		public virtual void  Prepare()
		{

            try
            {
                reader.ParseCurrentInput();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// Calls the reader's Reset.
		/// </summary>
		public virtual void  Compile()
		{

            try
            {
                reader.Reset();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// Passes the stream to the reader's SetInputStream, with the same NativeStream cast rule
		/// as ImportStream.
		/// </summary>
		public virtual void  ExportStream(System.IO.Stream stmInBound)
		{
            try
            {
                reader.SetInputStream(((NativeStream) stmInBound));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}
		

		/// <summary>
		/// Returns what CanSelectPath answers for sInput.
		/// </summary>
		public virtual bool TryMatch(System.String sInput)
		{

            try
            {
                return reader.CanSelectPath(sInput);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
		}

		/// <summary>
		/// Each On* method forwards its arguments unchanged to one listener member, or does nothing
		/// when no listener was given.
		/// </summary>
		public virtual void OnSegmentStart(System.String stmInBound, string nOutput1, int nOutput2, string sOutput3)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.O(stmInBound, nOutput1, nOutput2, sOutput3);
            }

		}
		

		public virtual void OnSegmentEnd(System.String sOutput1, System.String sOutput2, System.String sOutput3)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.s(sOutput1, sOutput2, sOutput3);
            }
		}

		public virtual void OnDocumentEnd()
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.m();
            }
		}

		public virtual void OnEntryStart(System.String nOutput1, System.String nOutput2, int nOutput3, System.String sOutput4)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.q(nOutput1, nOutput2, nOutput3, sOutput4);
            }
		}

		/// <summary>
		/// The message level reaches the listener unchanged; without a listener the message is
		/// dropped.
		/// </summary>
		public virtual void OnError(int nMessageLevel, System.String sMessage)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.A(nMessageLevel, sMessage);
            }
		}

		public virtual void OnWarning(System.String sOutput1, System.String sOutput2)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.y(sOutput1, sOutput2);
            }
		}

		public virtual void OnLoopStart(System.String nOutput1, System.String nOutput2, System.String nOutput3, System.String sOutput4)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.J(nOutput1, nOutput2, nOutput3, sOutput4);
            }
		}

		public virtual void OnLoopEnd(System.String statement, System.String bytes, System.String dbFlags)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.h(statement, bytes, dbFlags);
            }
		}

		public virtual void OnRecord(System.String stmInBound, System.String nOutput1, System.String nOutput2)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.B(stmInBound, nOutput1, nOutput2);
            }
		}

		public virtual void OnNote(System.String sOutput1)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.Y(sOutput1);
            }
		}

		/// <summary>
		/// OnField and OnRecord both call a listener method named B, told apart by parameter count
		/// (four against three).
		/// </summary>
		public virtual void OnField(System.String nOutput1, System.String nOutput2, System.String nOutput3, System.String sOutput4)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.B(nOutput1, nOutput2, nOutput3, sOutput4);
            }
		}

		/// <summary>
		/// Uses a third B overload, which takes all eight arguments in the same order.
		/// </summary>
		public virtual void OnElement(int nRowNum, System.String sResult, int nStatusCode, System.String sStatus, System.String sQuery, System.String sUpdateCount, System.String sSP, int nSQLCode)
		{
            bool hasHandler = this.eventHandler != null;
            if (hasHandler)
            {
                this.eventHandler.B(nRowNum, sResult, nStatusCode, sStatus, sQuery, sUpdateCount, sSP, nSQLCode);
            }
		}

	}
}
