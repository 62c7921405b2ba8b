/*
 * Builds route data and a route in the TxNode shapes TxRouteManager reads, hands them to the
 * shared manager, and prints what ResolveRoutes filled in. Traffic rules follow the same pattern:
 * a node goes to SetTrafficRules and the manager's properties are read back. A traffic segment
 * then makes a round trip through ToTxNode and FromTxNode. The calls must run in this order,
 * because ResolveRoutes can only find edges and names that AppendRouteData has already stored.
 */
using System;
using System.Collections.Generic;
using AlroVia.Modules.Generic;
using AlroVia.Modules.NavCore;

namespace AlroVia.Modules.NavCore.Example
{
    /// <summary>
    /// What a navigation client does with NavCore: route data and a route as the server sends them,
    /// traffic rules, and a traffic segment stored and read back.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            TxRouteManager manager = TxRouteManager.GetInstance();

            // Route data: three edge records back to back, then the street names with their ids.
            List<byte> records = new List<byte>();
            // The records are appended back to back with no separator, because the reader moves
            // one offset from record to record. Edge 1 moves along latitude only, from 4000000 to
            // 4000450, so its length is 450; edge 3 has length 1000 the same way.
            records.AddRange(Edge.ToBinaryBuffer(new Edge { ID = 1, StreetNameID = 10, StreetAliasID = NavConstants.NULL_ID,
                SpeedLimit = 50, Points = new[] { 4000000, -7400000, 4000450, -7400000 } }));
            records.AddRange(Edge.ToBinaryBuffer(new Edge { ID = 2, StreetNameID = 11, StreetAliasID = 12,
                SpeedLimit = 70, Points = new[] { 4000450, -7400000, 4000450, -7399000, 4000500, -7398500 } }));
            records.AddRange(Edge.ToBinaryBuffer(new Edge { ID = 3, StreetNameID = 11, StreetAliasID = 12,
                SpeedLimit = 70, Points = new[] { 4000500, -7398500, 4001500, -7398500 } }));
            TxNode edgeNode = new TxNode();
            edgeNode.setBinData(records.ToArray());
            TxNode nameNode = new TxNode();
            // The twelve bytes are three four-byte ids, least significant byte first: 10, 11 and
            // 12. The messages added next pair with these ids by position, so 10 is "Main St" and
            // 12 is "Harbor Rd".
            nameNode.setBinData(new byte[] { 10, 0, 0, 0, 11, 0, 0, 0, 12, 0, 0, 0 });
            nameNode.addMsg("Main St");
            nameNode.addMsg("Route 9");
            nameNode.addMsg("Harbor Rd");
            TxNode routeData = new TxNode();
            routeData.addChild(edgeNode);
            routeData.addChild(nameNode);
            // Edges are in child 0 and names in child 1, which is the layout AppendRouteData takes
            // here and in the manager tests.
            manager.AppendRouteData(routeData);

            // A route of three segments; the last names edge 4, which was not sent.
            TxNode routeNode = new TxNode();
            // Value 0 is the type tag that TxNode.getNodeType returns.
            routeNode.addValue(2);
            routeNode.addValue(1);
            routeNode.addValue(176565000000L);
            routeNode.addValue(0);
            routeNode.addValue(0);
            // Each segment becomes a child in route order. Once resolved, DistanceToDest sums the
            // lengths from a segment to the end: 2500, 2000 and 800.
            routeNode.addChild(SegmentNode(500, 10, NavConstants.NULL_ID, 1));
            routeNode.addChild(SegmentNode(1200, 11, 12, 2, 3));
            routeNode.addChild(SegmentNode(800, 10, NavConstants.NULL_ID, 4));
            Route route = new Route();
            route.FromTxNode(routeNode);
            manager.SetRoutes(new[] { route });
            // ResolveRoutes looks up names and edges for the stored routes. Segment 3 stays
            // unresolved because edge 4 was never appended.
            manager.ResolveRoutes();

            foreach (RouteSegment seg in route.RouteSegments)
            {
                // A NULL_ID alias resolves to a null StreetAlias, so segments 1 and 3 print an
                // empty alias.
                Console.WriteLine("Segment {0} / {1}: length {2}, to destination {3}, edges resolved: {4}",
                    seg.StreetName, seg.StreetAlias, seg.Length, seg.DistanceToDest, seg.IsEdgeResolved);
                // An unresolved segment keeps Edges null, and this check keeps the inner loop from
                // failing on segment 3.
                if (seg.Edges != null)
                {
                    foreach (Edge edge in seg.Edges)
                    {
                        Console.WriteLine("  edge {0}: length {1}", edge.ID, edge.Length);
                    }
                }
            }
            // This prints 1, since segment 3 (index 2) names an unknown edge.
            Console.WriteLine("Last resolved segment: {0}", route.GetLastResolvedSegmentIndex(0));

            // Traffic rules.
            TxNode rules = new TxNode();
            rules.addChild(new TxNode());
            // The order is retrieval frequency, first alert delay, group distance, max alert
            // distance and logo flag. Only child 0 is read.
            foreach (long value in new long[] { 600, 30, 1500, 15000, 1 })
            {
                rules.childAt(0).addValue(value);
            }
            manager.SetTrafficRules(rules);
            Console.WriteLine("Traffic alerts: every {0} s, first after {1} s, grouped within {2}, up to {3}, logo {4}",
                manager.AlertRetrievalFrequency, manager.FirstAlertDelay, manager.GroupDistance,
                manager.MaxAlertDistance, manager.ShowTrafficLogo);

            // A traffic segment with one incident, stored and read back.
            TrafficSegment traffic = new TrafficSegment { Name = "Route 9 eastbound", Delay = 240 };
            traffic.TMCIDs.Add("120+04567");
            traffic.TMCIDs.Add("120+04568");
            traffic.Incidents.Add(new TrafficIncident { Type = NavConstants.TYPE_ACCIDENT,
                Severity = NavConstants.SEVERITY_MAJOR, Msg = "Accident, right lane blocked", CrossStreet = "Harbor Rd" });
            TrafficSegment read = new TrafficSegment();
            read.FromTxNode(traffic.ToTxNode());
            Console.WriteLine("Traffic on {0}: delay {1} s, TMC {2}", read.Name, read.Delay, string.Join(", ", read.TMCIDs));
            Console.WriteLine("  incident: {0} at {1}", read.Incidents[0].Msg, read.Incidents[0].CrossStreet);
        }

        /// <summary>
        /// Builds a RouteSegment holding only the fields this route needs and returns its node.
        /// Because the edge ids come through params, one call can list several edges.
        /// </summary>
        private static TxNode SegmentNode(int length, int nameId, int aliasId, params int[] edgeIDs)
        {
            RouteSegment seg = new RouteSegment { Length = length, StreetNameID = nameId, StreetAliasID = aliasId,
                EdgeIDs = edgeIDs };
            return seg.ToTxNode();
        }
    }
}
