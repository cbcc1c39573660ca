/*
 * Gives each type T one lazily created shared instance through a static property. The null check
 * is repeated inside the lock, so first calls that race on several threads create only one
 * instance.
 */
namespace Game.Common
{
    public class Singleton<T> where T : new()
    {
        static private object locker = new object();
        static private T instance = default(T);
        static public T singleton
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    { 
                        if (instance == null)
                        {
                            // For reference types default(T) is null, so this branch always calls
                            // new T().
                            instance = ((default(T) != null) ? default(T) : new T());
                        }
                    }
                }

                return instance;
            }
        }
        protected Singleton() { }
    }
}
