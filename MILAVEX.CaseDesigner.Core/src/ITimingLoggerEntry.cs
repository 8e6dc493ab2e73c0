using System;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a class that could display the loading time of a method
/// </summary>
public interface ITimingLoggerEntry
{
    /// <summary>
    /// Label the timings are logged under.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Number of timings recorded so far.
    /// </summary>
    int LogCount { get; }

    /// <summary>
    /// Elapsed values are for the current run; the Total values add up all runs.
    /// </summary>
    long ElapsedTicks { get; }
    int ElapsedMilliseconds { get; }
    int ElapsedSeconds { get; }
    long TotalElapsedTicks { get; }
    int TotalElapsedMilliseconds { get; }
    int TotalElapsedSeconds { get; }

    /// <summary>
    /// Starts a new timing run.
    /// </summary>
    void Restart();

    /// <summary>
    /// Returns an elapsed timespan and the elapsed count
    /// </summary>
    (TimeSpan elapsed, int logCount) GetElapsed();
}
