// Stand-in for NGUI's BetterList<T> (NGUI asset): a growable list over an array whose used part is
// buffer[0..size). The game only names it as a parameter type (DecoFontMgr.ApplyOffset). Own
// implementation.
using System;
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer;
    public int size;

    public T this[int i]
    {
        get
        {
            if (i < 0 || i >= size) throw new ArgumentOutOfRangeException(nameof(i));
            return buffer[i];
        }
        set
        {
            if (i < 0 || i >= size) throw new ArgumentOutOfRangeException(nameof(i));
            buffer[i] = value;
        }
    }

    public void Add(T item)
    {
        if (buffer == null) buffer = new T[32];
        else if (size == buffer.Length) Array.Resize(ref buffer, buffer.Length * 2);
        buffer[size++] = item;
    }

    public void Clear() { size = 0; }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; i++) yield return buffer[i];
    }

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
