/*
 * Exercises the file, timer, configuration and service-installer helpers, each test working in its
 * own temporary folder that the constructor creates and Dispose removes. The file tests hold an
 * open stream to see how the closed-file checks react, then release it from a timer so that a wait
 * can succeed. Several helpers keep static state, so the summary timer is deleted at the end of
 * its test and Configurations.ExeConfig is reset in a finally block. The installer test changes
 * the process's current directory and restores it the same way.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using syroto.Utils;
using Xunit;

namespace syroto.Tests.Syroto
{
  /// <summary>
  /// Makes the protected install hooks callable from a test, each with an empty state table, so no
  /// real installation has to run.
  /// </summary>
  public class Dienstinstaller : kpInstaller
  {
    public void RunBeforeInstall() { OnBeforeInstall(new Hashtable()); }
    public void RunBeforeUninstall() { OnBeforeUninstall(new Hashtable()); }
  }

  public class FileTimerConfigTests : IDisposable
  {
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own folder; the "N" format
    /// leaves the dashes out of the Guid.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "syroto-tests-" + Guid.NewGuid().ToString("N"));

    public FileTimerConfigTests()
    {
      Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
      // Deletes recursively, because the tests leave files behind in the folder.
      Directory.Delete(folder, true);
    }

    [Fact]
    public void PathHelpers()
    {
      Assert.Equal(Path.Combine(Path.Combine("a", "b"), "c"), FileUtils.MultiPathCombine("a", "b", "c"));
      // A single segment gives an empty string rather than the segment itself.
      Assert.Equal("", FileUtils.MultiPathCombine("a"));
      Assert.Equal("daten" + Path.DirectorySeparatorChar, FileUtils.NormalizeDirectoryPath("daten"));
      // The separator is appended only when it is missing, so the path never ends up with two.
      Assert.Equal("daten" + Path.DirectorySeparatorChar, FileUtils.NormalizeDirectoryPath("daten" + Path.DirectorySeparatorChar));
      Assert.True(FileUtils.IsValidWindowsPath("daten/abfahrten.xml"));
      // A path containing a NUL character is rejected, while forward slashes are accepted.
      Assert.False(FileUtils.IsValidWindowsPath("daten\0.xml"));
    }

    [Fact]
    public void FileIsClosedOnlyWhenNoOtherHandleHoldsIt()
    {
      string file = Path.Combine(folder, "abfahrten.xml");
      File.WriteAllText(file, "<Abfahrten/>");
      Assert.True(FileUtils.IsFileClosed(file));
      // A file that does not exist counts as not closed.
      Assert.False(FileUtils.IsFileClosed(Path.Combine(folder, "fehlt.xml")));

      var handle = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
      Assert.False(FileUtils.IsFileClosed(file));
      // The 300 ms wait runs out while the handle is still open, so it returns false.
      Assert.False(FileUtils.WaitForFileClosed(file, 300));
      // The timer disposes the handle on a pool thread after 300 ms, well inside the 5000 ms wait.
      // The using block then disposes the timer.
      using (new Timer(_ => handle.Dispose(), null, 300, Timeout.Infinite))
        Assert.True(FileUtils.WaitForFileClosed(file, 5000));
    }

    [Fact]
    public void TimersMeasureTheElapsedTime()
    {
      // 0 days, 1 hour, 2 minutes, 3 seconds and 4 ms render as "1:02:03.004".
      Assert.Equal("1:02:03.004", TimerUtils.TimeSpanToString(new TimeSpan(0, 1, 2, 3, 4)));
      TimerUtils.StartTimer();
      Thread.Sleep(60);
      TimeSpan phase = TimerUtils.PhaseTimer();
      Thread.Sleep(60);
      TimeSpan secondPhase = TimerUtils.PhaseTimer();
      TimeSpan total = TimerUtils.StopTimer();

      // The bounds are loose because Thread.Sleep(60) can wake up a little early or late.
      Assert.InRange(phase.TotalMilliseconds, 50, 5000);
      Assert.InRange(secondPhase.TotalMilliseconds, 50, 5000);
      // Each phase is measured from the previous phase mark, so the total from start to stop
      // covers both phases.
      Assert.True(total >= phase + secondPhase);
    }

    [Fact]
    public void SummaryTimersAddUpTheirRounds()
    {
      for (int i = 0; i < 2; i++)
      {
        // Both rounds use the same name, so their durations accumulate in one summary timer.
        TimerUtils.StartSummaryTimer("Abruf");
        Thread.Sleep(20);
        TimerUtils.StopSummaryTimer("Abruf");
      }

      Assert.Equal(2, TimerUtils.GetSummaryTimer("Abruf").Count);
      TimeSpan total = TimerUtils.GetSummaryTimerDuration("Abruf");
      // Two sleeps of 20 ms each give a lower bound of 30 ms, which leaves room for an early
      // wake-up.
      Assert.InRange(total.TotalMilliseconds, 30, 5000);
      TimeSpan average = TimerUtils.GetSummaryTimerAverageDuration("Abruf");
      // The average is the total divided by the round count, allowed to differ by one tick for
      // rounding.
      Assert.InRange(average.Ticks, total.Ticks / 2 - 1, total.Ticks / 2 + 1);
      Assert.Equal(string.Format("Abruf: {0} ms (Average: {1} ms, 2)", total.TotalMilliseconds, average.TotalMilliseconds), TimerUtils.GetSummaryTimerLog("Abruf"));
      // Stopping a name that was never started throws instead of recording a round.
      var ex = Assert.Throws<Exception>(() => TimerUtils.StopSummaryTimer("Nie"));
      Assert.Equal("StopSummaryTimer Nie failed: timer was not started before", ex.Message);
      // The summary timers are static, so the entry is removed; otherwise a later run in the same
      // process would count four rounds.
      TimerUtils.DeleteSummaryTimer("Abruf");
    }

    [Fact]
    public void AppSettingsOfAConfigurationFile()
    {
      string file = Path.Combine(folder, "anzeige.config");
      File.WriteAllText(file, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"Port\" value=\"55555\"/></appSettings></configuration>");
      Configuration config = Configurations.GetConfiguration(file);

      Assert.Equal("55555", Configurations.GetAppSetting("Port", config));
      Assert.Null(Configurations.GetAppSetting("Host", config));
      // A null configuration gives null instead of throwing.
      Assert.Null(Configurations.GetAppSetting("Port", (Configuration)null));
      // The first call adds a new key and the second overwrites an existing one; the reread from
      // disk below shows that both were saved to the file.
      Assert.True(Configurations.SetAppSetting("Host", "127.0.0.1", config));
      Assert.True(Configurations.SetAppSetting("Port", "4000", config));

      Configuration reread = Configurations.GetConfiguration(file);
      Assert.Equal("127.0.0.1", Configurations.GetAppSetting("Host", reread));
      Assert.Equal("4000", Configurations.GetAppSetting("Port", reread));
    }

    [Fact]
    public void ConnectionStringsLeaveOutWindowsAuthentication()
    {
      string file = Path.Combine(folder, "db.config");
      // The stored password is the hex cipher text made by LibraryJobsTests.Encrypt, so it has to
      // be decrypted back to "geheim".
      File.WriteAllText(file, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"DbPassword\" value=\""
        + LibraryJobsTests.Encrypt("geheim") + "\"/></appSettings><connectionStrings>"
        + "<add name=\"Anzeige\" connectionString=\"Server=db;User=anzeige\"/>"
        + "<add name=\"Windows\" connectionString=\"Server=db;Integrated Security=SSPI\"/>"
        + "</connectionStrings></configuration>");
      // ExeConfig is static and is what ConnectionStrings reads, so the finally block resets it
      // for the other tests.
      Configurations.ExeConfig = Configurations.GetConfiguration(file);
      try
      {
        // The decrypted DbPassword is appended as ";password=...".
        Assert.Equal("Server=db;User=anzeige;password=geheim", Configurations.ConnectionStrings["Anzeige"]);
        // An entry using Integrated Security is left out of the dictionary entirely.
        Assert.False(Configurations.ConnectionStrings.ContainsKey("Windows"));
      }
      finally
      {
        Configurations.ExeConfig = null;
      }
    }

    [Fact]
    public void InstallerNamesTheServiceFromTheTargetsConfiguration()
    {
      string exe = Path.Combine(folder, "Anzeigedienst.exe");
      File.WriteAllText(exe, "");
      // The installer reads its settings from the target executable's .config file next to it,
      // found through the "assemblypath" parameter; the executable itself is only an empty file.
      File.WriteAllText(exe + ".config", "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"ServiceName\" value=\"Bahnhof\"/></appSettings></configuration>");
      var service = new ServiceInstaller { ServiceName = "Anzeige", DisplayName = "Anzeigedienst" };
      var installer = new Dienstinstaller { Context = new InstallContext() };
      installer.Context.Parameters["assemblypath"] = exe;
      installer.Installers.Add(service);

      string previous = Directory.GetCurrentDirectory();
      // The current directory is process-wide, so it is restored in the finally block.
      Directory.SetCurrentDirectory(folder);
      try
      {
        installer.RunBeforeInstall();
        Assert.Equal("Bahnhof", service.ServiceName);
        // The service name is taken from the config's ServiceName, and that name is appended to
        // the display name in brackets.
        Assert.Equal("Anzeigedienst (Bahnhof)", service.DisplayName);

        service.DisplayName = "Anzeigedienst";
        // The display name is reset first to show that the uninstall hook applies the same
        // renaming on its own.
        installer.RunBeforeUninstall();
        Assert.Equal("Anzeigedienst (Bahnhof)", service.DisplayName);
      }
      finally
      {
        Directory.SetCurrentDirectory(previous);
      }
    }
  }
}
