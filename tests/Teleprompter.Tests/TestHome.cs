using System;
using System.IO;
using Xunit;

// The module manager, the working folder and the environment are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Teleprompter.Tests
{
    /// <summary>
    /// Gives a test a new empty folder as its working folder and as the user's application-data
    /// folders (Mono takes them from the XDG variables).
    /// </summary>
    internal static class TestHome
    {
        public static string Create()
        {
            var home = Path.Combine(Path.GetTempPath(), "teleprompter-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "roaming"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "local"));
            Environment.CurrentDirectory = home;
            return home;
        }
    }
}
