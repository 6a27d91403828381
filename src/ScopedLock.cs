/*
 * Holds a Monitor lock on the given object from construction until Dispose, so a using block keeps
 * the lock for its scope.
 */
using System;
using System.Threading;

namespace RennoRix
{
    class ScopedLock : IDisposable
    {
        public ScopedLock(Object obj)
        {
            lock_obj_ = obj;
            // Dispose must run on the thread that entered here, because Monitor.Exit requires the
            // calling thread to own the lock.
            Monitor.Enter(lock_obj_);
        }

        private void ReleaseLock()
        {
            Monitor.Exit(lock_obj_);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseLock();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private Object lock_obj_;
    }
}
