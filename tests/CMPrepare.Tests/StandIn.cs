/*
 * Resets environment variables before each test so the code under test reads its input files from
 * the Data folder beside the test assembly and keeps state in a new temporary folder. Parallel
 * test runs are turned off because these variables are shared by the whole process.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CMPrepare.Tests
{
    /// <summary>Points the stand-ins at the test data files and a fresh state folder.</summary>
    static class StandIn
    {
        public static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        public static string NewState()
        {
            // This sets CMPREPARE_STANDIN_DEPLOYMENT, _TENANT and _DIRECTORY, with Directory
            // pointing at an XML file and the other two at JSON files.
            foreach (var name in new[] { "Deployment", "Tenant", "Directory" })
                Environment.SetEnvironmentVariable("CMPREPARE_STANDIN_" + name.ToUpper(), Path.Combine(Data, name + (name == "Directory" ? ".xml" : ".json")));
            // A new GUID name without hyphens keeps one test's state away from the next, and the
            // folder is only named here, not created.
            var state = Path.Combine(Path.GetTempPath(), "cmprepare-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("CMPREPARE_STANDIN_STATE", state);
            return state;
        }
    }
}
