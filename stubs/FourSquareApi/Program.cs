// Starts the stand-in for the Foursquare v2 API: dotnet run -- [data file] [prefix]
using System;
using System.IO;
using System.Threading;

namespace FourSquareApi
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string dataFile = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data.json");
            string prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:5080/";
            new FourSquareApiServer(dataFile, prefix).Start();
            Console.WriteLine(string.Format("Foursquare API stand-in listening on {0}", prefix));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
