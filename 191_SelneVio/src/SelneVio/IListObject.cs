/*
 * Table-like object exposing its whole range and its data-body range.
 */
namespace SelneVio {
  internal interface IListObject {
    IRange DataBodyRange { get; set; }

    IRange Range { get; set; }
  }
}
