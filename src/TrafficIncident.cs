/*
 * Holds one traffic incident and converts it to and from a TxNode. ToTxNode writes the type
 * constant, eight numeric fields, two messages and up to two audio child nodes. FromTxNode reads
 * those positions back in the same order. The two methods must keep the same layout, or a round
 * trip will shift fields.
 */
using System;
using AlroVia.Modules.Generic;
using AlroVia.Modules.NavCore;

namespace AlroVia.Modules.NavCore
{
    public class TrafficIncident : ITxNodeInputable, ITxNodeOutputable
    {
        public byte Type { get; set; }
        public byte Severity { get; set; }
        public byte LaneClosed { get; set; }
        public long Id { get; set; }
        public int Latitude { get; set; }
        public int Longitude { get; set; }
        public int Delay { get; set; }
        public int EdgeId { get; set; }
        public string Msg { get; set; }
        public string CrossStreet { get; set; }
        public TxNode LocationAudio { get; set; }
        public TxNode StreetAudio { get; set; }

        /// <summary>
        /// Strings start empty rather than null, so a fresh incident serializes empty messages.
        /// Null audio nodes are treated by ToTxNode as absent and produce no children.
        /// </summary>
        public TrafficIncident()
        {
            Type = 0;
            Severity = 0;
            LaneClosed = 0;
            Id = 0;
            Latitude = 0;
            Longitude = 0;
            Delay = 0;
            EdgeId = 0;
            Msg = string.Empty;
            CrossStreet = string.Empty;
            LocationAudio = null;
            StreetAudio = null;
        }

        /// <summary>
        /// This is a shallow copy: the two strings and the two TxNode audio references are shared
        /// with the source, not cloned. A null argument throws on the first property access.
        /// </summary>
        public TrafficIncident(TrafficIncident trafficIncident)
        {
            Type = trafficIncident.Type;
            Severity = trafficIncident.Severity;
            LaneClosed = trafficIncident.LaneClosed;
            Id = trafficIncident.Id;
            Latitude = trafficIncident.Latitude;
            Longitude = trafficIncident.Longitude;
            Delay = trafficIncident.Delay;
            EdgeId = trafficIncident.EdgeId;
            Msg = trafficIncident.Msg;
            CrossStreet = trafficIncident.CrossStreet;
            LocationAudio = trafficIncident.LocationAudio;
            StreetAudio = trafficIncident.StreetAudio;
        }

        /// <summary>
        /// A null node, or one whose type is not the traffic-incident constant, leaves every
        /// property unchanged; no exception is raised. Fields start at value index 1 because
        /// ToTxNode writes the type constant as value 0.
        /// </summary>
        public virtual void FromTxNode(TxNode node)
        {
            if (node != null && NavConstants.TYPE_TRAFFIC_INCIDENT == node.getNodeType())
            {
                //Type, Severity, LaneClosed, ID, Latitude, Longitude, EdgeID, Delay
                Type = (byte)node.valueAt(1);
                Severity = (byte)node.valueAt(2);
                LaneClosed = (byte)node.valueAt(3);
                Id = node.valueAt(4);
                Latitude = (int)node.valueAt(5);
                Longitude = (int)node.valueAt(6);
                EdgeId = (int)node.valueAt(7);
                Delay = (int)node.valueAt(8);
                //Msg
                if (node.msgAt(0) != null)
                {
                    Msg = node.msgAt(0);
                }
                if (node.msgAt(1) != null)
                {
                    CrossStreet = node.msgAt(1);
                }
                // Child 0 is street audio and child 1 is location audio, matching the order
                // ToTxNode writes. Any children beyond the second are ignored.
                if (node.getChildrenCount() >= 2)
                {
                    StreetAudio = node.childAt(0);
                    LocationAudio = node.childAt(1);
                }
                else if (node.getChildrenCount() == 1)
                {
                    // With a single child, only StreetAudio is replaced, and LocationAudio keeps
                    // whatever it held before. With no children, both keep their values.
                    StreetAudio = node.childAt(0);
                }
            }
        }

        public virtual TxNode ToTxNode()
        {
            TxNode node = new TxNode();

            // Writing the type constant first puts Type at index 1 and Delay at index 8, which are
            // the positions FromTxNode reads.
            node.addValue(NavConstants.TYPE_TRAFFIC_INCIDENT);
            // Type
            node.addValue(Type);
            // Severity
            node.addValue(Severity);
            // LaneClosed
            node.addValue(LaneClosed);
            // ID
            node.addValue(Id);
            // Latitude
            node.addValue(Latitude);
            // Longitude
            node.addValue(Longitude);
            // EdgeID
            node.addValue(EdgeId);
            // Delay
            node.addValue(Delay);
            node.addMsg(Msg);
            node.addMsg(CrossStreet);
            // Children are written street first, then location, matching the read order; if only
            // location audio is set an empty street node keeps it at index 1.
            if (StreetAudio != null)
            {
                node.addChild(StreetAudio);
            }
            else if (LocationAudio != null)
            {
                node.addChild(new TxNode());
            }
            if (LocationAudio != null)
            {
                node.addChild(LocationAudio);
            }

            return node;
        }
    }
}
