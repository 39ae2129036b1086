/*
 * Hand-written versions of FirstOrDefault, Min and Max over an ICollection, taking the same kinds
 * of predicate and selector delegates.
 */
using System.Collections;
using System.Collections.Generic;
using System;


public static class LinqFaker
{
    /// <summary>
    /// Returns the first element the predicate accepts, or default(T) when none does.
    /// </summary>
    public static T FirstOrDefault<T>(ICollection<T> collection, Func<T, bool> predicate)
    {
        var handle = collection.GetEnumerator();
        while(handle.MoveNext())
        {
            if (predicate(handle.Current))
                return handle.Current;
        }
        return default(T);
    }

    /// <summary>
    /// Returns defaultValue when the selector or collection is null or the collection is empty;
    /// otherwise the smallest selected value, so selected values 3, 1, 2 give 1.
    /// </summary>
    public static float Min<T>(ICollection<T> collection, Func<T, float> selector, float defaultValue = float.MaxValue)
    {
        if (selector != null && collection != null && collection.Count > 0)
        {
            var min = float.MaxValue;
            float v;
            foreach (T item in collection)
            {
                v = selector(item);
                if (v < min)
                {
                    min = v;
                }
            }
            return min;
        }
        return defaultValue;
    }

    /// <summary>
    /// Mirror of Min: the largest selected value, or defaultValue (float.MinValue unless given) for
    /// a null selector, a null collection or an empty collection.
    /// </summary>
    public static float Max<T>(ICollection<T> collection, Func<T, float> selector, float defaultValue = float.MinValue)
    {
        if (selector != null && collection != null && collection.Count > 0)
        {
            var max = float.MinValue;
            float v;
            foreach (T item in collection)
            {
                v = selector(item);
                if (v > max)
                {
                    max = v;
                }
            }
            return max;
        }
        return defaultValue;
    }
}
