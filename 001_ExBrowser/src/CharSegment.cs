/*
 * Holds a view over part of a char array as a buffer, a start offset and a length, without copying
 * the array. ToString builds a new string from just that range.
 */
namespace ExBrowser
{
    internal readonly struct CharSegment
    {
        private readonly char[] buffer;
        private readonly int offset;
        private readonly int length;
        public CharSegment(char[] buffer, int offset, int length)
        {
            this.buffer = buffer;
            this.offset = offset;
            this.length = length;
        }
        /// <summary>
        /// The index goes straight into the whole buffer and does not have the offset added to it.
        /// </summary>
        public char this[int index]
        {
            get
            {
                return this.buffer[index];
            }
        }
        public char[] GetBuffer()
        {
            return this.buffer;
        }
        public int GetOffset()
        {
            return this.offset;
        }
        public int GetLength()
        {
            return this.length;
        }
        /// <summary>
        /// For a buffer "abcdef" with offset 2 and length 3, this returns "cde".
        /// </summary>
        public override string ToString()
        {
            return new string(this.buffer, this.offset, this.length);
        }
    }
}
