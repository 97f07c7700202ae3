using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The save across real launches: the start program run twice on one PlayerPrefs file goes on, the
/// second time, from the progress that the first run saved.
/// </summary>
public class ProgramTests
{
    static string[] Launch(string prefs)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\"") { RedirectStandardOutput = true };
        start.Environment["PLAYERPREFS_FILE"] = prefs;
        using (var process = Process.Start(start))
        {
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output.Split('\n').Select(l => l.Trim()).ToArray();
        }
    }

    static int BestWave(string[] log)
    {
        string last = log.Last(l => l.StartsWith("Program: level"));
        return int.Parse(last.Substring(last.IndexOf("best waves ") + 11).Split(' ')[0]);
    }

    [Fact]
    public void ARelaunchGoesOnFromTheSavedProgress()
    {
        string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        var first = Launch(prefs);
        var second = Launch(prefs);
        File.Delete(prefs);

        Assert.Contains(first, l => l.StartsWith("Program: wave 2"));
        Assert.True(BestWave(first) >= 2);
        Assert.True(BestWave(second) >= BestWave(first));
        // Each run buys the first ability not owned yet, so the second run buys another one.
        Assert.NotEqual(first.Single(l => l.StartsWith("Program: bought")), second.Single(l => l.StartsWith("Program: bought")));
    }
}
