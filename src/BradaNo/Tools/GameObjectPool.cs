using System;
using System.Collections.Generic;
using SGF;
using UnityEngine;


namespace BradaNo.Tools
{

    /// <summary>
    /// Keeps instances of a scene object split between a used list and a free list. The source
    /// object itself is the first pooled item, so the pool always holds at least one object.
    /// </summary>
    public class GameObjectPool<T> : IDisposable where T : MonoBehaviour, IResetable
    {

        private List<T> used = new List<T>();
        private List<T> free = new List<T>();

        private T sourceObject;
        private Transform poolParent;
        private int? maxPoolSize;

        public GameObjectPool(T sourceObject, int initialPoolSize, int? maxPoolSize = null)
        {
            this.sourceObject = sourceObject;
            this.maxPoolSize = maxPoolSize;

            // Recycled and new objects are re-parented here so they return to the same place in
            // the hierarchy as the source.
            poolParent = sourceObject.transform.parent;

            // The source object counts as the first pooled item, which is why the loop below
            // creates only initialPoolSize - 1 more. For example, an initial size of 5 gives the
            // source plus 4 copies.
            sourceObject.Reset();
            free.Add(sourceObject);

            // If a max pool size is defined and the intitial size is bigger than the max size, override it with the max size.
            if (maxPoolSize != null && initialPoolSize > maxPoolSize)
            {
                initialPoolSize = maxPoolSize.Value;
                Debug.LogWarning("You've specified a larger initial pool size than that the max size of the pool. Objects will only be created up to the pool size.");
            }

            //Initially create all pooled objects as inactive.
            for (int i = 0; i < initialPoolSize - 1; i++)
            {
                CreateNewPooledObject();
            }
        }

        /// <summary>
        /// Counts every object the pool owns, both handed out and waiting. This includes the source
        /// object.
        /// </summary>
        private int PoolSize
        {
            get { return used.Count + free.Count; }
        }

        public bool IsFull
        {
            // Comparing with a null int? is false, so a pool with no maximum is never reported as
            // full.
            get { return PoolSize == maxPoolSize; }
        }

        /// <summary>
        /// Hands out the first free item and moves it to the used list. It grows the pool by one
        /// when nothing is free, and returns null only when the maximum size has been reached.
        /// </summary>
        public T GetFree()
        {
            bool isPoolFull = maxPoolSize != null && PoolSize == maxPoolSize;

            //If there's no free items in the pool, create a new one.
            if (free.Count == 0)
            {
                if (isPoolFull)
                {
                    Debuger.LogWarning(string.Format("Object pool is full for object {0}", sourceObject.name));
                    return null;
                }
                CreateNewPooledObject();
            }

            var obj = free[0];
            free.RemoveAt(0);

            used.Add(obj);

            return obj;
        }

        /// <summary>
        /// The ref parameter lets a successful recycle clear the caller's reference, so the caller
        /// cannot keep using a pooled object. An object this pool did not hand out is left
        /// untouched and an error is logged.
        /// </summary>
        public void Recycle(ref T obj)
        {
            if (obj == null)
                return;

            var index = used.IndexOf(obj);
            if (index != -1)
            {

                if (obj.transform.parent != poolParent)
                {
                    obj.transform.SetParent(poolParent);
                }

                obj.Reset();

                used.RemoveAt(index);
                // Inserting at the front means the most recently recycled object is the next one
                // GetFree returns.
                free.Insert(0, obj);

                obj = null;
            }
            else
            {
                Debug.Log(obj.name);
                Debug.LogError("Attempting to recycle an object into a pool it's not being used by.");
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift items that have not been visited yet.
        /// </summary>
        public void RecycleAll()
        {

            //Recycle the ones we're using.
            for (int i = used.Count - 1; i >= 0; i--)
            {
                if (used[i].transform.parent != poolParent)
                {
                    used[i].transform.SetParent(poolParent);
                }

                used[i].Reset();
                free.Add(used[i]);

                used.RemoveAt(i);
            }
        }

        /// <summary>
        /// Destroys every copy the pool created but keeps the source object, which already existed
        /// in the scene before the pool did.
        /// </summary>
        public void Dispose()
        {
            for (var i = used.Count - 1; i >= 0; i--)
            {
                //Destroy the pool objects if we're using them
                if (used[i] != sourceObject)
                {
                    var obj = used[i];
                    UnityEngine.Object.Destroy(obj.gameObject);
                }
            }
            used.Clear();


            //Destroy inactive pool items.
            for (var i = free.Count - 1; i >= 0; i--)
            {
                //Don't destroy the source object - it's an inactive instance that exists already in the scene.
                if (free[i] != sourceObject)
                {
                    UnityEngine.Object.Destroy(free[i].gameObject);
                }

            }
            free.Clear();

            //Reset the source object and remove all references that won't be destroyed when this pool goes away.
            sourceObject.Reset();
            sourceObject = null;
            poolParent = null;
        }

        void CreateNewPooledObject()
        {
            // Each copy is reset and parked 1000 units above the parent so it stays out of view
            // until it is used.
            var newObj = UnityEngine.Object.Instantiate(sourceObject) as T;

            newObj.Reset();
            newObj.transform.SetParent(poolParent);
            newObj.transform.localPosition = Vector3.up * 1000;
            newObj.transform.localScale = Vector3.one;
            newObj.transform.localRotation = Quaternion.identity;
            // The name suffix is the pool size before this object is added. The first copy after
            // the source is therefore named "<source> 1".
            newObj.name = sourceObject.name + " " + (used.Count + free.Count);

            free.Add(newObj);
        }
    }
}
