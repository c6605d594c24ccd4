/*
 * Tests TrackItem and PathItem in two ways. The first round-trips each through ToJsonEntry and
 * FromJsonEntry and compares every property. The second checks the order of PropertyChanged events
 * as properties are set.
 */
using System;
using System.Collections.Generic;
using ProjectOwl;
using Xunit;

namespace ProjectOwl.Tests
{
    public class ItemTests
    {
        [Fact]
        public void ItemsComeBackFromTheirJsonEntries()
        {
            // The milliseconds in ItemAddedDate test that no precision is lost. A DateTime is kept
            // as its "o" round-trip string, which carries the 250 ms, so Assert.Equal on ticks
            // holds exactly.
            var track = new TrackItem()
            {
                Name = "운동화",
                CourierCorporation = CourierCorporation.CJGLS,
                TrackItemNumber = "812345678901",
                ItemAddedDate = new DateTime(2012, 3, 17, 12, 10, 30, 250),
                LastTrackedCount = 3
            };
            // FromJsonEntry is called on a fresh instance and its return value is cast. The test
            // reads the returned object, not the receiver.
            var trackBack = (TrackItem)new TrackItem().FromJsonEntry(track.ToJsonEntry());

            Assert.Equal(track.Name, trackBack.Name);
            // The enum is stored as its int, so this checks the int maps back to the same member.
            Assert.Equal(track.CourierCorporation, trackBack.CourierCorporation);
            Assert.Equal(track.TrackItemNumber, trackBack.TrackItemNumber);
            Assert.Equal(track.ItemAddedDate, trackBack.ItemAddedDate);
            Assert.Equal(track.LastTrackedCount, trackBack.LastTrackedCount);

            var path = new PathItem()
            {
                Terminal = "군포터미널",
                State = CourierState.GetOnToTrunk,
                ArrivalTime = new DateTime(2012, 3, 17, 23, 30, 0)
            };
            var pathBack = (PathItem)new PathItem().FromJsonEntry(path.ToJsonEntry());

            Assert.Equal(path.Terminal, pathBack.Terminal);
            Assert.Equal(path.State, pathBack.State);
            Assert.Equal(path.ArrivalTime, pathBack.ArrivalTime);
        }

        [Fact]
        public void SettingAPropertyNotifiesItsOwnName()
        {
            // A list records each notified name in order, so missing, repeated or extra events all
            // fail the final comparison.
            var changed = new List<string>();

            var track = new TrackItem();
            track.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            track.Name = "운동화";
            track.CourierCorporation = CourierCorporation.CJGLS;
            track.TrackItemNumber = "812345678901";
            track.ItemAddedDate = DateTime.Now;
            track.LastTrackedCount = 3;

            var path = new PathItem();
            path.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            path.Terminal = "군포터미널";
            path.State = CourierState.GetOnToTrunk;
            path.ArrivalTime = DateTime.Now;

            // Each setter must raise exactly one event carrying its own property name, with no
            // extra notifications for other properties.
            Assert.Equal(new[] { "Name", "CourierCorporation", "TrackItemNumber", "ItemAddedDate", "LastTrackedCount",
                "Terminal", "State", "ArrivalTime" }, changed);
        }
    }
}
