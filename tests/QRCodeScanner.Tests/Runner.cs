// Runs the tests of this assembly in its own process and AppDomain, so that the program under test
// sees this exe as its entry assembly (Form1_Load reads the bank list beside it) and this exe's
// config file (the stand-in addresses). Prints each failure and a closing "N passed, N failed".
using System;
using System.Reflection;
using System.Threading;
using Xunit.Runners;

namespace QRCodeScanner.Tests
{
    static class Runner
    {
        static int Main(string[] args)
        {
            int passed = 0, failed = 0, skipped = 0;
            ManualResetEvent done = new ManualResetEvent(false);
            using (AssemblyRunner runner = AssemblyRunner.WithoutAppDomain(Assembly.GetExecutingAssembly().Location))
            {
                runner.OnTestPassed = info => { Interlocked.Increment(ref passed); Console.WriteLine("[PASS] " + info.TestDisplayName); };
                runner.OnTestSkipped = info => Interlocked.Increment(ref skipped);
                runner.OnTestFailed = info =>
                {
                    Interlocked.Increment(ref failed);
                    Console.WriteLine("[FAIL] " + info.TestDisplayName + Environment.NewLine + info.ExceptionMessage + Environment.NewLine + info.ExceptionStackTrace);
                };
                runner.OnExecutionComplete = info => done.Set();
                runner.Start(args.Length > 0 ? args[0] : null, parallel: false);
                done.WaitOne();
                while (runner.Status != AssemblyRunnerStatus.Idle) Thread.Sleep(50);
            }
            Console.WriteLine(passed + " passed, " + failed + " failed" + (skipped > 0 ? ", " + skipped + " skipped" : ""));
            return failed == 0 && passed > 0 ? 0 : 1;
        }
    }
}
