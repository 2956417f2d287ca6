/*
 * Holds the offset, size and index of one pack, set by ArchiveDatabaseReader.
 */
using System;

namespace DataProvider {

internal sealed class PackStream{
internal int Index=0;
internal long Offset=0L;
internal long Size=0L;
public PackStream(){
}
}
}
