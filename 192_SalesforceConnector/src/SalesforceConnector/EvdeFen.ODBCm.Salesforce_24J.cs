/*
 * Stores two public integers, Start and End, which stay zero until set; nothing checks their
 * order.
 */
namespace SalesforceConnector
{
 internal sealed class Segment
 {
 public int Start;
 public int End;
 public Segment()
 {
 }
 }
}
