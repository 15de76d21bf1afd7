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
                        // A failed wait is reported as false rather than thrown; an abandoned
                        // mutex is still acquired by this wait.
                        mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                        return true;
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
