/*
 * A cyclic output buffer. Bytes are added with PutByte or copied from earlier output with
 * CopyBlock, and written to the stream when the buffer fills or Flush is called. _pos is the next
 * write index and _streamPos the first byte not yet written out. Create must run before Init.
 */
using System.IO;

namespace ixberia
{
    internal sealed class OutputWindow
    {
        private uint _pos;
        private uint _streamPos;
        private Stream _stream;

        public void Create(uint windowSize)
        {
            if (_windowSize != windowSize)
            {
                _buffer = new byte[windowSize];
            }
            _windowSize = windowSize;
            _pos = 0u;
            _streamPos = 0u;
        }

        public void Init(Stream stream, bool solid)
        {
            ReleaseStream();
            _stream = stream;
            // With solid true the buffer and positions are kept, so GetByte and CopyBlock can
            // still reach bytes written for the previous stream.
            if (!solid)
            {
                _streamPos = 0u;
                _pos = 0u;
                TrainSize = 0u;
            }
        }

        public void ReleaseStream()
        {
            Flush();
            _stream = null;
        }

        public void Flush()
        {
            uint size = _pos - _streamPos;
            if (size == 0u)
            {
                return;
            }
            _stream.Write(_buffer, (int)_streamPos, (int)size);
            // The write index wraps to 0 only after its bytes are written out, so no unwritten
            // byte is overwritten.
            if (_pos >= _windowSize)
            {
                _pos = 0u;
            }
            _streamPos = _pos;
        }

        public void CopyBlock(uint distance, uint len)
        {
            // Distance 0 means the last byte written. A negative result wraps the uint, and adding
            // _windowSize brings it back; for example, _pos 2, distance 4 and size 16 give 13.
            uint pos = _pos - distance - 1u;
            if (pos >= _windowSize)
            {
                pos += _windowSize;
            }
            // Copying one byte at a time lets distance be shorter than len; for example, distance
            // 0 with len 3 repeats the last byte three times.
            for (; len != 0u; len--)
            {
                if (pos >= _windowSize)
                {
                    pos = 0u;
                }
                _buffer[_pos++] = _buffer[pos++];
                if (_pos >= _windowSize)
                {
                    Flush();
                }
            }
        }

        public void PutByte(byte value)
        {
            _buffer[_pos++] = value;
            if (_pos >= _windowSize)
            {
                Flush();
            }
        }

        public byte GetByte(uint distance)
        {
            uint pos = _pos - distance - 1u;
            if (pos >= _windowSize)
            {
                pos += _windowSize;
            }
            return _buffer[pos];
        }

        private byte[] _buffer = null;
        private uint _windowSize = 0u;
        /// <summary>
        /// Reset only by a non-solid Init, and not otherwise used here.
        /// </summary>
        public uint TrainSize = 0u;
    }
}
