/// <summary>
/// Reuses instances of T: Allocate pops a released instance if one exists, otherwise it creates a
/// new one.
/// </summary>
public class ObjectPool<T> where T : class, new()
{
    BetterList<T> m_Pool = new BetterList<T>();

    public T Allocate()
    {
        if (m_Pool.size > 0)
        {
            return m_Pool.Pop();
        }
        else
        {
            return new T();
        }
    }

    public void Release(T o)
    {
        m_Pool.Add(o);
    }

    public void Clear()
    {
        m_Pool.Clear();
    }
}
