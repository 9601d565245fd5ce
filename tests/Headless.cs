using Avalonia.Headless;
using System;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelneZo.Tests
{
    /// <summary>One headless Avalonia session of the program's own App for every test.</summary>
    static class Headless
    {
        static readonly Lazy<HeadlessUnitTestSession> Session =
            new Lazy<HeadlessUnitTestSession>(() => HeadlessUnitTestSession.StartNew(typeof(App)));

        public static void Run(Action action) =>
            Session.Value.Dispatch(action, CancellationToken.None).GetAwaiter().GetResult();

        /// <summary>Runs the UI thread's jobs until the condition holds or five seconds pass.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < end)
            {
                Avalonia.Threading.Dispatcher.UIThread.RunJobs();
                Thread.Sleep(20);
            }
            return condition();
        }
    }
}
