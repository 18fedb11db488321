using System;
using System.Threading.Tasks;

namespace LanlaLor.Example
{
    // Gets each named module from the module server and prints it ready for a JS bridge.
    // dotnet run --project examples/LanlaLor.Example -- http://127.0.0.1:8000/get/ lanlalor zensadex
    class Program
    {
        static async Task Main(string[] args)
        {
            // Set before the first fetch; args[0] must be present or indexing throws.
            ZensaDex.URL_MODULE = args[0];
            var zensaDex = new ZensaDex("console", 1, "en");

            // Starts at 1 because args[0] is the server address.
            for (int i = 1; i < args.Length; i++)
            {
                string module = await zensaDex.GetModule(args[i]);
                Console.WriteLine(args[i] + ": " + QMCLib.EscapeQuotes(module));
            }
        }
    }
}
