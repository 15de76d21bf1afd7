using System;
using System.Threading;
namespace dorsalin.util
{

/// <summary>
/// Wraps a Mutex, which is owned by a thread; release must be called from the thread that called
/// hold, or ReleaseMutex throws.
/// </summary>
public class Lock
{
        private Mutex mutex = new Mutex();

        public bool hold()
        {
                try
                {
                        // A failed wait, for example when a mutex is abandoned, is reported as
                        // false rather than thrown.
                        mutex.WaitOne();
                }
                catch (Exception)
                {
                        return false;
                }
                return true;
        }

        public void release()
        {
                mutex.ReleaseMutex();
        }
}

}
