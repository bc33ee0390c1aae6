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
        for (int i = 0; i < 50 && !(File.Exists(log) && File.ReadAllText(log).Contains(message)); i++) Thread.Sleep(100);
        Assert.Contains(message, File.ReadAllText(log));
    }
}
