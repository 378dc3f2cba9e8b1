/*
 * Static helpers for collections and collection types. They check for null or empty collections,
 * append with or without de-duplication, and search linearly by predicate, comparer or reference.
 * Others reverse a list in place, use reflection to spot dictionary types and collection
 * constructors, and turn nested lists into a multidimensional array. ToMultiDimensionalArray
 * drives the private helpers: GetDimensions measures the nesting, then CopyToMultiDimensionalArray
 * visits every index tuple and reads each value through GetNestedValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

// ReSharper disable once CheckNamespace
internal static class ListHelper
{
    public static bool IsNullOrEmpty<T>(ICollection<T> collection)
    {
        return (collection == null || collection.Count == 0);
    }

    public static void AddRange<T>(this IList<T> initial, IEnumerable<T> collection)
    {
        // A null target throws, while a null source counts as nothing to add.
        if (initial == null)
        {
            throw new ArgumentNullException(ResourceStringLoader.ResolveString(2017576542));
        }
        if (collection == null)
        {
            return;
        }
        foreach (T t in collection)
        {
            initial.Add(t);
        }
    }

    public static bool IsDictionaryType(Type type)
    {
        ArgumentGuard.ThrowIfNull(type, ResourceStringLoader.ResolveString(2017512665));
        // Checks the non-generic IDictionary first, then the generic IDictionary and
        // IReadOnlyDictionary definitions through TypeHelper.
        if (typeof(IDictionary).IsAssignableFrom(type))
        {
            return true;
        }
        if (TypeHelper.ImplementsGenericDefinition(type, typeof(IDictionary<,>)))
        {
            return true;
        }
        if (TypeHelper.ImplementsGenericDefinition(type, typeof(IReadOnlyDictionary<,>)))
        {
            return true;
        }
        return false;
    }

    public static ConstructorInfo FindCollectionConstructor(Type type, Type itemType)
    {
        // Passes IList of the item type as the argument a matching constructor must accept.
        Type enumerableType = typeof(IList<>).MakeGenericType(itemType);

        return FindCollectionConstructor(type, itemType, enumerableType);
    }

    public static ConstructorInfo FindCollectionConstructor(Type type, Type itemType, Type enumerableType)
    {
        Type readOnlyCollectionType = typeof(IEnumerable<>).MakeGenericType(itemType);

        ConstructorInfo match = null;
        foreach (ConstructorInfo constructor in type.GetConstructors(BindingFlags.Public | BindingFlags.Instance))
        {
            IList<ParameterInfo> parameters = constructor.GetParameters();
            if (parameters.Count != 1)
            {
                continue;
            }

            Type parameterType = parameters[0].ParameterType;
            // A parameter of exactly IEnumerable of the item type wins at once; otherwise the
            // first single-parameter constructor that can take the enumerable type is kept. For
            // List<int>, List(int) is skipped and List(IEnumerable<int>) matches exactly. A null
            // result means no constructor fits.
            if (readOnlyCollectionType == parameterType)
            {
                match = constructor;
                break;
            }
            if (match == null && parameterType.IsAssignableFrom(enumerableType))
            {
                match = constructor;
            }
        }

        return match;
    }

    public static bool TryAddUnique<T>(this IList<T> list, T value)
    {
        return TryAddUnique(list, value, EqualityComparer<T>.Default);
    }

    public static bool TryAddUnique<T>(this IList<T> list, T value, IEqualityComparer<T> comparer)
    {
        // A linear scan, so each add costs time in proportion to the list length.
        if (ContainsWithComparer(list, value, comparer))
        {
            return false;
        }
        list.Add(value);
        return true;
    }

    public static bool ContainsWithComparer<TSource>(this IEnumerable<TSource> source, TSource value, IEqualityComparer<TSource> comparer)
    {
        // A null comparer falls back to the default equality for the element type.
        if (comparer == null)
        {
            comparer = EqualityComparer<TSource>.Default;
        }
        if (source == null)
        {
            throw new ArgumentNullException(ResourceStringLoader.ResolveString(2017576521));
        }
        foreach (TSource tSource in source)
        {
            if (comparer.Equals(tSource, value))
            {
                return true;
            }
        }
        return false;
    }

    public static bool AddAllUnique<T>(this IList<T> list, IEnumerable<T> values, IEqualityComparer<T> comparer)
    {
        // Every value not already present is still added. The result is false if any value was
        // skipped, including a repeat within values itself.
        bool flag = true;
        foreach (T value in values)
        {
            if (!TryAddUnique<T>(list, value, comparer))
            {
                flag = false;
            }
        }
        return flag;
    }

    public static int IndexOfMatch<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
    {
        // num counts the elements visited, so it is the zero-based position of the first match, or
        // -1 if none matches.
        int num = 0;
        foreach (T value in collection)
        {
            if (predicate(value))
            {
                return num;
            }
            num++;
        }
        return -1;
    }

    public static bool ContainsWithLegacyComparer<T>(this List<T> list, T value, IEqualityComparer comparer)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (comparer.Equals(value, list[i]))
            {
                return true;
            }
        }
        return false;
    }
    public static int IndexOfReference<T>(this List<T> list, T item)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Compares identity rather than Equals, so an equal but distinct object is not found.
            if (ReferenceEquals(item, list[i]))
            {
                return i;
            }
        }
        return -1;
    }

    public static void ReverseInPlace<T>(this List<T> list)
    {
        // Swaps from both ends toward the middle: with 5 items it swaps (0,4) and (1,3) and leaves
        // index 2 in place.
        for (int i = 0, j = list.Count - 1; i < j; i++, j--)
        {
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    private static IList<int> GetDimensions(IList values, int dimensionsCount)
    {
        IList<int> dimensions = new List<int>();
        IList currentArray = values;
        while (true)
        {
            dimensions.Add(currentArray.Count);
            // Follows only the first element at each level, so [[1,2,3],[4,5,6]] with rank 2 gives
            // [2,3]. It stops early at an empty list or at a first element that is not a list.
            if (dimensions.Count == dimensionsCount || currentArray.Count == 0)
            {
                break;
            }
            if (!(currentArray[0] is IList))
            {
                break;
            }
            currentArray = (IList)currentArray[0];
        }
        return dimensions;
    }

    private static void CopyToMultiDimensionalArray(IList values, Array multidimensionalArray, int[] indices)
    {
        int dimension = indices.Length;
        if (dimension == multidimensionalArray.Rank)
        {
            multidimensionalArray.SetValue(GetNestedValue(values, indices), indices);
            return;
        }
        int dimensionLength = multidimensionalArray.GetLength(dimension);
        // Every sub-list must match the length measured from the first one, so ragged input such
        // as [[1,2],[3]] throws here at index [1].
        if (((IList)GetNestedValue(values, indices)).Count != dimensionLength)
        {
            throw new Exception(ResourceStringLoader.ResolveString(2017576628));
        }
        int[] newIndices = new int[dimension + 1];
        for (int i = 0; i < dimension; i++)
        {
            newIndices[i] = indices[i];
        }
        for (int i = 0; i < multidimensionalArray.GetLength(dimension); i++)
        {
            newIndices[dimension] = i;
            CopyToMultiDimensionalArray(values, multidimensionalArray, newIndices);
        }
    }

    private static object GetNestedValue(IList values, int[] indices)
    {
        IList currentList = values;
        for (int i = 0; i < indices.Length; i++)
        {
            int index = indices[i];
            // The last index returns the element itself; with no indices the whole list comes
            // back, and that is how the recursion starts.
            if (i == indices.Length - 1)
            {
                return currentList[index];
            }
            currentList = (IList)currentList[index];
        }
        return currentList;
    }

    public static Array ToMultiDimensionalArray(IList values, Type type, int rank)
    {
        IList<int> dimensions = GetDimensions(values, rank);
        // Pads missing dimensions with zero, so an empty list with rank 2 becomes a 0 by 0 array.
        while (dimensions.Count < rank)
        {
            dimensions.Add(0);
        }
        Array multidimensionalArray = Array.CreateInstance(type, dimensions.ToArray<int>());
        CopyToMultiDimensionalArray(values, multidimensionalArray, EmptyArray<int>());
        return multidimensionalArray;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T[] EmptyArray<T>()
    {
        // Reuses the sequence from Enumerable.Empty when it is an array, and otherwise allocates a
        // zero-length one.
        return (Enumerable.Empty<T>() as T[]) ?? new T[0];
    }
}
