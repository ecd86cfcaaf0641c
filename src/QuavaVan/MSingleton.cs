/*
 * Lazily creates and holds one instance of T for each type, using reflection, so T may have a
 * private parameterless constructor; Destroy drops the instance, and the next Instance read builds
 * a fresh one.
 */
using System;

namespace QuavaVan
{
    public static class MSingleton<T>
        where T : class
    {
        private static T _instance;

        public static void Create()
        {
            _instance = (T)Activator.CreateInstance(typeof(T), true);
        }

        public static T Instance
        {
            get
            {
                if (_instance == null) Create();
                return _instance;
            }
        }

        public static void Destroy()
        {
            _instance = null;
        }
    }
}
