using System;
using FourSquare.Core;
using FourSquare.Domain.Entities;

namespace Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // Defaults to the address FourSquareApi.Program listens on when it has no prefix
            // argument, without its trailing slash.
            APIAccess.Host = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
            FourSquareCore core = new FourSquareCore("demo-client", "demo-secret", "anna-token");

            Console.WriteLine("Venues near Berlin:");
            foreach (Venue venue in core.GetNearVenue("Berlin"))
                Console.WriteLine(string.Format("  {0} ({1}), {2}", venue.Name, venue.Id, venue.Location.Address));

            Console.WriteLine("Newest tips of Café Einstein:");
            foreach (Tip tip in core.GetVenueTips("v1").Items)
                Console.WriteLine(string.Format("  {0:yyyy-MM-dd}: {1}", DateTimeOffset.FromUnixTimeSeconds(tip.CreatedAt), tip.Text));

            // Trending lists only venues whose hereNow is above zero, so checking in first raises
            // v5 enough to appear.
            core.CheckIn("v5");
            Console.WriteLine("Trending in Paris after a check-in at Le Comptoir:");
            foreach (Venue venue in core.GetTrendingVenue(48.853, 2.34))
                Console.WriteLine(string.Format("  {0} ({1})", venue.Name, venue.Id));
        }
    }
}
