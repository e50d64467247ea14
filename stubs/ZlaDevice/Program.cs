// Stand-in ZLA module on a serial port: dotnet run --project stubs/ZlaDevice -- MODEL PORT
using System;
using System.Threading;

namespace ZlaDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ZlaDevice MODEL PORT (MODEL: ZLA011, ZLA0421, ZLA0441, ZLA0451, ZLA0452, ZLA0811)");
                return 2;
            }
            using (new Device(args[0], args[1]))
            {
                Console.WriteLine($"{args[0]} listening on {args[1]} at 9600 8N1");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
