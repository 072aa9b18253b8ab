/*
 * Hands out a fixed number of permits to async callers, queuing a TaskCompletionSource for each
 * caller that finds none left and completing the oldest one on each Release. AsyncLock builds a
 * one-permit semaphore, so only one holder at a time, and hands back a Releaser whose Dispose
 * returns the permit. Awaiting LockAsync inside a using block therefore frees the lock when the
 * block exits. Every count and queue change happens under a lock on the queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CalKj.Core.Helpers
{
    public class AsyncSemaphore
    {
        private static readonly Task _completed = Task.FromResult(true);
        private readonly Queue<TaskCompletionSource<bool>> _waiters = new Queue<TaskCompletionSource<bool>>();
        private int _currentCount;

        public AsyncSemaphore(int initialCount)
        {
            if (initialCount < 0) throw new ArgumentOutOfRangeException("initialCount");
            _currentCount = initialCount;
        }

        public Task WaitAsync()
        {
            lock (_waiters)
            {
                // A free permit is taken at once and the shared completed task is returned, so no
                // allocation is needed.
                if (_currentCount > 0)
                {
                    --_currentCount;
                    return _completed;
                }
                var waiter = new TaskCompletionSource<bool>();
                _waiters.Enqueue(waiter);
                return waiter.Task;
            }
        }

        public void Release()
        {
            TaskCompletionSource<bool> toRelease = null;
            lock (_waiters)
            {
                // A permit goes straight to the oldest waiter instead of the count, so a queued
                // caller can't be overtaken by a new one.
                if (_waiters.Count > 0)
                    toRelease = _waiters.Dequeue();
                else ++_currentCount;
            }
            // The waiter is completed after leaving the lock, so any continuation that runs
            // synchronously doesn't execute while the lock is held.
            toRelease?.SetResult(true);
        }
    }

    public class AsyncLock
    {
        private readonly AsyncSemaphore _semaphore;
        private readonly Task<Releaser> _releaser;

        public AsyncLock()
        {
            _semaphore = new AsyncSemaphore(1);
            _releaser = Task.FromResult(new Releaser(this));
        }

        public Task<Releaser> LockAsync()
        {
            var wait = _semaphore.WaitAsync();
            // An immediate acquisition reuses the cached completed Releaser task; otherwise a
            // continuation builds a Releaser once the queued waiter is released.
            return wait.IsCompleted ?
                _releaser :
                wait.ContinueWith((_, state) => new Releaser((AsyncLock)state),
                    this, CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public struct Releaser : IDisposable
        {
            private readonly AsyncLock _toRelease;

            internal Releaser(AsyncLock toRelease) { _toRelease = toRelease; }

            public void Dispose()
            {
                // A default Releaser has a null reference, so disposing it does nothing.
                _toRelease?._semaphore.Release();
            }
        }
    }
}
