/*
 * Checks that Tracker's static courier table is indexed by enum value, and checks the support flag
 * and page address for two couriers.
 */
using System;
using ProjectOwl;
using Xunit;

namespace ProjectOwl.Tests
{
    public class TrackerTests
    {
        [Fact]
        public void CourierLookupsFollowTheEnum()
        {
            // Each enum value's int must be the index of its own entry, so the table's order has
            // to follow the enum.
            foreach (CourierCorporation corp in Enum.GetValues(typeof(CourierCorporation)))
                Assert.Equal(corp, Tracker.CourierCorporations[(int)corp].Corporation);

            Assert.True(Tracker.IsItemTrackingSupport(CourierCorporation.LogenExpress));
            Assert.False(Tracker.IsItemTrackingSupport(CourierCorporation.E_Post));
            Assert.Equal("http://www.ilogen.com/ilogen.web.new/TRACE/AuctionTrace.aspx?slipno=912345678901",
                Tracker.GetTrackingWebsiteAddress(CourierCorporation.LogenExpress, "912345678901"));
        }
    }
}
