/*
 * Named reference: its name, comment, R1C1 text and target range.
 */
namespace SelneVio {
  internal interface IName {
    string Name { get; set; }

    string RefersToR1C1 { get; set; }

    string Comment { get; set; }

    IRange RefersToRange { get; set; }
  }
}
