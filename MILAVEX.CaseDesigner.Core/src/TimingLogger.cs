using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace MILAVEX.CaseDesigner.Core;

internal sealed class FakeTimingLoggerEntry : ITimingLoggerEntry
{
    public string Name { get; }

    public FakeTimingLoggerEntry(string name)
    {
        Name = name;
    }

    public int LogCount { get; }
    public long ElapsedTicks => 0;
    public int ElapsedMilliseconds => 0;
    public int ElapsedSeconds => 0;

    public long TotalElapsedTicks => 0;
    public int TotalElapsedMilliseconds => 0;
    public int TotalElapsedSeconds => 0;
    public void Restart()
    {
    }

    public (TimeSpan elapsed, int logCount) GetElapsed() => (TimeSpan.Zero, 0);
}

internal sealed class TimingLoggerEntry : ITimingLoggerEntry
{
    private readonly Stopwatch _stopwatch;

    /// <summary>
    /// Start of the whole run, kept apart from the stopwatch because that one is reset on every
    /// log.
    /// </summary>
    private long _startTimeStamp = Stopwatch.GetTimestamp();

    public TimingLoggerEntry(string name)
    {
        Name = name;
        _stopwatch = Stopwatch.StartNew();
    }

    public string Name { get; }

    public int LogCount { get; private set; }


    public void Restart()
    {
        LogCount = 0;
        _startTimeStamp = Stopwatch.GetTimestamp();
        _stopwatch.Restart();
    }

    public long ElapsedTicks { get { var (elapsed, _) = GetElapsed(); return elapsed.Ticks; } }
    /// <summary>
    /// Milliseconds is the component from 0 to 999, not the total, so 2.5 seconds reads as 500;
    /// reading it also resets the split timer.
    /// </summary>
    public int ElapsedMilliseconds { get { var (elapsed, _) = GetElapsed(); return elapsed.Milliseconds; } }
    /// <summary>
    /// Like the properties above, reading it resets the split timer and raises LogCount.
    /// </summary>
    public int ElapsedSeconds { get { var (elapsed, _) = GetElapsed(); return elapsed.Seconds; } }

    public long TotalElapsedTicks => GetElapsedTotal().Ticks;

    /// <summary>
    /// Component, not total: 1.25 seconds gives 250 here and 1 for TotalElapsedSeconds.
    /// </summary>
    public int TotalElapsedMilliseconds => GetElapsedTotal().Milliseconds;

    public int TotalElapsedSeconds => GetElapsedTotal().Seconds;

    /// <summary>
    /// Returns the time since the last call and restarts, so each call measures one split; the
    /// count is raised first, making the first log 1.
    /// </summary>
    public (TimeSpan elapsed, int logCount) GetElapsed()
    {
        TimeSpan result = _stopwatch.Elapsed;
        _stopwatch.Restart();
        return (result, ++LogCount);
    }

    private TimeSpan GetElapsedTotal() => Stopwatch.GetElapsedTime(_startTimeStamp);
}

/// <summary>
/// This is a timer that allows multiple grouped timers to run at the same time.
///
/// <p>
/// Sample Usage:
/// </p>
///
/// Logging all of the time since the method started to finally being reset.
///
/// <code>
/// TimingLogger.Start()
/// // do some stuff here
/// TimingLogger.LogElapsedTime("Do some stuff time");
/// // Start a method where another timer is started.
/// TimingLogger.Log(entry, name);
/// // back in the original method, logging continues for the default timer
/// TimingLogger.LogElapsedTime("Do some other stuff time");
/// TimingLogger.LogTotal();
/// TimingLogger.Stop();
/// </code>
/// <code>
/// void MethodThatCallsAnotherMethodThatLogs()
/// {
///     MethodWithLogging();
/// }
/// void MethodWithLogging([CallerMemberName] string name = null)
/// {
///     var entry = TimingLogger.Start(name);
///     // do some stuff
///     entry.LogElapsedTime("Starting do some stuff"));
///    // do some more stuff
///    entry.LogTotal();
///    entry.Stop();
/// }
/// </code>
/// </summary>
public static class TimingLogger
{
    private const string DefaultLogger = "default";

    private static readonly ConcurrentDictionary<string, ITimingLoggerEntry> _loggers = new();

    /// <summary>
    /// Read once at type load, so attaching a debugger later does not turn logging on.
    /// </summary>
    private static readonly bool _notInDebugMode = !Debugger.IsAttached;

    /// <summary>
    /// Starts or resumes a log for the given name
    ///
    /// To stop the logging, call Stop();
    /// </summary>
    public static ITimingLoggerEntry Start(string name = DefaultLogger)
    {
        if (_notInDebugMode)
        {
            return new FakeTimingLoggerEntry(name);
        }
        // Reuses an existing entry of the same name, so Start resumes a running logger instead of
        // restarting it.
        return _loggers.GetOrAdd(name, _ => new TimingLoggerEntry(name));
    }

    /// <summary>
    /// Logs the total time of the given entry and stops the log with its name.
    /// If the log does not exist, nothing happens.
    /// </summary>
    public static void Stop(this ITimingLoggerEntry entry)
    {
        if (_notInDebugMode)
        {
            return;
        }
        entry.LogTotal();
        // Removes by name, so the entry is dropped from the registry even if the caller holds it.
        Stop(entry.Name);
    }

    /// <summary>
    /// Stops the log specified by name.  If unspecified, the default logger will be stopped.
    /// If the log does not exist, nothing happens.
    /// </summary>
    public static void Stop(string name = DefaultLogger)
    {
        if (_notInDebugMode)
        {
            return;
        }

        if (_loggers.TryRemove(name, out ITimingLoggerEntry? log))
        {
            // Calls the entry overload, which logs the total and tries the removal again, which
            // then finds nothing and ends.
            Stop(log);
        }
    }

    public static void LogTotal(this ITimingLoggerEntry entry)
    {
        if (_notInDebugMode)
        {
            return;
        }

        WriteLine($"{entry.Name} took {entry.TotalElapsedMilliseconds} ms in total");
    }
    /// <summary>
    /// Starts or resumes the logger with the given name and logs the elapsed time
    /// </summary>
    public static ITimingLoggerEntry Log(string name = DefaultLogger, string? message = null)
    {
        if (_notInDebugMode)
        {
            return new FakeTimingLoggerEntry("");
        }
        ITimingLoggerEntry entry = Start(name);
        Log(entry, message);
        return entry;
    }

    public static void Log(this ITimingLoggerEntry entry, string? message = null)
    {
        if (_notInDebugMode)
        {
            return;
        }

        // Getting the split also resets it, so each log times only the work since the previous
        // one.
        var (elapsed, logCount) = entry.GetElapsed();
        string msg = message == null ? "" : $"- {message}";
        // Milliseconds is the 0 to 999 component, so splits of a second or longer are shown short.
        WriteLine($"{entry.Name}-{logCount}: took {elapsed.Milliseconds}ms {msg}");
    }

    /// <summary>
    /// C# 9.0 syntax that allows invoking without referencing the class name.
    /// Start, Stop, and LogElapsedTime methods can be called without references on all
    /// types using the following syntax
    ///
    /// <code>
    /// this.StartTimingLogger();
    /// // do stuff
    /// this.LogElapsedTime();
    /// this.StopTimingLogger();
    /// </code>
    /// </summary>
    public static ITimingLoggerEntry StartTimingLogger<T>(this T _) where T : class
    {
        // The logger is keyed by the static type name, so all instances of a type share one
        // logger.
        return Start(typeof(T).Name);
    }

    /// <summary>
    /// C# 9.0 syntax that allows invoking without referencing the class name.
    /// Start, Stop, and LogElapsedTime methods can be called without references on all
    /// types using the following syntax
    ///
    /// <code>
    /// this.StartTimingLogger();
    /// // do stuff
    /// this.LogElapsedTime();
    /// this.StopTimingLogger();
    /// </code>
    /// </summary>
    public static void StopTimingLogger<T>(this T _) where T : class
    {
        Stop(typeof(T).Name);
    }

    public static void LogElapsedTime<T>(this T _, string? message = null) where T : class
    {
        // Starts the logger for the type if none exists, so the first log measures from this call.
        Log(typeof(T).Name, message);
    }

    private static void WriteLine(string message)
    {
        // Past this check nothing is written, so messages are built but not output.
        if (_notInDebugMode)
        {
            return;
        }
    }
}
