/*
 * Declares twelve visit steps. Eight take a SegmentInstance, two take a string, VisitPayloadEnd
 * takes nothing, and VisitPayloadSource takes an EdiEnvelopeBase with text.
 */
namespace QueryRewriting
{
	internal interface IPayloadVisitor
	{
		void VisitPayloadStart(SegmentInstance segment);

		void VisitPayloadItem(SegmentInstance segment);

		void VisitPayloadKey(SegmentInstance segment);

		void VisitPayloadValue(SegmentInstance segment);

		void VisitPayloadLabel(SegmentInstance segment);

		void VisitPayloadCode(SegmentInstance segment);

		void VisitPayloadName(string name);

		void VisitPayloadEnd();

		void VisitPayloadTag(SegmentInstance segment);

		void VisitPayloadText(string text);

		void VisitPayloadFrame(SegmentInstance segment);

		/// <summary>
		/// This is the only step that receives an EdiEnvelopeBase.
		/// </summary>
		void VisitPayloadSource(EdiEnvelopeBase envelope, string text);
	}
}
