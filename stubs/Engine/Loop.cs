// Stand-in for the Unity player loop: the frame clock, the main-thread queue and the log.
using System;
using System.Collections.Generic;
using System.Threading;

namespace EngineStub
{
    public static class Loop
    {
        /// <summary>Simulated seconds per frame.</summary>
        public const float Step = 0.02f;

        static readonly Queue<Action> _queue = new Queue<Action>();
        static int _work;

        /// <summary>Runs a on the main thread at the start of the next frame. Thread-safe.</summary>
        public static void Post(Action a) { lock (_queue) _queue.Enqueue(a); }

        /// <summary>Work in flight (a request, an Observable.Start): the next frame waits for it.</summary>
        public static void BeginWork() { Interlocked.Increment(ref _work); }
        public static void EndWork() { Interlocked.Decrement(ref _work); }
        public static bool Busy { get { return Volatile.Read(ref _work) > 0; } }

        /// <summary>Tween runners subscribe; raised once a frame after Invokes, with the step.</summary>
        public static event Action<float> Tweens;

        internal static void RunQueued()
        {
            while (true)
            {
                Action a;
                lock (_queue) { if (_queue.Count == 0) return; a = _queue.Dequeue(); }
                try { a(); } catch (Exception ex) { World.Fail(ex); }
            }
        }

        /// <summary>Drops what is queued (the driver's Boot).</summary>
        internal static void Clear() { lock (_queue) _queue.Clear(); }

        internal static void RunTweens(float dt) { Tweens?.Invoke(dt); }
    }

    public static class Log
    {
        public static readonly List<string> Lines = new List<string>();
        public static void Write(string line)
        {
            lock (Lines) Lines.Add(line);
            Console.WriteLine(line);
        }
    }
}
