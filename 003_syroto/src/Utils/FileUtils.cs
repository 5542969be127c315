using System;
using System.IO;
using System.Threading;
using System.Web;

namespace syroto.Utils {
  public static class FileUtils {
    public static bool IsValidWindowsPath(string path) {
      return path.IndexOfAny(Path.GetInvalidPathChars()) == -1;
    }

    public static string MultiPathCombine(params string[] paths) {
      // Fewer than two parts gives an empty string, even when one path is given.
      if (paths == null || paths.Length < 2) {
        return string.Empty;
      }
      string result = paths[0];
      for (int i = 1; i < paths.Length; i++) {
        result = Path.Combine(result, paths[i]);
      }
      return result;
    }


    /// <summary>
    /// Check if file is probably open.
    /// http://msdn.microsoft.com/en-us/library/b59k2w14.aspx
    /// </summary>
    /// <param name="filename"></param>
    /// <returns>true if the file is probably not open and ready for access.</returns>
    public static bool IsFileClosed(String filename) {
      try {
        // Opening with FileShare.None fails while any other handle is open. A missing file also
        // gives IOException and reads as "not closed".
        using (File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.None)) {
          return true;
        }
      }
      catch (IOException) {
        return false;
      }
    }

    /// <summary>
    /// Waits until the file is closed or the timeout has elapsed.
    /// </summary>
    /// <param name="filename">name of the file</param>
    /// <param name="timeout">time in milliseconds</param>
    /// <returns>True if the file is closed, false if the time is up</returns>
    public static bool WaitForFileClosed(string filename, int timeout) {
      DateTime t = DateTime.Now;
      while (!IsFileClosed(filename)
        &&
        (DateTime.Now - t).TotalMilliseconds < timeout) {
        // Polls every 250 ms. It checks once more after the timeout so the result reflects the
        // final state.
        Thread.Sleep(250);
      }
      return IsFileClosed(filename);
    }
    public static String NormalizeDirectoryPath(string path) {
      // Adds exactly one trailing separator when none is present.
      if (path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase)) {
        return path;
      }
			return path + Path.DirectorySeparatorChar;
    }
  }
}
