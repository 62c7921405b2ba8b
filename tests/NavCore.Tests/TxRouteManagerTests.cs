/*
 * Exercises the singleton TxRouteManager, so state from one test is visible to the next.
 * ClearRoutes and ClearAudioRules are called first where a test needs an empty start. The route
 * test appends edges and names, then resolves a route: names, edges, distances to destination and
 * the unresolved tail. The other tests cover traffic rules and their defaults, how threshold
 * values and typed children fill their tables, and which audio nodes are accepted.
 */
using System.Linq;
using AlroVia.Modules.Generic;
using AlroVia.Modules.NavCore;
using Xunit;

namespace AlroVia.Modules.NavCore.Tests
{
    // Every test here shares TxRouteManager.GetInstance(); xunit runs them one after another.
    public class TxRouteManagerTests
    {
        /// <summary>
        /// The first value given becomes the node's type tag.
        /// </summary>
        private static TxNode Node(params long[] values)
        {
            TxNode node = new TxNode();
            foreach (long value in values)
            {
                node.addValue(value);
            }
            return node;
        }

        /// <summary>
        /// Builds a two-point edge that runs 100 units along latitude from lat.
        /// </summary>
        private static byte[] EdgeRecord(int id, int nameId, int aliasId, int speedLimit, int lat)
        {
            return Edge.ToBinaryBuffer(new Edge { ID = id, StreetNameID = nameId, StreetAliasID = aliasId,
                SpeedLimit = speedLimit, Points = new[] { lat, -7400000, lat + 100, -7400000 } });
        }

        [Fact]
        public void RouteDataResolvesRoutesUpToTheFirstUnknownEdge()
        {
            TxRouteManager manager = TxRouteManager.GetInstance();
            manager.ClearRoutes();
            TxNode edges = new TxNode();
            // Id 1 appears twice with different speed limits, names and aliases.
            edges.setBinData(EdgeRecord(1, 10, NavConstants.NULL_ID, 50, 4000000)
                .Concat(EdgeRecord(2, 11, 10, 60, 4000100))
                .Concat(EdgeRecord(1, 11, 11, 30, 4000000)).ToArray());
            TxNode names = new TxNode();
            names.setBinData(new byte[] { 10, 0, 0, 0, 11, 0, 0, 0 });
            names.addMsg("Main St");
            names.addMsg("Route 9");
            TxNode data = new TxNode();
            data.addChild(edges);
            data.addChild(names);
            manager.AppendRouteData(data);

            Assert.Equal(50, manager.GetEdge(1).SpeedLimit); // the first record of an id wins
            Assert.Null(manager.GetEdge(99));
            // Id 12 was never sent, so no string exists for it.
            Assert.Null(manager.GetString(12));

            // Segment 2 lists edge 2 before edge 1. Segment 3 names edge 99, which was never
            // appended.
            Route route = new Route { RouteSegments = new[] {
                new RouteSegment { EdgeIDs = new[] { 1 }, StreetNameID = 10, StreetAliasID = 11, Length = 100 },
                new RouteSegment { EdgeIDs = new[] { 2, 1 }, StreetNameID = 11, StreetAliasID = NavConstants.NULL_ID, Length = 200 },
                new RouteSegment { EdgeIDs = new[] { 99 }, StreetNameID = 10, Length = 300 } } };
            manager.SetRoutes(new[] { route });
            manager.ResolveRoutes();

            RouteSegment[] segments = route.RouteSegments;
            Assert.Equal(new[] { "Main St", "Route 9" }, new[] { segments[0].StreetName, segments[0].StreetAlias });
            // A NULL_ID alias gives a null StreetAlias.
            Assert.Null(segments[1].StreetAlias);
            Assert.Equal(new[] { 2, 1 }, segments[1].Edges.Select(e => e.ID));
            Assert.Equal(new[] { "Route 9", "Main St" }, new[] { segments[1].Edges[0].StreetName, segments[1].Edges[0].StreetAlias });
            // Each distance sums the lengths from that segment to the end: 100+200+300 = 600,
            // 200+300 = 500, and 300.
            Assert.Equal(new[] { 600, 500, 300 }, segments.Select(s => s.DistanceToDest));
            Assert.Equal(new[] { true, true, false }, segments.Select(s => s.IsEdgeResolved));
            Assert.Null(segments[2].Edges);
            // Searching from index 0, segment index 1 is the last one resolved, because index 2
            // names an unknown edge.
            Assert.Equal(1, route.GetLastResolvedSegmentIndex(0));

            // ClearRoutes also drops the stored edges and names, so later lookups return null.
            manager.ClearRoutes();
            Assert.Null(manager.GetEdge(1));
            Assert.Null(manager.GetString(10));
        }

        [Fact]
        public void TrafficRulesComeFromTheFirstChildAndFallBackToDefaults()
        {
            TxRouteManager manager = TxRouteManager.GetInstance();
            TxNode rules = new TxNode();
            rules.addChild(Node(600, 30, 1000, 5000, 1));
            manager.SetTrafficRules(rules);
            // Child 0's values land in order: frequency, first delay, group distance, max distance
            // and logo flag.
            Assert.Equal(new[] { 600, 30, 1000, 5000, 1 }, new[] { manager.AlertRetrievalFrequency,
                manager.FirstAlertDelay, manager.GroupDistance, manager.MaxAlertDistance, manager.ShowTrafficLogo });

            TxNode empty = new TxNode();
            empty.addChild(new TxNode());
            // A child with no values puts every traffic rule back to its default.
            manager.SetTrafficRules(empty);
            Assert.Equal(new[] { 300, 70, 2000, 20000, 0 }, new[] { manager.AlertRetrievalFrequency,
                manager.FirstAlertDelay, manager.GroupDistance, manager.MaxAlertDistance, manager.ShowTrafficLogo });
        }

        [Fact]
        public void ThresholdRulesFillTheirSlotsAndTypedChildrenFillTheOtherRules()
        {
            TxRouteManager manager = TxRouteManager.GetInstance();
            // These are the tuning rules before any threshold node has replaced them.
            Assert.Equal(new short[] { 1, 12, 4, -4, 100, 120, 150, 2, 1, 4, 3, 2 }, manager.TuningRules);

            // Value 0 is the type tag. Values 1 to 18 fill slots 0 to 17, with 300 placed at value
            // 13.
            TxNode node = Node(0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 300, 14, 15, 16, 17, 18);
            TxNode first = Node(0);
            // The child tagged 0 adds 24 more values in slots 18 to 41, so the total is 18 + 24 =
            // 42.
            for (int i = 1; i <= 24; i++)
            {
                first.addValue(100 + i);
            }
            node.addChild(first);
            // The children tagged 26, 16 and 57 set the regainer, zoom and tuning rules from their
            // values after the tag.
            node.addChild(Node(26, 7, 8));
            node.addChild(Node(16, 9));
            node.addChild(Node(57, -5, 6));
            manager.SetThresholdRules(node);

            Assert.Equal(42, manager.ThresholdRules.Count);
            Assert.Equal(1, manager.ThresholdRules[0]);
            // 300 kept as a byte is 300 - 256 = 44.
            Assert.Equal(44, manager.ThresholdRules[12]); // values 13 to 18 are kept as bytes
            Assert.Equal(18, manager.ThresholdRules[17]);
            // The child's first value, 101, lands at slot 18; 111 lands at 28 and 124 at 41.
            Assert.Equal(101, manager.ThresholdRules[18]);
            Assert.Equal(111, manager.ThresholdRules[28]);
            Assert.Equal(124, manager.ThresholdRules[41]);
            Assert.Equal(new[] { 7, 8 }, manager.RegainerRules);
            Assert.Equal(new byte[] { 9 }, manager.ZoomRules);
            // The tuning rules are replaced as a whole by -5 and 6, not merged with the defaults.
            Assert.Equal(new short[] { -5, 6 }, manager.TuningRules);
        }

        [Fact]
        public void AudioRulesTakeOnlyANodeWithAChild()
        {
            TxRouteManager manager = TxRouteManager.GetInstance();
            // Clearing first keeps audio rules left by an earlier test from leaking in.
            manager.ClearAudioRules();
            TxNode rules = new TxNode();
            rules.addChild(new TxNode());
            TxNode numbers = new TxNode();
            numbers.addChild(new TxNode());
            manager.AudioRules = rules;
            manager.AudioNumberRules = numbers;

            // A node with no child is ignored, so the earlier nodes stay in place.
            manager.AudioRules = new TxNode();
            manager.AudioNumberRules = new TxNode();
            Assert.Same(rules, manager.AudioRules);
            Assert.Same(numbers, manager.AudioNumberRules);

            // ClearAudioRules sets both rule nodes back to null.
            manager.ClearAudioRules();
            Assert.Null(manager.AudioRules);
            Assert.Null(manager.AudioNumberRules);
        }
    }
}
