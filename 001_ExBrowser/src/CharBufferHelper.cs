/*
 * Rents and returns char buffers through an optional IArrayPool<char>; with a null pool each
 * request allocates a new array of exactly minSize and nothing is ever returned.
 */
using Newtonsoft.Json;
internal static class CharBufferHelper
{
  public static char[] RentBuffer(IArrayPool<char> bufferPool, int minSize)
  {
    if (bufferPool == null)
      return new char[minSize];

    return bufferPool.Rent(minSize);
  }

  public static void ReturnBuffer(IArrayPool<char> bufferPool, char[] buffer)
  {
    if (bufferPool != null)
      bufferPool.Return(buffer);
  }

  /// <summary>
  /// The old buffer's contents are never copied into the new one, and with a null pool the old
  /// buffer is simply dropped.
  /// </summary>
  public static char[] ReturnAndRentBuffer(IArrayPool<char> bufferPool, int minSize, char[] initalContents)
  {
    if (bufferPool == null)
      return new char[minSize];

    if (initalContents != null)
      bufferPool.Return(initalContents);

    return bufferPool.Rent(minSize);
  }
}
