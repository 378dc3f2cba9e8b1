using System;
using Newtonsoft.Json;

/// <summary>
/// Growable char buffer backed by arrays rented from a pool. Because it is a struct, copies share
/// the array but each has its own length, so pass it by ref when appending.
/// </summary>
internal struct CharBuffer {
	private char[] buffer;
	private int length;
	public CharBuffer(IArrayPool<char> a, int e) : this(CharBufferHelper.RentBuffer(a, e)) {
	}
	private CharBuffer(char[] a) {
		buffer = a;
		length = 0;
	}
	public int GetLength() {
		return length;
	}
	public void SetLength(int a) {
		length = a;
	}
	public bool IsReleased() {
		return buffer == null;
	}
	public void Append(IArrayPool<char> a, char e) {
		// Grows only when full. For example, with length 16 in a 16-char array, Grow asks the pool
		// for (16 + 1) * 2 = 34 chars.
		if (length == buffer.Length) {
			Grow(a, 1);
		}
		buffer[length++] = e;
	}
	public void Append(IArrayPool<char> a, char[] e, int start, int count) {
		// Grows when length + count reaches capacity. For example, length 10 and count 6 in a
		// 16-char array requests (10 + 6) * 2 = 32 chars before copying.
		if (length + count >= buffer.Length) {
			Grow(a, count);
		}
		Array.Copy(e, start, buffer, length, count);
		length += count;
	}
	/// <summary>
	/// The array goes back to the pool at most once, because buffer is nulled afterwards. A second
	/// call only resets length.
	/// </summary>
	public void Release(IArrayPool<char> a) {
		if (buffer != null) {
			CharBufferHelper.ReturnBuffer(a, buffer);
			buffer = null;
		}
		length = 0;
	}
	private void Grow(IArrayPool<char> a, int e) {
		// Only the first length chars are copied and the old array is returned to the pool. An
		// array obtained from GetChars before a grow no longer belongs to this buffer.
		char[] newBuffer = CharBufferHelper.RentBuffer(a, (length + e) * 2);
		if (buffer != null) {
			Array.Copy(buffer, newBuffer, length);
			CharBufferHelper.ReturnBuffer(a, buffer);
		}
		buffer = newBuffer;
	}
	public override String ToString() {
		return ToStringRange(0, length);
	}



	/// <summary>
	/// The second argument is a count, not an end index, as with new string(char[], int, int).
	/// </summary>
	public String ToStringRange(int a, int e) {
		return new string(buffer, a, e);
	}

	/// <summary>
	/// Returns the live array, which is usually longer than the content. Only the first GetLength()
	/// chars are meaningful.
	/// </summary>
	public char[] GetChars() {
		return buffer;
	}
}
