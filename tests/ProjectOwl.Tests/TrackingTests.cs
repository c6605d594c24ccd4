/*
 * Runs Tracker.SharedTracker.Tracking against a local HTTP server. That server answers with stored
 * pages from the "pages" folder, keyed by host and number, or 404 when no page exists. The checks
 * cover the parsed path rows and LastTrackedCount, a null result for a courier without a parser,
 * and the single fallback item for a page without rows. A last test covers how status words map to
 * CourierState.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ProjectOwl;
using Xunit;

namespace ProjectOwl.Tests
{
    public class TrackingTests
    {
        static TrackingTests()
        {
            // the courier sites' stand-in, reached as the proxy that http_proxy names in a run
            var site = CourierSite.Program.Start(Path.Combine(AppContext.BaseDirectory, "pages"), 0);
            // The default proxy is process-wide, so requests that use it go to the local server
            // instead of the courier.
            WebRequest.DefaultWebProxy = new WebProxy("http://" + site.LocalEndpoint);
        }

        static PathItem[] Track(TrackItem item)
        {
            // A TaskCompletionSource turns the callback into a task. TrySetResult ignores any
            // second call instead of throwing.
            var parsed = new TaskCompletionSource<PathItem[]>();
            Tracker.SharedTracker.Tracking(item, items => parsed.TrySetResult(items));
            // The 10-second wait fails the test with a message rather than hanging when the
            // callback never comes. A null result passes through to the caller.
            Assert.True(parsed.Task.Wait(TimeSpan.FromSeconds(10)), "parseComplete was never called");
            return parsed.Task.Result;
        }

        /// <summary>
        /// Each row is "time|terminal|state" in page order. The row count varies by courier, which
        /// is why the rows arrive as params.
        /// </summary>
        [Theory]
        [InlineData(CourierCorporation.HanjinExpress, "412345678901",
            "2012-03-05 10:20|서울중구|Picking", "2012-03-05 22:40|대전HUB|GetOnToTrunk", "2012-03-06 08:15|부산해운대|DeliveryStart")]
        [InlineData(CourierCorporation.KGBYellowCapExpress, "212345678901",
            "2012-03-07 09:10|수원영통|Picking", "2012-03-07 20:30|수원터미널|GetOnToTrunk", "2012-03-08 15:05|광주북구|DeliveryComplete")]
        [InlineData(CourierCorporation.Innogis, "312345678901",
            "2012-03-09 11:00|인천남동|Picking", "2012-03-10 02:45|옥천터미널|GetOffToTrunk", "2012-03-10 09:30|청주흥덕|DeliveryStart")]
        [InlineData(CourierCorporation.CJKoreaExpress, "612345678901",
            "2012-03-11 13:25|안양동안|Picking", "2012-03-12 04:10|대구터미널|GetOffToTrunk", "2012-03-12 17:50|대구수성|DeliveryComplete")]
        [InlineData(CourierCorporation.KGBExpress, "512345678901",
            "2012-03-13 10:00|강남지점|Storaged", "2012-03-14 08:40|전주지점|DeliveryStart")]
        [InlineData(CourierCorporation.DongbuExpress, "712345678901",
            "2012-03-15 14:20|용인기흥|Picking", "2012-03-16 07:55|울산남구|DeliveryStart", "2012-03-16 16:05|울산남구|DeliveryComplete")]
        [InlineData(CourierCorporation.CJGLS, "812345678901",
            "2012-03-17 12:10|안산지점|Picking", "2012-03-17 23:30|군포터미널|GetOnToTrunk", "2012-03-18 09:00|제주지점|Unknown")]
        [InlineData(CourierCorporation.LogenExpress, "912345678901",
            "2012-03-19 16:45|성남분당|Picking", "2012-03-20 01:30|이천허브|GetOffToTrunk")]
        public void TrackingParsesTheCouriersPage(CourierCorporation corp, string number, params string[] rows)
        {
            // Name and ItemAddedDate stay at their defaults, since the rows don't depend on them.
            var item = new TrackItem() { CourierCorporation = corp, TrackItemNumber = number };

            var path = Track(item);

            // Formatting every item into the row shape lets one ordered, element-by-element
            // comparison cover all three fields at once.
            Assert.Equal(rows, path.Select(p => string.Format("{0:yyyy-MM-dd HH:mm}|{1}|{2}", p.ArrivalTime, p.Terminal, p.State)));
            // Tracking must leave LastTrackedCount equal to the number of rows parsed.
            Assert.Equal(rows.Length, item.LastTrackedCount);
        }

        [Fact]
        public void CourierWithoutParserGetsNull()
        {
            // An unsupported courier still calls back, and with null; a missing callback would
            // instead fail the wait in Track.
            Assert.Null(Track(new TrackItem() { CourierCorporation = CourierCorporation.UPS, TrackItemNumber = "1Z999" }));
        }

        /// <summary>
        /// All three cases expect the same result. The comment below marks the two numbers that get
        /// a 404.
        /// </summary>
        [Theory]
        [InlineData(CourierCorporation.LogenExpress, "900000000000")]
        // no page for the number: the site answers 404, on an EUC-KR and on a UTF-8 courier
        [InlineData(CourierCorporation.LogenExpress, "100000000000")]
        [InlineData(CourierCorporation.Innogis, "100000000000")]
        public void PageWithoutTableGivesOneUnknownItem(CourierCorporation corp, string number)
        {
            // LastTrackedCount starts at 5, so the final assertion proves tracking reset it to 0
            // rather than leaving a default.
            var item = new TrackItem() { CourierCorporation = corp, TrackItemNumber = number, LastTrackedCount = 5 };

            var path = Track(item);

            // The fallback is exactly one item, carrying this terminal word and the Unknown state.
            Assert.Equal("없음", Assert.Single(path).Terminal);
            Assert.Equal(CourierState.Unknown, path[0].State);
            Assert.Equal(0, item.LastTrackedCount);
        }

        [Fact]
        public void StateWordsMapByTheFirstRuleThatHolds()
        {
            // Each pair is a status word and the state it must map to. The last word matches no
            // rule and must give Unknown.
            var words = new[]
            {
                Tuple.Create("집하", CourierState.Picking), Tuple.Create("집화처리", CourierState.Picking),
                Tuple.Create("간선상차", CourierState.GetOnToTrunk), Tuple.Create("터미널출고", CourierState.GetOnToTrunk), Tuple.Create("HUB IN", CourierState.GetOnToTrunk),
                Tuple.Create("간선하차", CourierState.GetOffToTrunk), Tuple.Create("터미널입고", CourierState.GetOffToTrunk), Tuple.Create("HUB OUT", CourierState.GetOffToTrunk),
                Tuple.Create("배송출발", CourierState.DeliveryStart), Tuple.Create("사원출고", CourierState.DeliveryStart), Tuple.Create("배송출고", CourierState.DeliveryStart),
                Tuple.Create("영업소입고", CourierState.Storaged),
                Tuple.Create("배송완료", CourierState.DeliveryComplete),
                Tuple.Create("배송지연", CourierState.Unknown),
            };

            foreach (var word in words)
                Assert.True(word.Item2 == CourierStateChanger.StateChange(word.Item1), word.Item1);
        }
    }
}
