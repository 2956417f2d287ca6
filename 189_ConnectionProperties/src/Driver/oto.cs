namespace Driver{internal sealed class IntPair{public int First;public int Second;}}
