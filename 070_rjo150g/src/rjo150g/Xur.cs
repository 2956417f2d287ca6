/*
 * Reuses the modulus formatter Xum unchanged, inheriting its metadata and arithmetic.
 */
namespace rjo150g {
 internal class Xur : Xum {
 }
}
