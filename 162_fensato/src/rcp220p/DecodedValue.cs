namespace rcp220p {
  internal abstract class DecodedValue {
  }
}
