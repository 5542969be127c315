/*
 * Shows log lines in a RichTextBox. DebugBoxSystemConstants hands the logger a form, a box and a
 * ten-line limit through static fields. The test logs info, error and warning lines, pumps Windows
 * messages until they appear, checks their colours, then logs twelve more lines and checks that
 * the oldest were dropped. The finally block registers the test constants again so later tests do
 * not log into this disposed form.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using syroto.Logging;
using syroto.Utils;
using Xunit;

namespace syroto.Tests.Syroto
{
  /// <summary>
  /// System constants of a Windows Forms program that shows its log in a debug box.
  /// </summary>
  public class DebugBoxSystemConstants : SystemConstantsBase<DebugBoxSystemConstants>
  {
    internal static RichTextBox Box;
    internal static Form Form;

    private DebugBoxSystemConstants()
    {
    }

    public override TextBoxBase DebugBox { get { return Box; } }
    public override Form MainForm { get { return Form; } }
    /// <summary>
    /// The limit is kept small so that twelve more lines push the first line out.
    /// </summary>
    public override int DebugBoxLineLimit { get { return 10; } }
  }

  public class DebugBoxTests
  {
    /// <summary>
    /// Lines appear in the box only as Windows messages are processed, so this pumps with DoEvents
    /// for up to ten seconds and fails showing the box text if the condition never holds.
    /// </summary>
    static void PumpUntil(Func<bool> condition)
    {
      DateTime end = DateTime.Now.AddSeconds(10);
      while (!condition() && DateTime.Now < end)
      {
        Application.DoEvents();
        System.Threading.Thread.Sleep(10);
      }
      Assert.True(condition(), DebugBoxSystemConstants.Box.Text);
    }

    [Fact]
    public void LinesReachTheDebugBoxColouredAndTrimmed()
    {
      using (var form = new Form())
      {
        var box = new RichTextBox { Dock = DockStyle.Fill };
        form.Controls.Add(box);
        // Reading Handle forces the form and box windows to be created without the form being
        // shown.
        Assert.NotEqual(IntPtr.Zero, form.Handle);
        Assert.NotEqual(IntPtr.Zero, box.Handle);
        DebugBoxSystemConstants.Form = form;
        DebugBoxSystemConstants.Box = box;
        DebugBoxSystemConstants.Instance.Initialize();
        try
        {
          CommonLogger.LogInfo("Abfahrt 1");
          CommonLogger.LogError("Störung");
          CommonLogger.LogWarn("Umleitung");
          PumpUntil(() => box.Text.Contains("Warnung: Umleitung"));

          Assert.StartsWith("Abfahrt 1", box.Text);
          box.Select(box.Text.IndexOf("Error: Störung"), 5);
          Assert.Equal(Color.Red.ToArgb(), box.SelectionColor.ToArgb());
          box.Select(box.Text.IndexOf("Warnung: Umleitung"), 5);
          // Warnings get their own colour, checked here as an exact RGB value.
          Assert.Equal(Color.FromArgb(182, 68, 47).ToArgb(), box.SelectionColor.ToArgb());

          for (int i = 1; i <= 12; i++)
            CommonLogger.LogWarn("Zeile {0}", i);
          PumpUntil(() => box.Text.Contains("Warnung: Zeile 12"));

          // After twelve more lines the box holds at most ten, so the first line is gone.
          Assert.InRange(box.Lines.Length, 1, 10);
          Assert.DoesNotContain("Abfahrt 1", box.Text);
        }
        finally
        {
          TestSystemConstants.Register();
        }
      }
    }
  }
}
