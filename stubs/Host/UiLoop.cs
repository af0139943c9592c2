// Part of the platform stand-in: the UI thread. One thread runs every queued action, the
// continuations of the app's awaits (through its SynchronizationContext) and the ticks of the
// dispatcher's timers. It counts the app's running async void handlers, so the host can wait
// until the app has settled before it reads the screen.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace Analitico.Host;

public sealed class UiLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;
    readonly List<Timer> timers = new();
    int running;
    int busy;

    public UiLoop()
    {
        thread = new Thread(Run) { IsBackground = true, Name = "UI" };
        thread.Start();
    }

    void Run()
    {
        SetSynchronizationContext(this);
        foreach (var action in queue.GetConsumingEnumerable())
        {
            try { action(); }
            catch (Exception e) { Console.Error.WriteLine($"[ui] {e}"); }
            finally { Interlocked.Decrement(ref busy); }
        }
    }

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        Interlocked.Increment(ref busy);
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Interlocked.Increment(ref running);
        Task.Delay(delay).ContinueWith(_ => Dispatch(() => { Interlocked.Decrement(ref running); action(); }));
        return true;
    }

    public IDispatcherTimer CreateTimer()
    {
        var timer = new Timer(this);
        lock (timers) timers.Add(timer);
        return timer;
    }

    public IDispatcher GetForCurrentThread() => this;

    public override void Post(SendOrPostCallback d, object state) => Dispatch(() => d(state));

    public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

    public override void OperationStarted() => Interlocked.Increment(ref running);

    public override void OperationCompleted() => Interlocked.Decrement(ref running);

    /// <summary>
    /// Runs a function on the UI thread and returns its result.
    /// </summary>
    public T Invoke<T>(Func<T> function)
    {
        if (!IsDispatchRequired)
            return function();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() =>
        {
            try { done.SetResult(function()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action action) => Invoke(() => { action(); return 0; });

    /// <summary>
    /// Waits until no action is queued, no async handler of the app runs (or only those that wait
    /// for an answer the user has still to give) and the screen has nothing left to render.
    /// </summary>
    public void WaitIdle(Func<bool> waitingForUser, Func<bool> render, TimeSpan timeout)
    {
        var end = DateTime.UtcNow + timeout;
        int quiet = 0;
        while (DateTime.UtcNow < end && quiet < 3)
        {
            Thread.Sleep(20);
            bool idle = Volatile.Read(ref busy) == 0 && (Volatile.Read(ref running) == 0 || Invoke(waitingForUser)) && !Invoke(render);
            quiet = idle ? quiet + 1 : 0;
        }
    }

    /// <summary>
    /// Lets time pass for the timers: each running timer whose interval fits in the time given ticks once.
    /// </summary>
    public void Elapse(TimeSpan time)
    {
        Timer[] due;
        lock (timers) due = timers.Where(t => t.IsRunning && t.Interval <= time).ToArray();
        foreach (var timer in due)
            Dispatch(timer.Fire);
    }

    /// <summary>
    /// Stops every timer, as when the app before is closed.
    /// </summary>
    public void StopTimers()
    {
        lock (timers)
        {
            foreach (var timer in timers)
                timer.Stop();
            timers.Clear();
        }
    }

    sealed class Timer : IDispatcherTimer
    {
        readonly UiLoop loop;
        System.Threading.Timer clock;

        public Timer(UiLoop loop) => this.loop = loop;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            IsRunning = true;
            clock?.Dispose();
            clock = new System.Threading.Timer(_ => loop.Dispatch(Fire), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            IsRunning = false;
            clock?.Dispose();
            clock = null;
        }

        public void Fire()
        {
            if (!IsRunning)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
