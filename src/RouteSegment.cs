/*
 * Holds one stretch of a route: its scalar attributes, three audio TxNodes, and the IDs of the
 * edges it covers, which are later resolved into Edge objects. ToTxNode and FromTxNode round-trip
 * the scalars as values 1 to 7 after a leading 3, the audio as three children of the first child,
 * and the edge IDs as 4-byte binary data. AppendEdgeToSegment then adds the first edge child index
 * and the edge count as two more values, with one child per encoded edge; ExtractEdgeFromTxnode
 * reads those two values back to rebuild Edges. ResolveEdgeReferences fills in names and Edge
 * objects from a TxRouteManager and sets IsEdgeResolved, which Route.GetLastResolvedSegmentIndex
 * scans for.
 */
using System;
using AlroVia.Modules.Generic;

namespace AlroVia.Modules.NavCore
{
    public class RouteSegment
    {
        // This contains the edge shapes and data about them.
        private int _cosLat;
        private Edge[] _edges;
        private int[] _edgeIDs;

        public int CosLat
        {
            get
            {
                // Computed lazily from the first point of the first edge and cached. Zero also
                // means unset, so a computed cosine of 0 is recomputed on every read.
                if (_cosLat == 0 && _edges != null && _edges.Length > 0)
                {
                    _cosLat = TxMath.GetCosLat(Edges[0].Points[0]);
                }
                return _cosLat;
            }
            set
            {
                _cosLat = value;
            }
        }
        

        public Edge[] Edges
        {
            set { _edges = value; }
            get { return _edges; }
        }

        public int[] EdgeIDs
        {
            set { _edgeIDs = value; }
            get { return _edgeIDs; }
        }

        public int TurnType { set; get; }

        public int Length { set; get; }

        /// <summary>
        /// Route.ResolveMapReferences sets this to the sum of Length from this segment to the last
        /// one, so for lengths 100, 40 and 60 the values are 200, 100 and 60.
        /// </summary>
        public int DistanceToDest { set; get; }

        public int StreetNameID { set; get; }

        public int StreetAliasID { set; get; }

        public string StreetName { set; get; }

        public string StreetAlias { set; get; }

        public byte RoadType { set; get; }

        public byte SegmentType { set; get; }

        public int SpeedLimit { set; get; }

        public int RangeDeviationThreshold { set; get; }

        public byte HeadingDeviationThreshold { set; get; }

        // This is how close to the action edge (first edge on the next turn segment) we should come
        // before we prep the instruction
        public byte MinPrepareAudioTime { set; get; }

        // This is how close to the act edge we should be from a 2 segs away
        public byte MinPrepareAudioDistance { set; get; }

        // This is the minimum time the action must be complete by.
        public byte MinActionAudioTime { set; get; }

        // This is the min dist the action audio must be complete by
        public int MinActionAudioDistance { set; get; }

        // This is how close to the end of a segment we should be to start repeating the current
        // segment instruction. If playing twice would take longer than this time
        // this much time in seconds we may choose not to repeat an instruction
        public byte MinContinueTime { set; get; }

        public int MinContinueDistance { set; get; }

        public int InstructionLagDist { set; get; }  

        public int NewRouteThreshold { set; get; }

        public int RegainThreshold { set; get; }

        public int ADIRegainThreshold { set; get; }

        public bool IsNeedReadjustThresholds { set; get; }

        #region AudioProperty

        public TxNode ActionAudio { set; get; }

        public TxNode PrepAudio { set; get; }

        public TxNode InfoAudio { set; get; }

        public bool IsAudioResolved { set; get; }

        public bool IsPrepPlayed { set; get; }

        public bool IsActionPlayed { set; get; }

        public bool IsInfoPlayed { set; get; }

        /// <summary>
        /// Set only once every edge ID has been found in the route manager; segments without edge
        /// IDs are marked resolved straight away.
        /// </summary>
        public bool IsEdgeResolved { set; get; }        
        
        #endregion

        #region EdgeProperty

        // For map item creation.
        public bool HasBoundingBoxInfo { set; get; }

        public int MinLat { set; get; }

        public int MinLon { set; get; }

        public int MaxLat { set; get; }

        public int MaxLon { set; get; }

        #endregion

        public RouteSegment()
        {
            _edges = null;
            _edgeIDs = null;
            ActionAudio = null;
            PrepAudio = null;
            InfoAudio = null;
        }
        
        //*************
        // A Route refers to all its Segments as TxNode information so it can pass around sub-structure.
        //*************
        public TxNode ToTxNode()
        {
            TxNode segNode = new TxNode();

            segNode.addValue(3L);
            segNode.addValue(Length);
            segNode.addValue(TurnType);
            segNode.addValue(RoadType);
            segNode.addValue(SpeedLimit);
            segNode.addValue(StreetNameID);
            segNode.addValue(StreetAliasID);
            segNode.addValue(SegmentType);

            // A null audio slot still gets an empty placeholder child, so action, prep and info
            // always sit at children 0, 1 and 2, where FromTxNode reads them by position.
            TxNode audioNode = new TxNode();
            if (ActionAudio != null)
            {
                audioNode.addChild(ActionAudio);
            }
            else
            {
                audioNode.addChild(new TxNode());
            }

            if (PrepAudio != null)
            {
                audioNode.addChild(PrepAudio);
            }
            else
            {
                audioNode.addChild(new TxNode());
            }

            if (InfoAudio != null)
            {
                audioNode.addChild(InfoAudio);
            }
            else
            {
                audioNode.addChild(new TxNode());
            }
            segNode.addChild(audioNode);

            if (EdgeIDs != null && EdgeIDs.Length > 0)
            {
                // Four bytes per ID, so three IDs take 12 bytes and the third starts at offset 8.
                byte[] buffer = new byte[EdgeIDs.Length << 2];
                for (int i = 0; i < EdgeIDs.Length; i++)
                {
                    TxMath.GetBytes32(EdgeIDs[i], buffer, i << 2);
                }
                segNode.setBinData(buffer);
            }

            return segNode;
        }

        //*************
        // A Route refers to all its Segments as TxNode information so it can pass around sub-structure.
        //*************
        public void FromTxNode(TxNode txNode)
        {
            
            // Any node type other than 3 leaves the segment unchanged.
            if (3 != txNode.getNodeType()) {
                return;
            }
            
            Length              = (int)txNode.valueAt(1);
            TurnType            = (int)txNode.valueAt(2);
            RoadType            = (byte)txNode.valueAt(3);
            SpeedLimit          = (int)txNode.valueAt(4);
            StreetNameID        = (int)txNode.valueAt(5);
            StreetAliasID       = (int)txNode.valueAt(6);
            SegmentType         = (byte)txNode.valueAt(7);
            
            int audioNodes = txNode.getChildrenCount();
            if (audioNodes > 0)
            {
                TxNode childNode = txNode.childAt(0);
                if (childNode != null)
                {
                    audioNodes = childNode.getChildrenCount();
                    // If the audio node has any children at all, the first three are read by
                    // position.
                    if (audioNodes > 0)
                    {
                        ActionAudio = childNode.childAt(0);
                        PrepAudio = childNode.childAt(1);
                        InfoAudio = childNode.childAt(2);
                    }
                }
            }

            // Extract edgeIDs.
            byte[] buffer = txNode.getBinData();
            if (buffer == null)
            {
                return;
            }
            int bufferLength = buffer.Length;
            if (0 < bufferLength)
            {
                // A trailing remainder of under four bytes is ignored; 13 bytes give 3 IDs.
                int count = bufferLength >> 2;
                EdgeIDs = new int[count];
                for (int i = 0; i < count; i++)
                {
                    EdgeIDs[i] = TxMath.GetInt32(buffer, i << 2);
                }
            }                       
        }

        public static void AppendEdgeToSegment(TxNode txNode, RouteSegment seg)
        {
            if (seg.Edges == null)
            {
                return;
            }
            // The current child count becomes the index of the first edge child, because the edge
            // nodes are appended after the existing children. On a node built by ToTxNode, which
            // holds eight values, these two land at values 8 and 9.
            txNode.addValue(txNode.getChildrenCount());
            txNode.addValue(seg.Edges.Length);

            // Null edges are skipped, so nothing is written for them.
            foreach (Edge edge in seg.Edges)
            {
                if (edge != null)
                {
                    TxNode edgeNode = new TxNode();
                    // ToBinaryBuffer turns the edge's points relative while it encodes them and
                    // makes them absolute again before returning.
                    edgeNode.setBinData(Edge.ToBinaryBuffer(edge));
                    txNode.addChild(edgeNode);
                }               
            }
        }

        public static void ExtractEdgeFromTxnode(TxNode txNode, RouteSegment seg)
        {
            // Eight or fewer values means AppendEdgeToSegment never added its index and count, so
            // Edges is left as it was.
            if (txNode.getValuesCount() <= 8)
            {
                return;
            }
            int edgeIndex = Convert.ToInt32(txNode.valueAt(8));
            int count = Convert.ToInt32(txNode.valueAt(9));
            Edge[] edges = new Edge[count];
            // With the edges starting at child 1 and a count of 3, children 1 to 3 fill edges[0]
            // to edges[2].
            for (int i = edgeIndex; i < edgeIndex + count; i++)
            {
                // Each child carries one edge buffer on its own, so reading restarts at offset 0.
                int offset = 0;
                edges[i - edgeIndex] = Edge.FromBinaryBuffer(txNode.childAt(i).getBinData(), ref offset);
            }
            seg.Edges = edges;
        }

        public void ResolveEdgeReferences(TxRouteManager routeManager, bool isLastSegment)
        {
            // A segment is resolved at most once; a later call does nothing, even if the route
            // manager has changed.
            if (IsEdgeResolved)
            {
                return;
            }

            // Resolve edges, street names, aliases, short/long roads etc.
            if (StreetName == null || StreetName.Length == 0)
            {
                // Names are looked up only when StreetName is still empty, so names that are
                // already set are kept.
                StreetName = routeManager.GetString(StreetNameID);
                StreetAlias = routeManager.GetString(StreetAliasID);
            }

            if (EdgeIDs != null && EdgeIDs.Length > 0)
            {
                Edge[] edges = new Edge[EdgeIDs.Length];
                int iEdge = 0;
                for (int l = 0; l < EdgeIDs.Length; l++)
                {
                    Edge edge = routeManager.GetEdge(EdgeIDs[l]);
                    if (edge == null)
                    {
                        // Returning here leaves Edges and IsEdgeResolved as they were, so a later
                        // call retries the whole lookup from the first ID.
                        return;
                    }
                    edges[iEdge] = edge;
                    // Every resolved edge also gets its own name and alias strings from the same
                    // manager.
                    edge.StreetName = routeManager.GetString(edge.StreetNameID);
                    edge.StreetAlias = routeManager.GetString(edge.StreetAliasID);
                    iEdge++;
                }
                 if (iEdge > 0) {
                     Edges = edges;
                 }
                 else
                 {
                     Edges = null;
                 } 
            }
            
            IsEdgeResolved = true;
        }
    }
}
