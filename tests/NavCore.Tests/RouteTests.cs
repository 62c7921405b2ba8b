/*
 * Writes a two-segment route with ToTxNode, and AppendEdgeToRoute adds the segments' edges into
 * that same node. Reading it back takes two steps: FromTxNode restores the route and its segments,
 * then ExtractEdgeFromTxnode attaches the edges. The checks cover the route header, every segment
 * field, edge ids, and the first edge's points and speed limit. They also cover audio nodes and
 * the cosine of latitude that only appears once edges are extracted.
 */
using System.Linq;
using AlroVia.Modules.Generic;
using AlroVia.Modules.NavCore;
using Xunit;

namespace AlroVia.Modules.NavCore.Tests
{
    public class RouteTests
    {
        [Fact]
        public void RouteAndItsEdgesRoundTripThroughOneNode()
        {
            TxNode action = new TxNode();
            action.addMsg("Turn left");
            Edge first = new Edge { ID = 5, StreetNameID = 3, StreetAliasID = NavConstants.NULL_ID, SpeedLimit = 40,
                Points = new[] { 4000000, -7400000, 4000030, -7400020 } };
            Edge second = new Edge { ID = 70000, StreetNameID = 4, StreetAliasID = 3, SpeedLimit = 110,
                RoadType = NavConstants.HIGHWAY, Points = new[] { 4000030, -7400020, 4009000, -7390000, 4009001, -7390000 } };
            Route route = new Route { RouteID = 17, OriginSecTimeStamp = 1765650000, OriginVn = -12, OriginVe = 34,
                RouteSegments = new[] {
                    new RouteSegment { Length = 40, TurnType = 2, RoadType = 4, SpeedLimit = 40, StreetNameID = 3,
                        StreetAliasID = NavConstants.NULL_ID, SegmentType = NavConstants.SEGMENT_TIGHT_TURN,
                        ActionAudio = action, EdgeIDs = new[] { 5 }, Edges = new[] { first } },
                    new RouteSegment { Length = 1500, TurnType = 1, RoadType = 2, SpeedLimit = 110, StreetNameID = 4,
                        StreetAliasID = 3, EdgeIDs = new[] { 70000 }, Edges = new[] { second } } } };

            TxNode node = route.ToTxNode();
            // Both the append here and the extraction below work on the one node that ToTxNode
            // returned.
            Route.AppendEdgeToRoute(route, node);
            Route read = new Route();
            read.FromTxNode(node);
            // Before its edges are extracted, a segment has no cosine of latitude and reads 0.
            Assert.Equal(0, read.RouteSegments[0].CosLat);
            Route.ExtractEdgeFromTxnode(read, node);

            Assert.Equal(new[] { 17, 1765650000, -12, 34 }, new[] { read.RouteID, read.OriginSecTimeStamp, read.OriginVn, read.OriginVe });
            Assert.Equal(2, read.RouteSegments.Length);
            for (int i = 0; i < 2; i++)
            {
                RouteSegment expected = route.RouteSegments[i];
                RouteSegment segment = read.RouteSegments[i];
                Assert.Equal(new[] { expected.Length, expected.TurnType, expected.RoadType, expected.SpeedLimit,
                    expected.StreetNameID, expected.StreetAliasID, expected.SegmentType }, new[] { segment.Length,
                    segment.TurnType, segment.RoadType, segment.SpeedLimit, segment.StreetNameID, segment.StreetAliasID,
                    segment.SegmentType });
                Assert.Equal(expected.EdgeIDs, segment.EdgeIDs);
                // Edges are compared by id. Points and speed limit are checked on each segment's
                // first edge only.
                Assert.Equal(expected.Edges.Select(e => e.ID), segment.Edges.Select(e => e.ID));
                Assert.Equal(expected.Edges[0].Points, segment.Edges[0].Points);
                Assert.Equal(expected.Edges[0].SpeedLimit, segment.Edges[0].SpeedLimit);
            }
            Assert.Equal("Turn left", read.RouteSegments[0].ActionAudio.msgAt(0));
            // Segment 2 never set an InfoAudio, yet it reads back as a node rather than null.
            Assert.NotNull(read.RouteSegments[1].InfoAudio);
            // After extraction, CosLat is the cosine of the first edge's first latitude, 40
            // degrees, scaled by 8192.
            Assert.Equal(TxMath.GetCosLat(4000000), read.RouteSegments[0].CosLat);
        }
    }
}
