/*
 * Round-trips a traffic segment, with its numbers, name, TMC ids and one incident, through
 * ToTxNode and FromTxNode. Incidents travel inside the segment's node, so the incident fields are
 * checked as well. A second test writes an incident with only LocationAudio set. It checks that
 * the audio lands in the same slot on reading, and that a node of another type leaves an incident
 * unchanged.
 */
using AlroVia.Modules.Generic;
using AlroVia.Modules.NavCore;
using Xunit;

namespace AlroVia.Modules.NavCore.Tests
{
    public class TrafficTests
    {
        [Fact]
        public void TrafficSegmentRoundTripsThroughItsNode()
        {
            TxNode street = new TxNode();
            street.addMsg("street");
            TxNode location = new TxNode();
            location.addMsg("location");
            TrafficSegment segment = new TrafficSegment { Length = 1200, PostedSpeed = 65, Delay = 90, TravelTime = 140,
                AvgSpeed = 40, SlowestSpeed = 12, JamTrend = -1, Time = 1765650000000L, Name = "I-95 N" };
            segment.TMCIDs.Add("120+04567");
            segment.TMCIDs.Add("120+04568");
            // Id 5000000000 is beyond the int range, so the round trip has to keep it as a long.
            segment.Incidents.Add(new TrafficIncident { Type = NavConstants.TYPE_ACCIDENT, Severity = 2, LaneClosed = 1,
                Id = 5000000000L, Latitude = 4000050, Longitude = -7399000, Delay = 300, EdgeId = 201,
                Msg = "Accident", CrossStreet = "Exit 12", StreetAudio = street, LocationAudio = location });

            TrafficSegment read = new TrafficSegment();
            read.FromTxNode(segment.ToTxNode());

            // JamTrend -1 checks that a negative value comes back with its sign.
            Assert.Equal(new long[] { 1200, 65, 90, 140, 40, 12, -1, 1765650000000L }, new long[] { read.Length,
                read.PostedSpeed, read.Delay, read.TravelTime, read.AvgSpeed, read.SlowestSpeed, read.JamTrend, read.Time });
            Assert.Equal("I-95 N", read.Name);
            Assert.Equal(new[] { "120+04567", "120+04568" }, read.TMCIDs);
            TrafficIncident incident = Assert.Single(read.Incidents);
            Assert.Equal(new long[] { 1, 2, 1, 5000000000L, 4000050, -7399000, 300, 201 }, new long[] { incident.Type,
                incident.Severity, incident.LaneClosed, incident.Id, incident.Latitude, incident.Longitude,
                incident.Delay, incident.EdgeId });
            Assert.Equal("Accident", incident.Msg);
            Assert.Equal("Exit 12", incident.CrossStreet);
            // Assert.Same shows the audio nodes come back as the very objects written, not rebuilt
            // copies.
            Assert.Same(street, incident.StreetAudio);
            Assert.Same(location, incident.LocationAudio);
        }

        [Fact]
        public void LocationAudioWithoutStreetAudioReadsBackAsLocationAudio()
        {
            TxNode location = new TxNode();
            location.addMsg("location");
            TrafficIncident incident = new TrafficIncident { Msg = "Closed", LocationAudio = location };

            TrafficIncident read = new TrafficIncident();
            read.FromTxNode(incident.ToTxNode());
            Assert.Same(location, read.LocationAudio);
            // With StreetAudio unset, the location node is not moved into StreetAudio on reading.
            Assert.NotSame(location, read.StreetAudio);

            read.FromTxNode(new TrafficSegment().ToTxNode()); // a node of another type changes nothing
            // The fields from the first read are still in place after the second call.
            Assert.Equal("Closed", read.Msg);
            Assert.Same(location, read.LocationAudio);
        }
    }
}
