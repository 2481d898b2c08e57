using System.Collections.Generic;

/// <summary>
/// Reuses plain objects: Instantiate takes a returned one or makes one, Release resets it with Dispose and keeps it.
/// </summary>
public class Pool<T> where T : Pool<T>, new()
{
    static readonly Stack<T> pool = new Stack<T>();

    public static T Instantiate()
    {
        return pool.Count > 0 ? pool.Pop() : new T();
    }

    public static void Release(T item)
    {
        item.Dispose();
        pool.Push(item);
    }

    public virtual void Dispose()
    {
    }
}
