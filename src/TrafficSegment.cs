/*
 * Holds one traffic segment: speed and timing figures, a name, a list of TMC id strings and the
 * incidents on it. The segment converts to and from a TxNode. Message 0 carries the name and later
 * messages carry the ids. Each child node is one TrafficIncident, and the segment delegates that
 * child's parsing and writing to the incident.
 */
using System.Collections.Generic;
using AlroVia.Modules.Generic;

namespace AlroVia.Modules.NavCore
{
    public class TrafficSegment : ITxNodeOutputable, ITxNodeInputable
    {
        public int Length { get; set; }
        public int PostedSpeed { get; set; }
        public int Delay { get; set; }
        public int TravelTime { get; set; }
        public int AvgSpeed { get; set; }
        public int SlowestSpeed { get; set; }
        public int JamTrend { get; set; }
        public long Time { get; set; }

        public string Name { get; set; }
        private List<string> _tmcIDs;
        /// <summary>
        /// This returns the live list, not a copy, so callers can add or remove ids, and ToTxNode
        /// writes whatever the list holds.
        /// </summary>
        public List<string> TMCIDs { get { return _tmcIDs; } }
        private List<TrafficIncident> _incidents;
        public List<TrafficIncident> Incidents { get { return _incidents; } }

        public TrafficSegment()
        {
            Length = 0;
            PostedSpeed = 0;
            Delay = 0;
            TravelTime = 0;
            AvgSpeed = 0;
            SlowestSpeed = 0;
            JamTrend = 0;
            Time = 0;
            Name = string.Empty;
            _tmcIDs = new List<string>();
            _incidents = new List<TrafficIncident>();
        }

        /// <summary>
        /// There is no null check on node, so callers must pass a node. A node of another type
        /// leaves the segment unchanged.
        /// </summary>
        public virtual void FromTxNode(TxNode node)
        {
            if (NavConstants.TYPE_TRAFFIC_SEGMENT == node.getNodeType())
            {
                //Length, PostedSpeed, Delay, TravelTime, AvgSpeed, SlowestSpeed, JamTrend
                Length = (int)node.valueAt(1);
                PostedSpeed = (int)node.valueAt(2);
                Delay = (int)node.valueAt(3);
                TravelTime = (int)node.valueAt(4);
                AvgSpeed = (int)node.valueAt(5);
                SlowestSpeed = (int)node.valueAt(6);
                JamTrend = (int)node.valueAt(7);
                // Time is read without a cast because the property is a long, like the value the
                // node returns.
                Time = node.valueAt(8);

                //Name
                if (node.msgAt(0) != null)
                {
                    Name = node.msgAt(0);
                }

                //TMCIDs
                int msgCount = node.getMsgCount() - 1;
                int i;
                if (msgCount > 0)
                {
                    // The old ids are replaced only when the node carries at least one id;
                    // otherwise the previous list is kept.
                    _tmcIDs.Clear();
                    for (i = 0; i < msgCount; ++i)
                    {
                        _tmcIDs.Add(node.msgAt(i + 1));
                    }
                }

                //Incidents
                int childCount = node.getChildrenCount();
                if (childCount > 0)
                {
                    // Incidents are likewise replaced only when there is at least one child; a
                    // childless node keeps the current list.
                    _incidents.Clear();
                    for (i = 0; i < childCount; ++i)
                    {
                        TrafficIncident incident = new TrafficIncident();
                        // A child that is null or not of the incident type still adds an incident,
                        // which keeps its all-default values.
                        incident.FromTxNode(node.childAt(i));
                        _incidents.Add(incident);
                    }
                }
            }
        }

        public virtual TxNode ToTxNode()
        {
            TxNode node = new TxNode();

            node.addValue(NavConstants.TYPE_TRAFFIC_SEGMENT);
            //Length, PostedSpeed, Delay, TravelTime, AvgSpeed, SlowestSpeed, JamTrend
            node.addValue(Length);
            node.addValue(PostedSpeed);
            node.addValue(Delay);
            node.addValue(TravelTime);
            node.addValue(AvgSpeed);
            node.addValue(SlowestSpeed);
            node.addValue(JamTrend);
            node.addValue(Time);
            //Name
            node.addMsg(Name);

            //TMCIDs
            int i;
            for (i = 0; i < _tmcIDs.Count; ++i)
            {
                node.addMsg(_tmcIDs[i]);
            }
            //Incidents
            for (i = 0; i < _incidents.Count; ++i)
            {
                node.addChild(_incidents[i].ToTxNode());
            }

            return node;
        }
    }
}
