using System;
using System.IO;
using System.Threading;
using JaldaTix;
using Xunit;

public class LoggerTests
{
    [Fact]
    public void AMessageIsAppendedToTheErrorLogInTheDataFolder()
    {
        string message = "Logged " + Guid.NewGuid();
        Logger.Log(message);
        string log = Path.Combine(FormMain.AppDataLoc, "ErrorLog.log");
        for (int i = 0; i < 50 && !(File.Exists(log) && Read(log).Contains(message)); i++) Thread.Sleep(100);
        Assert.Contains(message, Read(log));
    }

    // Reads the log while letting the logger's threads write: a write refused meanwhile is lost.
    private static string Read(string log)
    {
        using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            return reader.ReadToEnd();
    }
}
