/*
 * Holds a single private static Random, created when the type initializes.
 */
using System;

namespace QueryEngine {
internal class RandomSource {
private static Random random = new Random();
}
}
