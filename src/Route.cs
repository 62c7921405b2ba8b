using System;
using System.Linq;
using AlroVia.Modules.Generic;

namespace AlroVia.Modules.NavCore
{
    /// <summary>
    /// Ordered list of segments from start to destination, since DistanceToDest is summed from the
    /// last segment back.
    /// </summary>
    public class Route
    {
        #region RouteProperty

        private RouteSegment[] _segments;

        public RouteSegment[] RouteSegments
        {
            set { _segments = value; }
            get { return _segments; }
        }

        public int RouteID { set; get; }

        public int OriginVn { set; get; }

        public int OriginVe { set; get; }

        public int OriginSecTimeStamp { set; get; }

        #endregion

        public int WalkBackTolerance { set; get; }

        public Route()
        {
            RouteID = 0;
        }

        private bool IsRouteComplete()
        {
            bool result = false;
            // After ResolveMapReferences, the last segment's DistanceToDest is its own Length, so
            // this holds. An empty route returns false.
            if (_segments.Length > 0)
            {
                RouteSegment seg = _segments[_segments.Length - 1];
                // This should be true even in a partial route.
                result = seg.DistanceToDest == seg.Length;
            }
            return result;
        }

        //*********************************
        // Index of the last segment, from startIndex on, whose edges are resolved.
        //*********************************
        public int GetLastResolvedSegmentIndex(int startIndex)
        {
            // Stops at the first unresolved segment. Flags T, T, F, T from start 0 give 1, and an
            // unresolved start segment gives startIndex - 1. Resolved segments past a gap are not
            // counted.
            for (int i = startIndex; i < _segments.Length; i++)
            {
                if (!_segments[i].IsEdgeResolved)
                {
                    return i - 1;
                }
            }
            return _segments.Length - 1;
        }

        //**********
        // A Route exists as a TxNode for easy serialization to and from storage.
        //**********
        public virtual TxNode ToTxNode()
        {
            TxNode routeNode = new TxNode();
            // 2 marks a route node. FromTxNode checks it and reads the next four values in this
            // order.
            routeNode.addValue(2L);
            routeNode.addValue(RouteID);
            // Multiplied in long arithmetic, so large timestamps do not overflow int. FromTxNode
            // divides by 100, so the round trip is exact.
            routeNode.addValue(OriginSecTimeStamp * 100L);
            routeNode.addValue(OriginVn);
            routeNode.addValue(OriginVe);

            for (int j = 0; j < _segments.Length; j++)
            {
                routeNode.addChild(_segments[j].ToTxNode());
            }
            return routeNode;
        }

        //**********
        // A Route exists as a TxNode for easy serialization to and from storage.
        //**********
        public virtual void FromTxNode(TxNode txNode)
        {
            // Nodes not starting with 2 are ignored and leave the route as it was.
            if (2L == txNode.valueAt(0))
            {
                byte i = 1;
                RouteID = (int)txNode.valueAt(i++);
                OriginSecTimeStamp = (int)(txNode.valueAt(i++) / 100);
                OriginVn = (int)txNode.valueAt(i++);
                OriginVe = (int)txNode.valueAt(i);
                int childNodes = txNode.getChildrenCount();
                // Replaces any existing segments, one per child in order.
                _segments = new RouteSegment[childNodes];
                for (int j = 0; j < childNodes; j++)
                {
                    _segments[j] = new RouteSegment();
                    _segments[j].FromTxNode(txNode.childAt(j));
                }
            }
        }

        public static void AppendEdgeToRoute(Route route, TxNode txNode)
        {
            // Child i of txNode must belong to segment i, so txNode needs at least as many
            // children as there are segments.
            for (int i = 0; i < route._segments.Length; i++)
            {
                RouteSegment.AppendEdgeToSegment(txNode.childAt(i), route._segments[i]);
            }
        }

        public static void ExtractEdgeFromTxnode(Route route, TxNode txNode)
        {
            for (int i = 0; i < route._segments.Length; i++)
            {
                RouteSegment.ExtractEdgeFromTxnode(txNode.childAt(i), route._segments[i]);
            }
        }

        //**********
        // Route has references to map objects, but only as indices. We need to translate to locations on the map.
        //**********
        public void ResolveMapReferences(TxRouteManager routeManager)
        {
            int i;
            // Resolve segements' map references.
            for (i = 0; i < _segments.Length; i++)
            {
                // A segment that fails to resolve keeps IsEdgeResolved false, and the distance
                // pass still runs.
                _segments[i].ResolveEdgeReferences(routeManager, i == _segments.Length - 1);
            }
            int dist = 0;

            // Calculate distance to dest for segments from end to start.
            for (i = _segments.Length - 1; i >= 0; i--)
            {
                dist += _segments[i].Length;
                _segments[i].DistanceToDest = dist;
            }
        }
    }
}
