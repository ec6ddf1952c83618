// Stands in for UniTask (namespace UniRx.Async): UniTask / UniTask<T> as async return types
// (method builders over Task), UniTask.DelayFrame, and the game thread that Unity's player
// loop would be: GameThread.Install/Pump/EndFrame, called by stubs/Player once a frame.
// Continuations after `await` come back through the installed SynchronizationContext, so they
// run on the game thread inside Pump. A UniTask that faults and that nobody awaits (fire and
// forget) has its exception thrown from Pump; async void methods do the same by themselves.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace UniRx.Async {
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask {
        readonly Task task;

        public UniTask(Task task) { this.task = task; }

        public TaskAwaiter GetAwaiter() => GameThread.Awaited(task ?? Task.CompletedTask).GetAwaiter();

        // Completes at the n-th GameThread.EndFrame from now; the continuation runs in the next Pump.
        public static UniTask DelayFrame(int delayFrameCount) => new UniTask(GameThread.WaitFrames(delayFrameCount));
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T> {
        readonly Task<T> task;

        public UniTask(Task<T> task) { this.task = task; }

        public TaskAwaiter<T> GetAwaiter() => ((Task<T>)GameThread.Awaited(task ?? Task.FromResult(default(T)))).GetAwaiter();
    }

    public struct AsyncUniTaskMethodBuilder {
        AsyncTaskMethodBuilder inner;

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { inner = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine {
            GameThread.Began();
            inner.Start(ref stateMachine);
        }
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult() {
            GameThread.Ended();
            inner.SetResult();
        }
        public void SetException(Exception exception) {
            GameThread.Ended();
            inner.SetException(exception);
            GameThread.Faulted(inner.Task, exception);
        }
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T> {
        AsyncTaskMethodBuilder<T> inner;

        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { inner = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine {
            GameThread.Began();
            inner.Start(ref stateMachine);
        }
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult(T result) {
            GameThread.Ended();
            inner.SetResult(result);
        }
        public void SetException(Exception exception) {
            GameThread.Ended();
            inner.SetException(exception);
            GameThread.Faulted(inner.Task, exception);
        }
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    // The game thread: the thread that called Install. The player calls Pump then EndFrame each frame.
    public static class GameThread {
        sealed class Context : SynchronizationContext {
            internal readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) {
                lock (queue) queue.Enqueue((d, state));
                posted.Set();
            }
            public override SynchronizationContext CreateCopy() => this;
        }

        static Context context;
        static readonly AutoResetEvent posted = new AutoResetEvent(false);
        static int running;     // UniTask methods begun and not yet ended

        internal static void Began() => Interlocked.Increment(ref running);
        internal static void Ended() => Interlocked.Decrement(ref running);

        // End of a frame: while a UniTask method waits on other threads' work (file or network I/O)
        // and nothing is queued or frame-bound, waits up to timeoutMs for that work to come back, so
        // frames keep pace with I/O as they would in real time.
        public static void Settle(int timeoutMs) {
            Context c = context;
            if (c == null) return;
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (Volatile.Read(ref running) > 0 && DateTime.UtcNow < end) {
                lock (c.queue) if (c.queue.Count > 0) return;
                lock (waits) if (waits.Count > 0) return;
                posted.WaitOne(1);
            }
        }
        static readonly List<(int frame, TaskCompletionSource done)> waits = new List<(int, TaskCompletionSource)>();
        static readonly ConditionalWeakTable<Task, object> awaited = new ConditionalWeakTable<Task, object>();

        // Frames ended so far.
        public static int Frame { get; private set; }

        // Makes the calling thread the game thread: work posted to it waits for Pump. A new game
        // thread is a new process: what the old one left running never resumes.
        public static void Install() {
            context = new Context();
            running = 0;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        // Runs the work queued before this call, in order. Work posted meanwhile waits for the next Pump.
        // Exceptions from the work are thrown from here once all of it has run: the one, or an
        // AggregateException of several.
        public static void Pump() {
            Context c = context;
            if (c == null) return;
            List<Exception> errors = null;
            int n;
            lock (c.queue) n = c.queue.Count;
            for (; n > 0; n--) {
                (SendOrPostCallback callback, object state) work;
                lock (c.queue) work = c.queue.Dequeue();
                try {
                    work.callback(work.state);
                } catch (Exception e) {
                    (errors ??= new List<Exception>()).Add(e);
                }
            }
            if (errors == null) return;
            if (errors.Count == 1) ExceptionDispatchInfo.Capture(errors[0]).Throw();
            throw new AggregateException(errors);
        }

        // Ends a frame: DelayFrame waits whose frame has come complete (their continuations are posted).
        public static void EndFrame() {
            List<TaskCompletionSource> due = new List<TaskCompletionSource>();
            lock (waits) {
                Frame++;
                for (int i = waits.Count - 1; i >= 0; i--) {
                    if (waits[i].frame <= Frame) {
                        due.Add(waits[i].done);
                        waits.RemoveAt(i);
                    }
                }
            }
            for (int i = due.Count - 1; i >= 0; i--) due[i].TrySetResult();
        }

        internal static Task WaitFrames(int n) {
            TaskCompletionSource done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (waits) waits.Add((Frame + n, done));
            return done.Task;
        }

        internal static Task Awaited(Task task) {
            if (!task.IsCompletedSuccessfully) awaited.TryAdd(task, null);
            return task;
        }

        // A UniTask method failed: if nobody has awaited its task by the time the game thread looks,
        // the exception is thrown there (from Pump), as Unity would log it.
        internal static void Faulted(Task task, Exception exception) {
            // With no game thread installed (a test calling the code directly), it is printed instead.
            Context c = context;
            if (c == null) ThreadPool.QueueUserWorkItem(_ => {
                if (!awaited.TryGetValue(task, out _)) Console.Error.WriteLine(exception);
            });
            else c.Post(_ => {
                if (!awaited.TryGetValue(task, out _)) ExceptionDispatchInfo.Capture(exception).Throw();
            }, null);
        }
    }
}
