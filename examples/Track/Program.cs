/*
 * Tracks one parcel from the command line: the first argument names a CourierCorporation value and
 * the second is the tracking number. It prints the courier's tracking page address, then asks
 * Tracker.SharedTracker to track the item. The callback hands back the path through a captured
 * variable and a ManualResetEvent, and Main blocks on that event. It then prints either a fallback
 * message or one line per path item.
 */
using System;
using System.Threading;
using ProjectOwl;

namespace Track
{
    class Program
    {
        static int Main(string[] args)
        {
            // Exit code 2 marks a usage error, and 1 means no result arrived in time.
            if (args.Length != 2)
            {
                Console.WriteLine("usage: Track <CourierCorporation> <number>");
                return 2;
            }

            // Enum.Parse is case-sensitive here and throws on a name that isn't a
            // CourierCorporation member. The number doubles as the display name.
            var item = new TrackItem()
            {
                Name = args[1],
                CourierCorporation = (CourierCorporation)Enum.Parse(typeof(CourierCorporation), args[0]),
                TrackItemNumber = args[1],
                ItemAddedDate = DateTime.Now
            };

            var address = Tracker.GetTrackingWebsiteAddress(item.CourierCorporation, item.TrackItemNumber);
            Console.WriteLine(address);

            // The event, not this variable, tells "no callback yet" apart from "callback delivered
            // null".
            PathItem[] path = null;
            var parsed = new ManualResetEvent(false);
            Tracker.SharedTracker.Tracking(item, items =>
            {
                path = items;
                parsed.Set();
            });

            // a site that doesn't answer holds the request until it times out, so the wait is bounded
            if (!parsed.WaitOne(TimeSpan.FromSeconds(30)))
            {
                Console.WriteLine("No tracking result came from the courier's site.");
                return 1;
            }

            // A null result is the case the tests expect for a courier without a parser, such as
            // UPS.
            if (path == null)
            {
                Console.WriteLine("{0} can't be tracked here: open {1}", item.CourierCorporation, address);
                return 0;
            }

            foreach (var pathItem in path)
                Console.WriteLine("{0:yyyy-MM-dd HH:mm}  {1}  {2}", pathItem.ArrivalTime, pathItem.Terminal, pathItem.State);
            // The tests show LastTrackedCount ends up equal to the number of path rows after
            // tracking.
            Console.WriteLine("LastTrackedCount: {0}", item.LastTrackedCount);

            return 0;
        }
    }
}
