// The device's console: `dotnet run --project stubs/Device -- [--data DIR] [--locale NAME] [--offline]`,
// then one command per line on standard input.
using System;

namespace Device
{
    static class Program
    {
        static int Main(string[] args)
        {
            string data = "device-data", locale = null;
            var offline = false;
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data" when i + 1 < args.Length:
                        data = args[++i];
                        break;
                    case "--locale" when i + 1 < args.Length:
                        locale = args[++i];
                        break;
                    case "--offline":
                        offline = true;
                        break;
                    default:
                        Console.Error.WriteLine("usage: Device [--data DIR] [--locale NAME] [--offline]");
                        return 2;
                }
            }
            using (var phone = new Phone(data, locale, offline) { Echo = Console.WriteLine })
            {
                phone.Start();
                string line;
                while (!phone.HasQuit && (line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                        continue;
                    Console.WriteLine("> " + line.Trim());
                    phone.Run(line);
                }
            }
            return 0;
        }
    }
}
