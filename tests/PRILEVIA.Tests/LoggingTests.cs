/*
 * Checks logging from the log service down to DiskOperationsEngine. Without a callback the core
 * writes one dated file per context, read only after the core is disposed; with a line callback it
 * hands lines to it and creates no log folder. The engine is also tested alone for its
 * folder-and-context clash check and per-record dating.
 */
using System.Text.RegularExpressions;
using PRILEVIA.Core.Logging.File;
using PRILEVIA.Define.Services.Services.Logging;
using PRILEVIA.Define.Services.Services.Resolver;
using PRILEVIA.Example;

namespace PRILEVIA.Tests;

public class LoggingTests
{
    /// <summary>
    /// Each line starts with date, time to four fractional second digits and a pipe; level, context
    /// and message follow, also pipe-separated.
    /// </summary>
    private const string LinePrefix = @"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{4}\|";

    [Fact]
    public void FileLoggerWritesOneFilePerContextInTheLineLayout()
    {
        using var folder = new TestFolder();
        var context = folder.CreateContext();
        using (var core = new ExampleCore(context))
        {
            var logService = core.RootTypeResolver.Resolve<ILogService>();
            logService.ForContext("default").Info("started");
            logService.ForContext("Net").Warning("slow");
            logService.ForContext(typeof(LoggingTests)).Error("failed", new InvalidOperationException("outer", new ArgumentException("inner")));
        }

        string date = DateTime.Today.ToString("yyyy-MM-dd");
        // The default context writes to a file named by date alone, other contexts to
        // date.context.log; \r? allows a trailing carriage return.
        Assert.Matches(LinePrefix + @"Information\|default\|started\r?$", File.ReadAllLines(Path.Combine(context.LogFolder, $"{date}.log"))[0]);
        Assert.Matches(LinePrefix + @"Warning\|Net\|slow$", Assert.Single(File.ReadAllLines(Path.Combine(context.LogFolder, $"{date}.Net.log"))));
        string error = File.ReadAllText(Path.Combine(context.LogFolder, $"{date}.{typeof(LoggingTests).FullName}.log"));
        // Multiline lets $ match the first line's end: the inner exception follows the outer
        // message after ' <<  ', and the stack trace comes on later lines.
        Assert.Matches(new Regex(LinePrefix + @"Error\|PRILEVIA\.Tests\.LoggingTests\|failed System\.InvalidOperationException: outer <<  System\.ArgumentException: inner\r?$", RegexOptions.Multiline), error);
        Assert.Contains(System.Environment.NewLine + "Stack trace:" + System.Environment.NewLine, error);
        Assert.Contains("<<<<<<<<<", error);
    }

    [Fact]
    public void SecondEngineForTheSameFolderAndContextIsRefused()
    {
        using var folder = new TestFolder();
        var engine = new DiskOperationsEngine(folder.Path, "Net");

        // A clash ignores case in folder and context; another context, or the same one after
        // disposal, is accepted.
        Assert.Throws<InvalidOperationException>(() => new DiskOperationsEngine(folder.Path.ToUpperInvariant(), "net"));
        new DiskOperationsEngine(folder.Path, "Other").Dispose();
        engine.Dispose();
        new DiskOperationsEngine(folder.Path, "Net").Dispose();
    }

    [Fact]
    public void RecordGoesToTheFileOfItsOwnDate()
    {
        using var folder = new TestFolder();
        var engine = new DiskOperationsEngine(folder.Path, "default");
        // Two records across midnight go to two files, as the file name follows each record's
        // timestamp.
        engine.Enqueue(new DateTime(2000, 1, 1, 23, 59, 59), "late");
        engine.Enqueue(new DateTime(2000, 1, 2, 0, 0, 1), "early");
        engine.Dispose();

        Assert.Equal(new[] { "late" }, File.ReadAllLines(Path.Combine(folder.Path, "2000-01-01.log")));
        Assert.Equal(new[] { "early" }, File.ReadAllLines(Path.Combine(folder.Path, "2000-01-02.log")));
    }

    [Fact]
    public void LogFileThatCannotBeOpenedDoesNotKeepTheCoreFromDisposing()
    {
        using var folder = new TestFolder();
        var context = folder.CreateContext();
        Directory.CreateDirectory(folder.Path);
        // A file at the log folder's path keeps the log from opening.
        File.WriteAllText(context.LogFolder, "a file where the log folder should be");
        var core = new ExampleCore(context);
        core.RootTypeResolver.Resolve<ILogService>().ForContext("default").Info("line");

        // Dispose runs on a task with a ten-second limit, so a hang fails instead of blocking.
        Assert.True(Task.Run(core.Dispose).Wait(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public void DelegateLoggerHandsEachLineAndExceptionToTheCallbackAndWritesNoFile()
    {
        using var folder = new TestFolder();
        var context = folder.CreateContext();
        var lines = new List<string>();

        using (var core = new ExampleCore(context, lines.Add))
        {
            core.RootTypeResolver.Resolve<ILogService>().ForContext("Net").Error("failed", new InvalidOperationException("why"));
        }

        // The callback gets other lines too, so the error line is found by its end; the exception
        // text arrives as the next line.
        int index = lines.FindIndex(x => x.EndsWith("|Error|Net|failed"));
        Assert.Matches(LinePrefix + @"Error\|Net\|failed$", lines[index]);
        Assert.StartsWith("why" + System.Environment.NewLine + "Stack trace:", lines[index + 1]);
        Assert.False(Directory.Exists(context.LogFolder));
    }
}
