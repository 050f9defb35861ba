// Stand-in for UnityEngine.Pool (ObjectPool<T>), plain code written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    /// <summary>Keeps released objects (up to maxSize) for later Gets; beyond that released objects are destroyed.</summary>
    public class ObjectPool<T> where T : class
    {
        readonly Stack<T> m_Inactive;
        readonly Func<T> m_Create;
        readonly Action<T> m_OnGet;
        readonly Action<T> m_OnRelease;
        readonly Action<T> m_OnDestroy;
        readonly bool m_CollectionCheck;
        readonly int m_MaxSize;

        /// <summary>
        /// Unlike Unity's ObjectPool, which throws when createFunc is null or maxSize is not above
        /// zero, this constructor checks neither.
        /// </summary>
        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            m_Inactive = new Stack<T>(defaultCapacity);
            m_Create = createFunc;
            m_OnGet = actionOnGet;
            m_OnRelease = actionOnRelease;
            m_OnDestroy = actionOnDestroy;
            m_CollectionCheck = collectionCheck;
            m_MaxSize = maxSize;
        }

        public T Get()
        {
            T element = m_Inactive.Count > 0 ? m_Inactive.Pop() : m_Create();
            if (m_OnGet != null) { m_OnGet(element); }
            return element;
        }

        public void Release(T element)
        {
            if (m_CollectionCheck && m_Inactive.Contains(element))
            {
                throw new InvalidOperationException("Released an object that is already in the pool");
            }
            if (m_OnRelease != null) { m_OnRelease(element); }
            if (m_Inactive.Count < m_MaxSize) { m_Inactive.Push(element); }
            else if (m_OnDestroy != null) { m_OnDestroy(element); }
        }
    }
}
