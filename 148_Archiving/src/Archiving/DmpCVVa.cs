/*
 * Groups text and position values into plain mutable holder objects. Each keeps its text in
 * private TextBuffer fields and exposes paired Get/Set methods that pass values straight to or
 * from those buffers. Every class with a Reset method calls it from its constructor, so a new
 * instance and a reset one start from the same values. TextPair and TextSlots have no Reset and
 * start with freshly constructed buffers. Every class implements ICloneable through
 * MemberwiseClone: a clone copies numeric and flag fields but refers to the same TextBuffer
 * objects as its source.
 */
using System;
namespace Archiving {
/// <summary>
/// Carries a revision number, a depth and seven text values. Reset returns the revision and depth
/// to 0 and calls D on every buffer, and the constructor relies on Reset rather than on field
/// defaults.
/// </summary>
internal sealed class ExportState : ICloneable {
   private long m_revision;
   private int  m_depth;
   /// <summary>
   /// The buffers are created once with the object and kept for its lifetime: Set methods hand
   /// values to them through dRo instead of replacing them, and Reset calls D on them.
   /// </summary>
   private TextBuffer  m_nameText        = new TextBuffer();
   private TextBuffer  m_valueText       = new TextBuffer();
   private TextBuffer  m_typeText        = new TextBuffer();
   private TextBuffer  m_prefixText      = new TextBuffer();
   private TextBuffer  m_namespaceText   = new TextBuffer();
   private TextBuffer  m_localText       = new TextBuffer();
   private TextBuffer  m_baseUriText     = new TextBuffer();

   public ExportState() {
      this.Reset();
   }
   public void Reset() {
      m_revision = 0L;
      m_depth = 0;
      m_nameText.D();
      m_valueText.D();
      m_typeText.D();
      m_prefixText.D();
      m_namespaceText.D();
      m_localText.D();
      m_baseUriText.D();
   }
   public string GetNameText() {
      // The getter reads through y on every call rather than caching a string, so it returns
      // whatever the buffer yields at that moment.
      string v = m_nameText.y();
      return v;
   }
   public void SetNameText(string v) {
      m_nameText.dRo(v);
   }
   public string GetValueText() {
      string v = m_valueText.y();
      return v;
   }
   public void SetValueText(string v) {
      m_valueText.dRo(v);
   }
   public string GetTypeText() {
      string v = m_typeText.y();
      return v;
   }
   public void SetTypeText(string v) {
      m_typeText.dRo(v);
   }
   public string GetPrefixText() {
      string v = m_prefixText.y();
      return v;
   }
   public void SetPrefixText(string v) {
      m_prefixText.dRo(v);
   }
   public string GetNamespaceText() {
      string v = m_namespaceText.y();
      return v;
   }
   public void SetNamespaceText(string v) {
      m_namespaceText.dRo(v);
   }
   public string GetLocalText() {
      string v = m_localText.y();
      return v;
   }
   public void SetLocalText(string v) {
      m_localText.dRo(v);
   }
   public string GetBaseUriText() {
      string v = m_baseUriText.y();
      return v;
   }
   public void SetBaseUriText(string v) {
      m_baseUriText.dRo(v);
   }
   public long GetRevision() {
      long v = m_revision;
      return v;
   }
   public void SetRevision(long v) {
      m_revision = v;
   }
   public int GetDepth() {
      int v = m_depth;
      return v;
   }
   public void SetDepth(int v) {
      m_depth = v;
   }
   /// <summary>
   /// MemberwiseClone copies m_revision and m_depth by value but copies only the references to the
   /// seven buffers, so the clone and this object hold the same buffers and a later SetNameText on
   /// either one reaches a buffer the other also holds.
   /// </summary>
   public object Clone() {
      object val = this.MemberwiseClone();
      return val;
   }
} // ExportState.
/// <summary>
/// Keeps an index, a position and three text values. Reset sets the index and position to 0 and
/// calls D on each of the three buffers.
/// </summary>
internal sealed class ElementState : ICloneable {
   private int  m_index;
   private int  m_position;
   private TextBuffer  m_keyText = new TextBuffer();
   private TextBuffer  m_valueText = new TextBuffer();
   private TextBuffer  m_tagText = new TextBuffer();

   public ElementState() {
      this.Reset();
   }
   public void Reset() {
      m_index = 0;
      m_position = 0;
      m_keyText.D();
      m_valueText.D();
      m_tagText.D();
   }
   public string GetKeyText() {
      string v = m_keyText.y();
      return v;
   }
   public void SetKeyText(string v) {
      m_keyText.dRo(v);
   }
   public string GetValueText() {
      string v = m_valueText.y();
      return v;
   }
   public void SetValueText(string v) {
      m_valueText.dRo(v);
   }
   public string GetTagText() {
      string v = m_tagText.y();
      return v;
   }
   public void SetTagText(string v) {
      m_tagText.dRo(v);
   }
   public int GetIndex() {
      int v = m_index;
      return v;
   }
   public void SetIndex(int v) {
      m_index = v;
   }
   public int GetPosition() {
      int v = m_position;
      return v;
   }
   public void SetPosition(int v) {
      m_position = v;
   }
   /// <summary>
   /// The clone gets its own index and position but shares the key, value and tag buffers with this
   /// object.
   /// </summary>
   public object Clone() {
      object val = this.MemberwiseClone();
      return val;
   }
} // ElementState.
/// <summary>
/// Has no Reset and nothing here calls D, so its two buffers are set up only by their field
/// initializers.
/// </summary>
internal sealed class TextPair : ICloneable {
   private TextBuffer  m_leftText  = new TextBuffer();
   private TextBuffer  m_rightText = new TextBuffer();

   public TextPair() {
   }
   public string GetLeftText() {
      string v = m_leftText.y();
      return v;
   }
   public void SetLeftText(string v) {
      m_leftText.dRo(v);
   }
   public string GetRightText() {
      string v = m_rightText.y();
      return v;
   }
   public void SetRightText(string v) {
      m_rightText.dRo(v);
   }
   /// <summary>
   /// The clone refers to the same left and right buffers as this object.
   /// </summary>
   public object Clone() {
      object val = this.MemberwiseClone();
      return val;
   }
} // TextPair.
/// <summary>
/// The only class here with no text. Reset leaves it inactive with start and end both at 0, and the
/// setters store values as given, without comparing start to end.
/// </summary>
internal sealed class RangeState : ICloneable {
   private bool  m_active;
   private long  m_start;
   private long  m_end;

   public RangeState() {
      this.Reset();
   }
   public void Reset() {
      m_active = false;
      m_start = 0L;
      m_end = 0L;
   }
   public bool IsActive() {
      bool v = m_active;
      return v;
   }
   public void SetActive(bool v) {
      m_active = v;
   }
   public long GetStart() {
      long v = m_start;
      return v;
   }
   public void SetStart(long v) {
      m_start = v;
   }
   public long GetEnd() {
      long v = m_end;
      return v;
   }
   public void SetEnd(long v) {
      m_end = v;
   }
   /// <summary>
   /// Here the clone is fully independent, because all three fields are value types.
   /// </summary>
   public object Clone() {
      object val = this.MemberwiseClone();
      return val;
   }
} // RangeState.
/// <summary>
/// Unlike ExportState's zero defaults, Reset puts both positions at -1, so a new or reset instance
/// holds -1 rather than 0 in each.
/// </summary>
internal sealed class PositionState : ICloneable {
   private TextBuffer  m_pathText           = new TextBuffer();
   private TextBuffer  m_queryText          = new TextBuffer();
   private TextBuffer  m_filterText         = new TextBuffer();
   private TextBuffer  m_sortText           = new TextBuffer();
   private TextBuffer  m_groupText          = new TextBuffer();
   private TextBuffer  m_selectText         = new TextBuffer();
   private long m_startPosition;
   private long m_endPosition;
   public PositionState() {
      this.Reset();
   }
   public void Reset() {
      m_startPosition = -1L;
      m_endPosition = -1L;
      m_pathText.D();
      m_queryText.D();
      m_filterText.D();
      m_sortText.D();
      m_groupText.D();
      m_selectText.D();
   }
   public string GetPathText() {
      string v = m_pathText.y();
      return v;
   }
   public void SetPathText(string v) {
      m_pathText.dRo(v);
   }
   public string GetQueryText() {
      string v = m_queryText.y();
      return v;
   }
   public void SetQueryText(string v) {
      m_queryText.dRo(v);
   }
   public void SetFilterText(string v) {
      m_filterText.dRo(v);
   }
   public string GetSortText() {
      string v = m_sortText.y();
      return v;
   }
   public void SetSortText(string v) {
      m_sortText.dRo(v);
   }
   public void SetGroupText(string v) {
      m_groupText.dRo(v);
   }
   public void SetSelectText(string v) {
      m_selectText.dRo(v);
   }
   public void SetStartPosition(long v) {
      this.m_startPosition = v;
   }
   public void SetEndPosition(long v) {
      m_endPosition = v;
   }
   /// <summary>
   /// The clone copies the two positions but shares all six text buffers with this object.
   /// </summary>
   public object Clone() {
      object val = this.MemberwiseClone();
      return val;
   }
} // PositionState.
/// <summary>
/// Reset sets the single start position to -1 and calls D on the path, query and sort buffers.
/// </summary>
internal sealed class SpanState : ICloneable {
   private TextBuffer  m_pathText    = new TextBuffer();
   private TextBuffer  m_queryText   = new TextBuffer();
   private TextBuffer  m_sortText    = new TextBuffer();
   private long m_startPosition;
   public SpanState() {
      this.Reset();
   }
   public void Reset() {
      m_startPosition = -1L;
      m_pathText.D();
      m_queryText.D();
      m_sortText.D();
   }
   public string GetPathText() {
      string v = m_pathText.y();
      return v;
   }
   public void SetPathText(string v) {
      m_pathText.dRo(v);
   }
   public string GetQueryText() {
      string v = m_queryText.y();
      return v;
   }
   public void SetQueryText(string v) {
      m_queryText.dRo(v);
   }
   public string GetSortText() {
      string v = m_sortText.y();
      return v;
   }
   public void SetSortText(string v) {
      m_sortText.dRo(v);
   }
   public long GetStartPosition() {
      long v = m_startPosition;
      return v;
   }
   public void SetStartPosition(long v) {
      m_startPosition = v;
   }
   /// <summary>
   /// The clone copies m_startPosition and shares the three buffers.
   /// </summary>
   public object Clone() {
      object val = this.MemberwiseClone();
      return val;
   }
} // SpanState.
/// <summary>
/// Reset puts the begin and end positions at -1 but the offset at 0, so right after a reset
/// GetOffset returns 0 while GetBeginPosition and GetEndPosition return -1.
/// </summary>
internal sealed class CursorState : ICloneable {
   private TextBuffer m_keyText       = new TextBuffer();
   private TextBuffer m_valueText     = new TextBuffer();
   private TextBuffer m_prefixText    = new TextBuffer();
   private TextBuffer m_namespaceText = new TextBuffer();
   private long m_beginPosition;
   private long m_endPosition;
   private TextBuffer m_localText     = new TextBuffer();
   private TextBuffer m_typeText      = new TextBuffer();
   /// <summary>
   /// This buffer is separate from m_valueText: GetTextValue and GetValueText read different
   /// buffers, and setting one goes through dRo on its own buffer only.
   /// </summary>
   private TextBuffer m_textValue     = new TextBuffer();
   private long m_offset;

   public CursorState() {
      this.Reset();
   }
   public void Reset() {
      m_beginPosition = -1L;
      m_endPosition = -1L;
      m_offset = 0L;
      m_keyText.D();
      m_valueText.D();
      m_prefixText.D();
      m_namespaceText.D();
      m_localText.D();
      m_typeText.D();
      m_textValue.D();
   }
   public string GetKeyText() {
      string v = m_keyText.y();
      return v;
   }
   public void SetKeyText(string val) {
      m_keyText.dRo(val);
   }
   public string GetValueText() {
      string v = m_valueText.y();
      return v;
   }
   public void SetValueText(string val) {
      m_valueText.dRo(val);
   }
   public long GetBeginPosition() {
      long v = m_beginPosition;
      return v;
   }
   public void SetBeginPosition(long v) {
      m_beginPosition = v;
   }
   public string GetPrefixText() {
      string v = m_prefixText.y();
      return v;
   }
   public void SetPrefixText(string val) {
      m_prefixText.dRo(val);
   }
   public string GetNamespaceText() {
      string v = m_namespaceText.y();
      return v;
   }
   public void SetNamespaceText(string val) {
      m_namespaceText.dRo(val);
   }
   public long GetEndPosition() {
      long v = m_endPosition;
      return v;
   }
   public void SetEndPosition(long v) {
      m_endPosition = v;
   }
   public void SetLocalText(string val) {
      m_localText.dRo(val);
   }
   public string GetTypeText() {
      string v = m_typeText.y();
      return v;
   }
   public void SetTypeText(string val) {
      m_typeText.dRo(val);
   }
   public string GetTextValue() {
      string v = m_textValue.y();
      return v;
   }
   public void SetTextValue(string val) {
      m_textValue.dRo(val);
   }
   public long GetOffset() {
      long v = m_offset;
      return v;
   }
   public void SetOffset(long v) {
      m_offset = v;
   }
   /// <summary>
   /// The clone copies the three long fields but shares all seven text buffers.
   /// </summary>
   public object Clone() {
      object val = this.MemberwiseClone();
      return val;
   }
} // CursorState.
/// <summary>
/// Same shape as TextPair: two buffers set up by field initializers and no Reset.
/// </summary>
internal sealed class TextSlots : ICloneable {
   private TextBuffer m_firstText = new TextBuffer();
   private TextBuffer m_secondText = new TextBuffer();

   public TextSlots() {
   }
   public string GetFirstText() {
      string v = m_firstText.y();
      return v;
   }
   public void SetFirstText(string val) {
      m_firstText.dRo(val);
   }
   public string GetSecondText() {
      string v = m_secondText.y();
      return v;
   }
   public void SetSecondText(string val) {
      m_secondText.dRo(val);
   }
   /// <summary>
   /// The clone refers to the same first and second buffers as this object.
   /// </summary>
   public object Clone() {
      object val = this.MemberwiseClone();
      return val;
   }
} // TextSlots.
/// <summary>
/// The start position and level reset to -1, but the last position resets to 0.
/// </summary>
internal sealed class ScopeState : ICloneable {
   private long m_startPosition;
   private int  m_level;
   private long m_lastPosition;
   private TextBuffer  m_primaryText    = new TextBuffer();
   private TextBuffer  m_secondaryText  = new TextBuffer();

   public ScopeState() {
      this.Reset();
   }
   public void Reset() {
      m_startPosition = -1L;
      m_level = -1;
      m_lastPosition = 0L;
      m_primaryText.D();
      m_secondaryText.D();
   }
   public long GetStartPosition() {
      long v = m_startPosition;
      return v;
   }
   public void SetStartPosition(long v) {
      m_startPosition = v;
   }
   public string GetPrimaryText() {
      string v = m_primaryText.y();
      return v;
   }
   public void SetPrimaryText(string v) {
      m_primaryText.dRo(v);
   }
   public int GetLevel() {
      int v = m_level;
      return v;
   }
   public void SetLevel(int v) {
      m_level = v;
   }
   public string GetSecondaryText() {
      string v = m_secondaryText.y();
      return v;
   }
   public void SetSecondaryText(string v) {
      m_secondaryText.dRo(v);
   }
   public long GetLastPosition() {
      long v = m_lastPosition;
      return v;
   }
   public void SetLastPosition(long v) {
      m_lastPosition = v;
   }
   /// <summary>
   /// The clone copies the level and both positions but shares the primary and secondary buffers.
   /// </summary>
   public object Clone() {
      object val = this.MemberwiseClone();
      return val;
   }
} // ScopeState.
} // namespace Archiving
