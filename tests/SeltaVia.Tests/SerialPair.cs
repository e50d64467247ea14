using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;
using ZlaDevice;

namespace SeltaVia.Tests
{
    /// <summary>
    /// A socat pseudo-terminal pair: the program opens AppEnd, and the stand-in device, when a
    /// model is given, listens on the other end.
    /// </summary>
    public sealed class SerialPair : IDisposable
    {
        static int next;

        static SerialPair()
        {
            // The tests block pool threads while they wait; the port's events and timers, and the
            // device's, need free ones, as they have in the program, where waiting is the UI's.
            ThreadPool.SetMinThreads(32, 32);
        }

        public string AppEnd { get; }
        public Device Device { get; }
        readonly Process _socat;

        public SerialPair(string model = null)
        {
            string id = $"{Environment.ProcessId}-{Interlocked.Increment(ref next)}";
            AppEnd = $"/tmp/ttyApp-{id}";
            string devEnd = $"/tmp/ttyDev-{id}";
            _socat = Process.Start("socat", $"pty,raw,echo=0,link={AppEnd} pty,raw,echo=0,link={devEnd}");
            Wait.Until(() => File.Exists(AppEnd) && File.Exists(devEnd), "socat pair");
            if (model != null)
                Device = new Device(model, devEnd);
        }

        public void Dispose()
        {
            Device?.Dispose();
            _socat.Kill();
            _socat.WaitForExit();
        }
    }

    public static class Wait
    {
        public static void Until(Func<bool> condition, string what, int ms = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms)
                    Assert.Fail("timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }
    }
}
