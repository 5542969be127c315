/*
 * HiPerfTimer measures with the Win32 performance counter: each Start counts a run and samples the
 * counter, and each Stop samples it again and adds that span to a running sum. TimerUtils adds a
 * wall-clock stopwatch built on two shared static fields: StartTimer resets both, StopTimer reads
 * the time since the start, and PhaseTimer reads the time since the last phase and then moves the
 * phase mark on. It also keeps a registry of HiPerfTimers by name for summed measurements.
 * StartNextSummaryTimer stops the last started timer before it starts the next one, so consecutive
 * phases are timed back to back. A name must be started before it is read.
 */
using System;
using System.Collections.Generic;
using syroto.Logging;

namespace syroto.Utils
{
    public class HiPerfTimer
    {
        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        /// <summary>
        /// These are raw counter ticks, and freq is the number of ticks per second.
        /// </summary>
        long startTime, stopTime;
        long freq;

        public HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;
            SummaryDuration = 0;
            Count = 0;

            // If the frequency cannot be read, the constructor throws, so no timer is created on
            // such a system.
            if (QueryPerformanceFrequency(out freq) == false)
            {
                // frequency counter not supported
                throw new System.ComponentModel.Win32Exception();
            }
        }

        public void Start()
        {
            // Count is raised at Start, not at Stop, and AverageDuration divides the summed
            // seconds by it.
            Count++;
            QueryPerformanceCounter(out startTime);
        }

        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
            // Each Stop adds the span since the latest Start to SummaryDuration.
            SummaryDuration += Duration;
        }

        public double Duration
        {
            // Converts ticks to seconds, for example 3,000,000 ticks at 10,000,000 ticks per
            // second gives 0.3 s; before any Start and Stop both samples are 0, which gives 0.
            get { return (double)(stopTime - startTime) / (double)freq; }
        }

        public double SummaryDuration { get; private set; }
        public double AverageDuration
        {
            // For example, a sum of 1.5 s over 3 starts gives 0.5 s; with Count 0 this double
            // division gives NaN.
            get { return SummaryDuration / Count; }
        }

        public double Count {get; private set;}
    }

    public static class TimerUtils
    {
        /// <summary>
        /// These are set when the type is first used, and all callers share them.
        /// </summary>
        static DateTime time = System.DateTime.Now;
        static DateTime lastPhase = time;

        public static string TimeSpanToString(TimeSpan timeSpan)
        {
            // All hours, days included, so spans of 24 hours or more do not wrap.
            return String.Format("{0}:{1:00}:{2:00}.{3:000}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
        }

        /// <summary>
        /// Startet den Timer.
        /// </summary>
        public static void StartTimer()
        {
            time = System.DateTime.Now;
            // Resets the phase mark too, so the first PhaseTimer measures from this start.
            lastPhase = time;
        }

        /// <summary>
        /// Stoppt den Timer und gibt die Dauer der Durchf&#252;hrung zur&#252;ck.
        /// </summary>
        /// <returns>Dauer der Durchf&#252;hrung.</returns>
        public static TimeSpan StopTimer()
        {
            // Nothing is reset here, so repeated calls return growing spans from the same start.
            return System.DateTime.Now - time;
        }

        public static string StopTimerAsString()
        {
            return TimeSpanToString(StopTimer());
        }

        /// <summary>
        /// Gibt die Dauer der letzten Phase zur&#252;ck.
        /// </summary>
        /// <returns></returns>
        public static TimeSpan PhaseTimer()
        {
            // For example, a start at 10:00:00 and this call at 10:00:02 return 2 s, and the next
            // phase is then counted from 10:00:02.
            DateTime phaseTime = System.DateTime.Now;

            //Zeiten-Differenz
            TimeSpan differenz = phaseTime - lastPhase;

            //lastPhase-Attribut auf aktuelle Phase setzen
            lastPhase = phaseTime;

            return differenz;
        }

        public static string PhaseTimerAsString()
        {
            return TimeSpanToString(PhaseTimer());
        }


        /// <summary>
        /// Loggt die Zeit seit der letzten Durchf&#252;hrung von StartTimer.
        /// </summary>
        public static void LogTimer(string text)
        {
            // Uses the default TimeSpan text, not TimeSpanToString; two spaces separate the span
            // from a non-empty text.
            CommonLogger.Log(StopTimer().ToString() + (text == "" ? "" : "  ") + text);
        }

        public static void LogTimer()
        {
            LogTimer("");
        }

        public static void LogPhaseTimer(string text)
        {
            CommonLogger.Log(string.Format("{0} {1}", PhaseTimerAsString(), text));
        }

        #region Summeriert Timer für vergleichende Performance-Messung
        /// <summary>
        /// The dictionary is created on first use. lastStartedSumTimer is the most recently started
        /// timer until StopSummaryTimer for that timer or StopLastSummaryTimer clears it.
        /// </summary>
        static Dictionary<string, HiPerfTimer> sumTimers = null;
        static HiPerfTimer lastStartedSumTimer = null;

        private static Dictionary<string, HiPerfTimer> SumTimers
        {
            get
            {
                if (sumTimers == null)
                {
                    sumTimers = new Dictionary<string, HiPerfTimer>();
                }
                return sumTimers;
            }
        }

        public static HiPerfTimer GetSummaryTimer(string name)
        {
            HiPerfTimer timer;
            if (!SumTimers.TryGetValue(name, out timer))
            {
                // Only names passed to StartSummaryTimer exist, so a read before the first start
                // throws.
                throw new Exception(String.Format("StopSummaryTimer {0} failed: timer was not started before", name));
            }
            return timer;
        }

        public static void StartSummaryTimer(string name)
        {
            HiPerfTimer timer;
            // An existing timer is reused, so repeated runs under one name add to the same sum and
            // count.
            if (!SumTimers.TryGetValue(name, out timer))
            {
                timer = new HiPerfTimer();
                SumTimers.Add(name, timer);
            }
            lastStartedSumTimer = timer;
            timer.Start();
        }

        public static void StartNextSummaryTimer(string name)
        {
            if (lastStartedSumTimer != null)
            {
                // For example, StartNextSummaryTimer("a") followed by StartNextSummaryTimer("b")
                // stops "a" and starts "b".
                lastStartedSumTimer.Stop();
            }
            StartSummaryTimer(name);
        }

        public static void StopSummaryTimer(string name)
        {
            HiPerfTimer timer = GetSummaryTimer(name);
            timer.Stop();
            // Stopped already, so the next StartNextSummaryTimer or StopLastSummaryTimer leaves it.
            if (timer == lastStartedSumTimer)
                lastStartedSumTimer = null;
        }

        public static void StopLastSummaryTimer()
        {
            if (lastStartedSumTimer != null)
            {
                lastStartedSumTimer.Stop();
                lastStartedSumTimer = null;
            }
        }

        public static TimeSpan GetSummaryTimerDuration(string name)
        {
            HiPerfTimer timer = GetSummaryTimer(name);
            // Seconds become ticks, for example 0.25 s gives 2,500,000 ticks; the cast drops any
            // fraction of a tick.
            return new TimeSpan((long)(timer.SummaryDuration * System.TimeSpan.TicksPerSecond));
        }

        public static TimeSpan GetSummaryTimerLastDuration(string name)
        {
            HiPerfTimer timer = GetSummaryTimer(name);
            return new TimeSpan((long)(timer.Duration * System.TimeSpan.TicksPerSecond));
        }

        public static TimeSpan GetSummaryTimerAverageDuration(string name)
        {
            HiPerfTimer timer = GetSummaryTimer(name);
            // A registered timer has been started at least once, so Count is at least 1 here.
            return new TimeSpan((long)(timer.AverageDuration * System.TimeSpan.TicksPerSecond));
        }

        public static string GetSummaryTimerLog(string name)
        {
            // Produces text such as "load: 300 ms (Average: 100 ms, 3)", where the last number is
            // the start count.
            return string.Format("{0}: {1} ms (Average: {2} ms, {3})", name, GetSummaryTimerDuration(name).TotalMilliseconds, GetSummaryTimerAverageDuration(name).TotalMilliseconds, GetSummaryTimer(name).Count);
        }

        public static void LogSummaryTimer(string name)
        {
            CommonLogger.Log(GetSummaryTimerLog(name));
        }

        public static void LogAllSummaryTimers()
        {
            foreach (string name in SumTimers.Keys)
            {
                LogSummaryTimer(name);
            }
        }

        public static void DeleteSummaryTimer(string name)
        {
            // An unknown name is ignored. lastStartedSumTimer is not cleared here, so a deleted
            // timer that was started last is still stopped by the next StartNextSummaryTimer or
            // StopLastSummaryTimer.
            if (SumTimers.ContainsKey(name))
            {
                SumTimers.Remove(name);
            }
        }

        #endregion


    }
} 
