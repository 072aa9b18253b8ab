// Stand-in for Android.OS: Bundle, and the main thread's Looper, MessageQueue and Handler that the
// platform posts to (the device runs the loop on its UI thread).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public void PutString(string key, string value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public ICollection<string> KeySet() => _values.Keys;
    }

    public interface IBinder
    {
    }

    public sealed class Looper
    {
        [ThreadStatic] static Looper _mine;

        Looper()
        {
            Thread = Thread.CurrentThread;
            Queue = new MessageQueue();
        }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        public MessageQueue Queue { get; }

        public static Looper MyLooper() => _mine;

        /// <summary>
        /// Calling this again replaces the main looper in this stub, while Android throws
        /// IllegalStateException when the main looper is already prepared.
        /// </summary>
        public static void PrepareMainLooper() => MainLooper = _mine = new Looper();

        public static void Loop() => _mine.Queue.Run();

        public void Quit() => Queue.Quit();
    }

    public sealed class MessageQueue
    {
        public interface IIdleHandler
        {
            bool QueueIdle();
        }

        static readonly Stopwatch Clock = Stopwatch.StartNew();
        readonly object _gate = new object();
        readonly List<(long Due, long Seq, Action Run)> _messages = new List<(long, long, Action)>();
        readonly List<IIdleHandler> _idleHandlers = new List<IIdleHandler>();
        long _seq;
        bool _quit, _running;

        internal static Action<Exception> UncaughtException;

        // How many messages ran so far (the device watches it to tell when the app settles).
        internal long Processed { get; private set; }

        // Time until the next message is due (null when none is queued).
        internal TimeSpan? NextDueIn
        {
            get
            {
                lock (_gate)
                {
                    if (_running)
                        return TimeSpan.Zero;
                    if (_messages.Count == 0)
                        return null;
                    return TimeSpan.FromMilliseconds(Math.Max(0, _messages.Min(m => m.Due) - Clock.ElapsedMilliseconds));
                }
            }
        }

        public void AddIdleHandler(IIdleHandler handler)
        {
            lock (_gate)
                _idleHandlers.Add(handler);
        }

        public void RemoveIdleHandler(IIdleHandler handler)
        {
            lock (_gate)
                _idleHandlers.Remove(handler);
        }

        internal bool Enqueue(Action action, long delayMillis)
        {
            lock (_gate)
            {
                if (_quit)
                    return false;
                _messages.Add((Clock.ElapsedMilliseconds + Math.Max(0, delayMillis), _seq++, action));
                Monitor.PulseAll(_gate);
                return true;
            }
        }

        internal void Quit()
        {
            lock (_gate)
            {
                _quit = true;
                Monitor.PulseAll(_gate);
            }
        }

        internal void Run()
        {
            var idleDone = false;
            while (true)
            {
                Action next = null;
                IIdleHandler[] idle = null;
                lock (_gate)
                {
                    while (next == null && idle == null)
                    {
                        if (_quit)
                            return;
                        var now = Clock.ElapsedMilliseconds;
                        var due = _messages.Where(m => m.Due <= now).OrderBy(m => m.Due).ThenBy(m => m.Seq).ToList();
                        if (due.Count > 0)
                        {
                            _messages.Remove(due[0]);
                            next = due[0].Run;
                            _running = true;
                            idleDone = false;
                        }
                        else if (!idleDone)
                        {
                            idle = _idleHandlers.ToArray();
                            _running = true;
                            idleDone = true;
                        }
                        else
                        {
                            var wait = _messages.Count == 0 ? Timeout.Infinite : (int)Math.Max(1, _messages.Min(m => m.Due) - now);
                            Monitor.Wait(_gate, wait);
                        }
                    }
                }
                try
                {
                    if (next != null)
                        next();
                    else
                        foreach (var handler in idle)
                            if (!handler.QueueIdle())
                                RemoveIdleHandler(handler);
                }
                catch (Exception ex)
                {
                    if (UncaughtException == null)
                        throw;
                    UncaughtException(ex);
                }
                finally
                {
                    lock (_gate)
                    {
                        _running = false;
                        if (next != null)
                            Processed++;
                    }
                }
            }
        }
    }

    public class Handler
    {
        readonly Looper _looper;

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        public bool Post(Action action) => _looper.Queue.Enqueue(action, 0);

        public bool PostDelayed(Action action, long delayMillis) => _looper.Queue.Enqueue(action, delayMillis);
    }
}
