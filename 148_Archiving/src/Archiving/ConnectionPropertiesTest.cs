/*
 * Two wrapper classes give a document-style API over a parsing engine that each one owns:
 * EdiDocument3 wraps a StrictEdiReader and XmlDocument wraps an XmlCore. Each constructor builds
 * its engine with the document itself as the first argument, then sets starting values through the
 * same engine calls its setters use. Properties are pairs of getter and setter methods that pass
 * straight to engine members, and enum-like properties turn the engine's integer index into a
 * fixed upper-case name and back. Setters and actions wrap EdiException in ClientException, while
 * plain getters let engine exceptions through. Notify methods forward each event to an optional
 * strategy object and do nothing without one, and Dispose releases the engine.
 */
using System;
using System.Text;
using System.IO;

namespace Archiving {
	/// <summary>
	/// Wraps a StrictEdiReader: state such as scope, format, the current path and the element table
	/// lives in the reader, and this class only maps calls onto it.
	/// </summary>
	class EdiDocument3 : DocumentBase, IDocumentSettings, IDisposable {
    public EdiDocument3() : this(null) { }
		public EdiDocument3(IEdiEvents strategy) : this(strategy, null) {}

		/// <summary>
		/// Owned engine; it is null after Dispose or if the StrictEdiReader constructor threw, and
		/// every member except Dispose and the Notify methods dereferences it.
		/// </summary>
		private StrictEdiReader engine = null;
		/// <summary>
		/// Optional event sink; null is allowed and turns every Notify method into a no-op.
		/// </summary>
		private IEdiEvents strategy = null;

		/// <summary>
		/// When entity is null the document itself is passed as the entity, so the reader receives
		/// this object twice. The four setup calls set index 0 for parse state and format, empty
		/// buffer text and an empty path, the same calls SetScopeIndex(0), SetRevision,
		/// SetFormatIndex(0) and SetTitle make.
		/// </summary>
		public EdiDocument3(IEdiEvents strategy, object entity) {
			this.strategy = strategy;
			// Any EdiException during setup is swallowed, so construction succeeds even when a
			// setup call fails and the remaining calls are skipped.
			try {
				engine = new StrictEdiReader(this, entity == null ? this : entity);
				engine.SetParseState(0);
				engine.SetBufferText("");
				engine.P(0);
				engine.ValidateXPath("");
			}
			catch (EdiException) { }
		}

    /// <summary>
    /// Clears the field after disposing so a second Dispose call does nothing.
    /// </summary>
    public void Dispose() {
      if (engine != null) {
        engine.Dispose();
        engine = null;
      }
    }

    #region Scope property
		/// <summary>
		/// No try/catch here: an EdiException from the reader reaches the caller unwrapped, unlike
		/// in the setters.
		/// </summary>
		public virtual int ScopeIndex() {
			int ret = engine.GetParseState();
			return ret; }

		/// <summary>
		/// Maps the parse-state index to a name, e.g. index 2 gives "TRANSACTION"; a value outside
		/// 0 to 3 raises EdiException, which the catch below rethrows as ClientException.
		/// </summary>
		public virtual string Scope() {
		  try {
		    int _value = ScopeIndex();
		    switch (_value) {
		      case 0: return "ENTIRE_DOCUMENT";
		      case 1: return "INTERCHANGE";
		      case 2: return "TRANSACTION";
		      case 3: return "NONE";
		      default:
		        throw new EdiException("The Enum value '" + _value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Passes the index to the reader unchanged; this method does not check it against 0 to 3.
		/// </summary>
		public virtual void SetScopeIndex(int value) {
		  try {
		    engine.SetParseState(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Name lookup ignores case because of ToUpper, so "interchange" selects index 1; null and
		/// unknown names become EdiException and then ClientException.
		/// </summary>
		public virtual void SetScope(string value) {
		  try {
		    if(value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }
		    switch(value.ToUpper()) {
		      case "ENTIRE_DOCUMENT":
		      {SetScopeIndex(0); break;}
		      case "INTERCHANGE":
		      {SetScopeIndex(1); break;}
		      case "TRANSACTION":
		      {SetScopeIndex(2); break;}
		      case "NONE":
		      {SetScopeIndex(3); break;}
		      default:
		        throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Text properties
		/// <summary>
		/// The cast binds the call to the j member of EdiEngineBase.
		/// </summary>
		public virtual string Label() {
			string ret = ((EdiEngineBase)engine).j();
			return ret; }

		/// <summary>
		/// Revision reads the tokenizer text, while SetRevision writes the buffer text, which is
		/// what Comment reads.
		/// </summary>
		public virtual string Revision() {
			string ret = engine.GetTokenizerText();
			return ret; }

		public virtual string Comment() {
			string ret = engine.GetBufferText();
			return ret; }

		public virtual void SetRevision(string value) {
		  try {
		    engine.SetBufferText(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// SetComment writes the source text that this getter reads.
		/// </summary>
		public virtual string Owner() {
			string ret = engine.GetSourceText();
			return ret; }

		public virtual void SetComment(string value) {
		  try {
		    engine.SetSourceText(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Returned as a long from the reader's character count.
		/// </summary>
		public virtual long Position() {
			long ret = engine.GetCharCount();
			return ret; }
		#endregion

		#region Format property
		/// <summary>
		/// Reads the reader's G; SetFormatIndex writes through P, the same call the constructor
		/// makes with 0.
		/// </summary>
		public virtual int FormatIndex() {
			int ret = engine.G();
			return ret; }

		/// <summary>
		/// Index-to-name table for seven formats, from 0 "AUTOMATIC" to 6 "JSON"; e.g. 3 gives
		/// "SEF", and any other index throws ClientException.
		/// </summary>
		public virtual string Format() {
		  try {
		    int _value = FormatIndex();
		    switch (_value) {
		      case 0: return "AUTOMATIC";
		      case 1: return "BINARY";
		      case 2: return "BIZ_TALK";
		      case 3: return "SEF";
		      case 4: return "BOTS";
		      case 5: return "ALTOVA";
		      case 6: return "JSON";
		      default:
		        throw new EdiException("The Enum value '" + _value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// No range check here; the index goes straight to P.
		/// </summary>
		public virtual void SetFormatIndex(int value) {
		  try {
		    engine.P(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Same case-insensitive lookup as SetScope, e.g. "biz_talk" maps to index 2.
		/// </summary>
		public virtual void SetFormat(string value) {
		  try {
		    if(value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }
		    switch(value.ToUpper()) {
		      case "AUTOMATIC":
		      {SetFormatIndex(0); break;}
		      case "BINARY":
		      {SetFormatIndex(1); break;}
		      case "BIZ_TALK":
		      {SetFormatIndex(2); break;}
		      case "SEF":
		      {SetFormatIndex(3); break;}
		      case "BOTS":
		      {SetFormatIndex(4); break;}
		      case "ALTOVA":
		      {SetFormatIndex(5); break;}
		      case "JSON":
		      {SetFormatIndex(6); break;}
		      default:
		        throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Element table
		/// <summary>
		/// Taken from the reader's current index; the element accessors below instead take i as an
		/// index into the reader's node list.
		/// </summary>
		public virtual int ElementCount() {
			int ret = engine.GetCurrentIndex();
			return ret; }

		/// <summary>
		/// Every element accessor fetches engine.GetNodeList()[i] again and casts it to
		/// FieldCursor, so an entry of another type raises InvalidCastException. Level comes from
		/// the cursor's item count.
		/// </summary>
		public virtual int GetElementLevel(
			int i
		) {
			int ret = ((FieldCursor)engine.GetNodeList()[i]).GetItemCount();
			return ret; }

		/// <summary>
		/// Reads the cursor's active index, the value that SetElementLevel writes.
		/// </summary>
		public virtual int GetElementSize(
			int i
		) {
			int ret = ((FieldCursor)engine.GetNodeList()[i]).GetActiveIndex();
			return ret; }

		/// <summary>
		/// Writes the active index, which GetElementSize reads back, not GetElementLevel.
		/// </summary>
		public virtual void SetElementLevel(int i, int value) {
		  try {
		    ((FieldCursor)engine.GetNodeList()[i]).SetActiveIndex(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Tag, name, value, namespace and prefix each read a different active field of the cursor:
		/// value, schema kind, schema name, number text and text.
		/// </summary>
		public virtual string GetElementTag(
			int i
		) {
			string ret = ((FieldCursor)engine.GetNodeList()[i]).GetActiveValue();
			return ret; }

		public virtual string GetElementName(
			int i
		) {
			string ret = ((FieldCursor)engine.GetNodeList()[i]).GetActiveSchemaKind();
			return ret; }

		public virtual string GetElementValue(
			int i
		) {
			string ret = ((FieldCursor)engine.GetNodeList()[i]).GetActiveSchemaName();
			return ret; }

		public virtual string GetElementNamespace(
			int i
		) {
			string ret = ((FieldCursor)engine.GetNodeList()[i]).GetActiveNumberText();
			return ret; }

		public virtual string GetElementPrefix(
			int i
		) {
			string ret = ((FieldCursor)engine.GetNodeList()[i]).GetActiveText();
			return ret; }

		/// <summary>
		/// Type reads the cursor's kind name, and Text reads its effective text.
		/// </summary>
		public virtual string GetElementType(
			int i
		) {
			string ret = ((FieldCursor)engine.GetNodeList()[i]).GetKindName();
			return ret; }

		public virtual string GetElementText(
			int i
		) {
			string ret = ((FieldCursor)engine.GetNodeList()[i]).GetEffectiveText();
			return ret; }

		/// <summary>
		/// Depth reads the cursor's count of extra repeats.
		/// </summary>
		public virtual int GetElementDepth(
			int i
		) {
			int ret = ((FieldCursor)engine.GetNodeList()[i]).GetExtraRepeats();
			return ret; }

		/// <summary>
		/// Reads the repeat index, which SetElementIndex writes, so this pair works on the same
		/// cursor field.
		/// </summary>
		public virtual int GetElementIndex(
			int i
		) {
			int ret = ((FieldCursor)engine.GetNodeList()[i]).GetRepeatIndex();
			return ret; }

		public virtual void SetElementIndex(int i, int value) {
		  try {
		    ((FieldCursor)engine.GetNodeList()[i]).SetRepeatIndex(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Code and description come from the cursor's schema kind and schema name, not from the
		/// active ones that GetElementName and GetElementValue read.
		/// </summary>
		public virtual string GetElementCode(
			int i
		) {
			string ret = ((FieldCursor)engine.GetNodeList()[i]).GetSchemaKind();
			return ret; }

		public virtual string GetElementDescription(
			int i
		) {
			string ret = ((FieldCursor)engine.GetNodeList()[i]).GetSchemaName();
			return ret; }

		/// <summary>
		/// Note reads the cursor's current text.
		/// </summary>
		public virtual string GetElementNote(
			int i
		) {
			string ret = ((FieldCursor)engine.GetNodeList()[i]).GetCurrentText();
			return ret; }
		#endregion

		#region Position properties
		/// <summary>
		/// Returns the reader's current path; SetTitle changes it through ValidateXPath, the call
		/// the constructor makes with an empty path.
		/// </summary>
		public virtual string Title() {
			string ret = engine.GetCurrentPath();
			return ret; }

		/// <summary>
		/// An EdiException from ValidateXPath reaches the caller as ClientException.
		/// </summary>
		public virtual void SetTitle(string value) {
		  try {
		    engine.ValidateXPath(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Segment id, element count and code all describe the reader's current position.
		/// </summary>
		public virtual string Description() {
			string ret = engine.GetCurrentSegmentId();
			return ret; }

		public virtual int Length() {
			int ret = engine.GetElementCount();
			return ret; }

		/// <summary>
		/// Feeds Kind, which names twelve codes from 0 "NONE" to 11 "INTERCHANGE_FOOTER".
		/// </summary>
		public virtual int KindIndex() {
			int ret = engine.GetCurrentCode();
			return ret; }

		/// <summary>
		/// Example: code 8 gives "TRANSACTION_LOOP"; a code below 0 or above 11 throws
		/// ClientException.
		/// </summary>
		public virtual string Kind() {
		  try {
		    int _value = KindIndex();
		    switch (_value) {
		      case 0: return "NONE";
		      case 1: return "INTERCHANGE";
		      case 2: return "FUNCTIONAL_GROUP";
		      case 3: return "TRANSACTION";
		      case 4: return "INTERCHANGE_HEADER";
		      case 5: return "FUNCTIONAL_GROUP_HEADER";
		      case 6: return "TRANSACTION_HEADER";
		      case 7: return "TRANSACTION_SEGMENT";
		      case 8: return "TRANSACTION_LOOP";
		      case 9: return "TRANSACTION_FOOTER";
		      case 10: return "FUNCTIONAL_GROUP_FOOTER";
		      case 11: return "INTERCHANGE_FOOTER";
		      default:
		        throw new EdiException("The Enum value '" + _value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Author reads the current value text, and Contact reads the current value.
		/// </summary>
		public virtual string Author() {
			string ret = engine.GetCurrentValueText();
			return ret; }

		public virtual string Contact() {
			string ret = engine.GetCurrentValue();
			return ret; }
		#endregion

		#region Generic methods
		/// <summary>
		/// Passes both strings to the reader's ui unchanged.
		/// </summary>
		public virtual void SetMetadata(string propertyName, string propertyValue) {
		  try {
		    engine.ui(propertyName, propertyValue);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Generic lookup by property name through ddB; XmlDocument calls the same member on its
		/// engine.
		/// </summary>
		public virtual string LookupValue(string propertyName) {
		  try {
		    return engine.ddB(propertyName);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Returns what the reader's Mj produces.
		/// </summary>
		public virtual string Contents() {
		  try {
		    return engine.Mj();
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Returns the reader's ToXml result.
		/// </summary>
		public virtual string NextToken() {
		  try {
		    return engine.ToXml();
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Runs the reader's ValidateCompletion; the reader's own Reset is reached through Commit.
		/// </summary>
		public virtual void Reset() {
		  try {
		    engine.ValidateCompletion();
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Returns the result of the reader's NotSupported call, with EdiException wrapped like the
		/// other actions.
		/// </summary>
		public virtual string Advance() {
		  try {
		    return engine.NotSupported();
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Contains uses HasNode while Exists uses CanSelectPath; both pass the path as given.
		/// </summary>
		public virtual bool Contains(string path) {
		  try {
		    return engine.HasNode(path);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Hands the text to dSB; LoadFrom does the same for a stream through dSN.
		/// </summary>
		public virtual void Load(string text) {
		  try {
		    engine.dSB(text);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// The Stream is cast to NativeStream before it reaches the reader.
		/// </summary>
		public virtual void LoadFrom(System.IO.Stream stream) {
		  try {
		    engine.dSN((NativeStream) stream);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Clear runs the reader's ParseCurrentInput.
		/// </summary>
		public virtual void Clear() {
		  try {
		    engine.ParseCurrentInput();
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void Commit() {
		  try {
		    engine.Reset();
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// SaveTo passes the stream to SetInputStream.
		/// </summary>
		public virtual void SaveTo(System.IO.Stream stream) {
		  try {
		    engine.SetInputStream((NativeStream) stream);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual bool Exists(string path) {
		  try {
		    return engine.CanSelectPath(path);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Events

		/// <summary>
		/// Event callbacks: each forwards its arguments in order to one strategy member and returns
		/// quietly when no strategy was given.
		/// </summary>
		public virtual void NotifyStartElement(string name, string path, int level, string text) {
      if (strategy != null) {
		    strategy.A(name, path, level, text);
      }
		}

		public virtual void NotifyCharacters(string name, string path, string text) {
      if (strategy != null) {
		    strategy.C(name, path, text);
      }
		}

		public virtual void NotifyDocumentEnd() {
      if (strategy != null) {
		    strategy.x();
      }
		}

		public virtual void NotifyEndElement(string name, string path, int level, string text) {
      if (strategy != null) {
		    strategy.T(name, path, level, text);
      }
		}

		/// <summary>
		/// NotifyIndexedValue and NotifyCharacters both call C and differ only in the parameter
		/// lists they pass; NotifyValue and NotifyFieldValue share e the same way.
		/// </summary>
		public virtual void NotifyIndexedValue(int index, string value) {
      if (strategy != null) {
		    strategy.C(index, value);
      }
		}

		public virtual void NotifyValue(string name, string value) {
      if (strategy != null) {
		    strategy.e(name, value);
      }
		}

		public virtual void NotifyComment(string first, string second, string third, string fourth) {
      if (strategy != null) {
		    strategy.o(first, second, third, fourth);
      }
		}

		public virtual void NotifyFieldValue(string first, string second, string third) {
      if (strategy != null) {
		    strategy.e(first, second, third);
      }
		}

		public virtual void NotifyFieldSet(string first, string second, string third) {
      if (strategy != null) {
		    strategy.b(first, second, third);
      }
		}

		/// <summary>
		/// NotifyFieldEnd and NotifyElement likewise share k by overloading.
		/// </summary>
		public virtual void NotifyFieldEnd(string name) {
      if (strategy != null) {
		    strategy.k(name);
      }
		}

		public virtual void NotifyProcessing(string first, string second, string third, string fourth) {
      if (strategy != null) {
		    strategy.J(first, second, third, fourth);
      }
		}

		public virtual void NotifyElement(int code, string name, int index, string path, string value, string kind, string text, int level) {
      if (strategy != null) {
		    strategy.k(code, name, index, path, value, kind, text, level);
      }
		}
		#endregion

	}

	/// <summary>
	/// Wraps an XmlCore and exposes output settings such as prefix, namespace, format, encoding,
	/// indentation and line ending, plus load, save and write actions.
	/// </summary>
	class XmlDocument : DocumentBaseEx, IOutputSettings, IDisposable {
    public XmlDocument() : this(null) { }
		public XmlDocument(IXmlEvents strategy) : this(strategy, null) {}

		/// <summary>
		/// Owned engine; it is null after Dispose or when XmlCore's constructor threw.
		/// </summary>
		private XmlCore engine = null;
		private IXmlEvents strategy = null;

		/// <summary>
		/// Starting state is indentation off through iV, serialization index 0 through the base P,
		/// and trailer off through iU, the calls that SetIndented(false), SetSerializationIndex(0)
		/// and SetHasTrailer(false) make. An EdiException during setup is swallowed as in
		/// EdiDocument3.
		/// </summary>
		public XmlDocument(IXmlEvents strategy, object entity) {
			this.strategy = strategy;
			try {
				engine = new XmlCore(this, entity == null ? this : entity);
				engine.iV(false);
				((EdiEngineBase)engine).P(0);
				engine.iU(false);
			}
			catch (EdiException) { }
		}

    /// <summary>
    /// A second call does nothing because the field is cleared.
    /// </summary>
    public void Dispose() {
      if (engine != null) {
        engine.Dispose();
        engine = null;
      }
    }

		#region Prefix property
		/// <summary>
		/// Prefix reads c and SetPrefix writes V; Namespace pairs b with U in the same way.
		/// </summary>
		public virtual string Prefix() {
			string ret = engine.c();
			return ret; }

		public virtual void SetPrefix(string value) {
		  try {
		    engine.V(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Namespace property
		public virtual string Namespace() {
			string ret = engine.b();
			return ret; }

		public virtual void SetNamespace(string value) {
		  try {
		    engine.U(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Format property
		/// <summary>
		/// Format reads A and writes P on XmlCore, while Mode uses t and M; both map 0 "XML", 1
		/// "JSON" and 2 "EDIFACT" but go through different engine members.
		/// </summary>
		public virtual int FormatIndex() {
			int ret = engine.A();
			return ret; }

		public virtual string Format() {
		  try {
		    int _value = FormatIndex();
		    switch (_value) {
		      case 0: return "XML";
		      case 1: return "JSON";
		      case 2: return "EDIFACT";
		      default:
		        throw new EdiException("The Enum value '" + _value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// The index goes to P unchecked.
		/// </summary>
		public virtual void SetFormatIndex(int value) {
		  try {
		    engine.P(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Case-insensitive: "json" sets index 1, and null or any other name throws
		/// ClientException.
		/// </summary>
		public virtual void SetFormat(string value) {
		  try {
		    if(value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }
		    switch(value.ToUpper()) {
		      case "XML":
		      {SetFormatIndex(0); break;}
		      case "JSON":
		      {SetFormatIndex(1); break;}
		      case "EDIFACT":
		      {SetFormatIndex(2); break;}
		      default:
		        throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Encoding property
		/// <summary>
		/// Encoding and Version are free strings that pass through s/r and L/G with no checks here.
		/// </summary>
		public virtual string Encoding() {
			string ret = engine.s();
			return ret; }

		public virtual void SetEncoding(string value) {
		  try {
		    engine.r(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Version property
		public virtual string Version() {
			string ret = engine.L();
			return ret; }

		public virtual void SetVersion(string value) {
		  try {
		    engine.G(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Mode property
		public virtual int ModeIndex() {
			int ret = engine.t();
			return ret; }

		public virtual string Mode() {
		  try {
		    int _value = ModeIndex();
		    switch (_value) {
		      case 0: return "XML";
		      case 1: return "JSON";
		      case 2: return "EDIFACT";
		      default:
		        throw new EdiException("The Enum value '" + _value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void SetModeIndex(int value) {
		  try {
		    engine.M(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void SetMode(string value) {
		  try {
		    if(value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }
		    switch(value.ToUpper()) {
		      case "XML":
		      {SetModeIndex(0); break;}
		      case "JSON":
		      {SetModeIndex(1); break;}
		      case "EDIFACT":
		      {SetModeIndex(2); break;}
		      default:
		        throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Indented property
		/// <summary>
		/// XmlCore's own parameterless G returns this bool, which is why SerializationIndex casts
		/// to EdiEngineBase to reach the int-returning G.
		/// </summary>
		public virtual bool Indented() {
			bool ret = engine.G();
			return ret; }

		public virtual void SetIndented(bool value) {
		  try {
		    engine.iV(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Marker property
		public virtual string Marker() {
			string ret = engine.M();
			return ret; }

		public virtual void SetMarker(string value) {
		  try {
		    engine.q(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Width and Limit properties
		/// <summary>
		/// Width has no setter here; Limit is read with D and set with s.
		/// </summary>
		public virtual int Width() {
			int ret = engine.U();
			return ret; }

		public virtual int Limit() {
			int ret = engine.D();
			return ret; }

		public virtual void SetLimit(int value) {
		  try {
		    engine.s(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Serialization property
		public virtual int SerializationIndex() {
			int ret = ((EdiEngineBase)engine).G();
			return ret; }

		/// <summary>
		/// Same seven-name table as EdiDocument3.Format, read through EdiEngineBase's G and written
		/// through its P, e.g. 4 gives "BOTS".
		/// </summary>
		public virtual string Serialization() {
		  try {
		    int _value = SerializationIndex();
		    switch (_value) {
		      case 0: return "AUTOMATIC";
		      case 1: return "BINARY";
		      case 2: return "BIZ_TALK";
		      case 3: return "SEF";
		      case 4: return "BOTS";
		      case 5: return "ALTOVA";
		      case 6: return "JSON";
		      default:
		        throw new EdiException("The Enum value '" + _value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void SetSerializationIndex(int value) {
		  try {
		    ((EdiEngineBase)engine).P(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void SetSerialization(string value) {
		  try {
		    if(value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }
		    switch(value.ToUpper()) {
		      case "AUTOMATIC":
		      {SetSerializationIndex(0); break;}
		      case "BINARY":
		      {SetSerializationIndex(1); break;}
		      case "BIZ_TALK":
		      {SetSerializationIndex(2); break;}
		      case "SEF":
		      {SetSerializationIndex(3); break;}
		      case "BOTS":
		      {SetSerializationIndex(4); break;}
		      case "ALTOVA":
		      {SetSerializationIndex(5); break;}
		      case "JSON":
		      {SetSerializationIndex(6); break;}
		      default:
		        throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region LineEnding property
		/// <summary>
		/// LineEnding maps 0 "NONE", 1 "CR", 2 "LF" and 3 "CRLF"; the index is read with Yc and
		/// written with ir.
		/// </summary>
		public virtual int LineEndingIndex() {
			int ret = engine.Yc();
			return ret; }

		public virtual string LineEnding() {
		  try {
		    int _value = LineEndingIndex();
		    switch (_value) {
		      case 0: return "NONE";
		      case 1: return "CR";
		      case 2: return "LF";
		      case 3: return "CRLF";
		      default:
		        throw new EdiException("The Enum value '" + _value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void SetLineEndingIndex(int value) {
		  try {
		    engine.ir(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// "crlf" selects 3, while "CR LF" or null throws ClientException.
		/// </summary>
		public virtual void SetLineEnding(string value) {
		  try {
		    if(value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }
		    switch(value.ToUpper()) {
		      case "NONE":
		      {SetLineEndingIndex(0); break;}
		      case "CR":
		      {SetLineEndingIndex(1); break;}
		      case "LF":
		      {SetLineEndingIndex(2); break;}
		      case "CRLF":
		      {SetLineEndingIndex(3); break;}
		      default:
		        throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region HasTrailer property
		/// <summary>
		/// Reads Yn; SetHasTrailer writes through iU, which the constructor calls with false.
		/// </summary>
		public virtual bool HasTrailer() {
			bool ret = engine.Yn();
			return ret; }

		public virtual void SetHasTrailer(bool value) {
		  try {
		    engine.iU(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region General methods
		/// <summary>
		/// SetTag, SetHeader, SetFooter and SetSeparator pass a string to iy, ib, iO and iP; Footer
		/// reads the footer back with YL.
		/// </summary>
		public virtual void SetTag(string value) {
		  try {
		    engine.iy(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual string LookupValue(string propertyName) {
		  try {
		    return engine.ddB(propertyName);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual string Contents() {
		  try {
		    return engine.Mj();
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void SetHeader(string value) {
		  try {
		    engine.ib(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual string Footer() {
		  try {
		    return engine.YL();
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void SetFooter(string value) {
		  try {
		    engine.iO(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void Load(string text) {
		  try {
		    engine.dSB(text);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void LoadFrom(System.IO.Stream stream) {
		  try {
		    engine.dSN((NativeStream) stream);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		/// <summary>
		/// Calls dhx, a different member from the ValidateCompletion that EdiDocument3.Reset uses.
		/// </summary>
		public virtual void Reset() {
		  try {
		    engine.dhx();
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void SetSeparator(string value) {
		  try {
		    engine.iP(value);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void SaveTo(System.IO.Stream stream) {
		  try {
		    engine.iM((NativeStream) stream);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void WriteTo(System.IO.Stream stream) {
		  try {
		    engine.@is((NativeStream) stream);
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}

		public virtual void Flush() {
		  try {
		    engine.Ys();
		  } catch (EdiException e) {
		    throw new ClientException(e);
		  }
		}
		#endregion

		#region Events

		/// <summary>
		/// Same forwarding as in EdiDocument3, written through the flag _ret, which is true when no
		/// strategy is set and then skips the call.
		/// </summary>
		public virtual void NotifyOpen(string name, string path, int level, string text) {
      bool _ret = strategy == null;
      if (!_ret) {
				strategy.p(name, path, level, text);
      }
		}

		public virtual void NotifyAttribute(string first, string second, string third) {
      bool _ret = strategy == null;
      if (!_ret) {
				strategy.e(first, second, third);
      }
		}

		/// <summary>
		/// Takes no arguments and calls the parameterless p, an overload of the p that NotifyOpen
		/// uses.
		/// </summary>
		public virtual void NotifyClose() {
      bool _ret = strategy == null;
      if (!_ret) {
        strategy.p();
      }
		}

		public virtual void NotifyText(string name, string path, int level, string text) {
      bool _ret = strategy == null;
      if (!_ret) {
		    strategy.x(name, path, level, text);
      }
		}

		public virtual void NotifyIndexedValue(int index, string value) {
      bool _ret = strategy == null;
      if (!_ret) {
        strategy.E(index, value);
      }
		}

		public virtual void NotifyValue(string name, string value) {
      bool _ret = strategy == null;
      if (!_ret) {
        strategy.a(name, value);
      }
		}

		public virtual void NotifyComment(string first, string second, string third, string fourth) {
      bool _ret = strategy == null;
      if (!_ret) {
        strategy.G(first, second, third, fourth);
      }
		}

		public virtual void NotifyFieldValue(string first, string second, string third) {
      bool _ret = strategy == null;
      if (!_ret) {
        strategy.b(first, second, third);
      }
		}

		public virtual void NotifyFieldSet(string first, string second, string third) {
      bool _ret = strategy == null;
      if (!_ret) {
		    strategy.k(first, second, third);
      }
		}

		/// <summary>
		/// Calls the one-argument e, while NotifyAttribute uses the three-argument e.
		/// </summary>
		public virtual void NotifyFieldEnd(string name) {
      bool _ret = strategy == null;
      if (!_ret) {
		    strategy.e(name);
      }
		}

		public virtual void NotifyProcessing(string first, string second, string third, string fourth) {
      bool _ret = strategy == null;
      if (!_ret) {
		    strategy.r(first, second, third, fourth);
      }
		}

		/// <summary>
		/// Forwards all eight arguments to j in the same order.
		/// </summary>
		public virtual void NotifyElement(int code, string name, int index, string path, string value, string kind, string text, int level) {
      bool _ret = strategy == null;
      if (!_ret) {
		    strategy.j(code, name, index, path, value, kind, text, level);
      }
		}
		#endregion

	}


}
