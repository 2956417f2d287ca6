/*
 * Packs a record into bytes through PacketWriter in a fixed order: Version, FirstBlock's length
 * and bytes, Flags, then SecondBlock and ThirdBlock the same way. A null block and an empty block
 * both go out as length 0 with no bytes.
 */
using System;
namespace QueryEngine {
internal sealed class PackedRecord {
public byte[] FirstBlock;
public byte[] SecondBlock;
public byte[] ThirdBlock;
public int Version = 0;
public int Flags = 0;
public byte[] Pack() {
PacketWriter writer = new PacketWriter();writer.xu(Version);
int length = FirstBlock == null ?0 :FirstBlock.Length;
writer.xu(length);
if(length > 0)writer.g(FirstBlock);
writer.xu( this.Flags);
length = this.SecondBlock == null ?0 :this.SecondBlock.Length;
writer.xu(length);
if(length > 0)writer.g(this.SecondBlock);
length = this.ThirdBlock == null ?0 :this.ThirdBlock.Length;
writer.xu(length);
if(length > 0)writer.g(this.ThirdBlock);
byte[] result = writer.R();
return result;
}}}
