/*
 * Tests of Environment: Exit raises ExitEvent with the environment as sender, timers tick until
 * disposed and in Serialized mode never run two callbacks at once, and a throwing callback stops
 * its timer and reaches UnhandledExceptionSink with its context and target. Waits on events are
 * capped at ten seconds.
 */
using PRILEVIA.Define.Services;
using PRILEVIA.Define.Services.Services.Environment;
using Environment = PRILEVIA.Core.Services.Environment;

namespace PRILEVIA.Tests;

public class EnvironmentTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    [Fact]
    public void ExitRaisesExitEventToItsSubscribers()
    {
        IEnvironment environment = new Environment();
        var senders = new List<object?>();

        environment.ExitEvent.Subscribe((sender, _) => senders.Add(sender));
        environment.Exit();

        Assert.Same(environment, Assert.Single(senders));
    }

    [Theory]
    [InlineData(TimerTickExecutionType.Default)]
    [InlineData(TimerTickExecutionType.Serialized)]
    public void TimerTicksUntilDisposed(TimerTickExecutionType executionType)
    {
        int ticks = 0;
        int running = 0;
        int mostRunning = 0;
        using var enoughTicks = new CountdownEvent(5);
        var timer = new Environment().RunTimer(() =>
        {
            // running counts callbacks in progress and mostRunning keeps its peak; the 20 ms sleep
            // outlasts the 5 ms period, so overlapping ticks would raise the peak above 1.
            int now = Interlocked.Increment(ref running);
            InterlockedMax(ref mostRunning, now);
            Thread.Sleep(20);
            Interlocked.Decrement(ref running);
            Interlocked.Increment(ref ticks);
            // Signal on a CountdownEvent already at zero throws, so ticks after the fifth skip it.
            if (!enoughTicks.IsSet)
                enoughTicks.Signal();
        }, TimeSpan.Zero, TimeSpan.FromMilliseconds(5), executionType);

        Assert.True(enoughTicks.Wait(Wait));
        timer.Dispose();
        // The first pause lets a tick already running finish; the count must then stay the same
        // through a second pause.
        Thread.Sleep(100);
        int ticksAfterDispose = Volatile.Read(ref ticks);
        Thread.Sleep(100);

        Assert.Equal(ticksAfterDispose, Volatile.Read(ref ticks));
        if (executionType == TimerTickExecutionType.Serialized)
            Assert.Equal(1, mostRunning);
    }

    [Fact]
    public void ThrowingCallbackStopsItsTimerAndReachesTheSinkWithItsContext()
    {
        var context = new HandlingContext();
        var failure = new InvalidOperationException("tick failed");
        int calls = 0;
        ExceptionEventArgs? received = null;
        using var reported = new ManualResetEventSlim();
        EventHandler<ExceptionEventArgs> handler = (_, args) =>
        {
            // The sink is static, so reports carrying other contexts are ignored.
            if (args.Context != context)
                return;
            received = args;
            reported.Set();
        };
        UnhandledExceptionSink.ExceptionRegistered += handler;
        try
        {
            Action callback = () =>
            {
                Interlocked.Increment(ref calls);
                throw failure;
            };
            new Environment().RunTimer(callback, TimeSpan.Zero, TimeSpan.FromMilliseconds(50), TimerTickExecutionType.Serialized, context);

            Assert.True(reported.Wait(Wait));
            Thread.Sleep(200);

            // One call after 200 more ms at a 50 ms period shows the timer stopped after the first
            // throw.
            Assert.Equal(1, Volatile.Read(ref calls));
            Assert.Same(failure, received!.Exception);
            Assert.Same(callback.Target, received.Target);
        }
        finally
        {
            UnhandledExceptionSink.ExceptionRegistered -= handler;
        }
    }

    /// <summary>
    /// Retries the compare-exchange until the stored value is at least value or the swap succeeds;
    /// with target 1 and value 2 it stores 2.
    /// </summary>
    private static void InterlockedMax(ref int target, int value)
    {
        int current;
        while ((current = Volatile.Read(ref target)) < value && Interlocked.CompareExchange(ref target, value, current) != current)
        {
        }
    }

    private sealed class HandlingContext : IExceptionHandlingContext
    {
    }
}
