/*
 * Keeps navigation state in one shared instance, reached through GetInstance. The state covers the
 * current routes, a map from edge id to Edge and street name, and rule lists received as TxNodes.
 * AppendRouteData fills the two maps, which only grow until ClearRoutes empties them.
 * ResolveRoutes then hands this manager to every route. The rule setters parse server nodes into
 * lists, and the rule getters return built-in defaults when nothing has been set.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using AlroVia.Modules.Generic;
using AlroVia.Modules.NavCore;

namespace AlroVia.Modules.NavCore
{
    public class TxRouteManager
    {
        private const int DEFAULT_INCIDENT_GROUPING_DISTANCE = 2000; // meters
        private const int DEFAULT_INCIDENT_IGNORE_DISTANCE = 20000;  // Meters; 20,000 Meters is apprximately equal to 12 miles
        /// <summary>
        /// 5*60 evaluates to 300.
        /// </summary>
        private const int DEFAULT_ALERT_RETRIEVAL_FREQUENCY = 5*60;
        private const int DEFAULT_FIRST_ALERT_DELAY = 70;

        private static TxRouteManager _instance;

        // Routes
        public Route[] Routes { get; set; }

        // Edge map
        public Dictionary<int, Edge> DictEdges { get; set; }

        // Street name map
        public Dictionary<int, string> DictStreetName { get; set; }
        #region traffic rules
        private List<int> _trafficRules;
        /// <summary>
        /// Each traffic-rule getter uses the received list once it has at least one entry, and the
        /// built-in default otherwise. The list must then be long enough for the rule's index
        /// constant, or the indexer throws.
        /// </summary>
        public int GroupDistance
        {
            get
            {
                if (_trafficRules != null && _trafficRules.Count > 0)
                    return _trafficRules[NavConstants.RULE_INCIDENT_GROUPING_DISTANCE];
                else
                    return DEFAULT_INCIDENT_GROUPING_DISTANCE;
            }
        }
        public int MaxAlertDistance
        {
            get
            {
                if (_trafficRules != null && _trafficRules.Count > 0)
                    return _trafficRules[NavConstants.RULE_INCIDENT_IGNORE_DISTANCE];
                else
                    return DEFAULT_INCIDENT_IGNORE_DISTANCE;
            }
        }
        public int AlertRetrievalFrequency
        {
            get
            {
                if (_trafficRules != null && _trafficRules.Count > 0)
                    return _trafficRules[NavConstants.RULE_ALERT_RETRIEVAL_FREQUENCY];
                else
                    return DEFAULT_ALERT_RETRIEVAL_FREQUENCY;
            }
        }
        public int FirstAlertDelay
        {
            get
            {
                if (_trafficRules != null && _trafficRules.Count > 0)
                    return _trafficRules[NavConstants.RULE_FIRST_ALERT_DELAY];
                else
                    return DEFAULT_FIRST_ALERT_DELAY;
            }
        }
        public int ShowTrafficLogo
        {
            get
            {
                if (_trafficRules != null && _trafficRules.Count > 0)
                    return _trafficRules[NavConstants.RULE_SHOW_TRAFFIC_LOGO];
                else
                    return 0;
            }
        }
        #endregion

        #region audio rules
        private TxNode _audioRules;
        public TxNode AudioRules
        {
            get { return _audioRules; }
            // Null, or a node without a first child, is ignored and the previous rules are kept.
            // Setting null therefore cannot clear the rules; use ClearAudioRules for that.
            set
            {
                // Make sure the node contains audio children
                if (value != null)
                {
                    TxNode node = value.childAt(0);
                    if (node != null)
                        _audioRules = value;
                }
            }
        }
        private TxNode _audioNumberRules;
        public TxNode AudioNumberRules
        {
            get { return _audioNumberRules; }
            set
            {
                // Make sure the node contains audio children
                if (value != null)
                {
                    TxNode node = value.childAt(0);
                    if (node != null)
                        _audioNumberRules = value;
                }
            }
        }
        #endregion

        #region lane rules
        private List<int> _thresholdRules;
        public List<int> ThresholdRules { get { return _thresholdRules; } }
        private List<int> _regainerRules;
        public List<int> RegainerRules { get { return _regainerRules; } }
        #endregion

        #region zoom rules
        private List<byte> _zoomRules;
        public List<byte> ZoomRules { get { return _zoomRules; } }
        #endregion

        #region tuning controls
        private List<short> _tuningRules;
        public List<short> TuningRules
        {
            get
            {
                // When no tuning rules have been received, the list is built on first read with
                // these twelve built-in values. SetThresholdRules can later replace them.
                if (_tuningRules == null)
                {
                    _tuningRules = new List<short>();
                    _tuningRules.Add(1);
                    _tuningRules.Add(12);
                    _tuningRules.Add(4);
                    _tuningRules.Add(-4);
                    _tuningRules.Add(100);
                    _tuningRules.Add(120);
                    _tuningRules.Add(150);
                    _tuningRules.Add(2);
                    _tuningRules.Add(1);
                    _tuningRules.Add(4);
                    _tuningRules.Add(3);
                    _tuningRules.Add(2);
                }
                return _tuningRules;
            }
        }
        #endregion

        /// <summary>
        /// The constructor is protected, so outside code obtains the object through GetInstance or
        /// a subclass.
        /// </summary>
        protected TxRouteManager()
        {
            DictEdges = new Dictionary<int, Edge>();
            DictStreetName = new Dictionary<int, string>();
        }

        /// <summary>
        /// The instance is created lazily on the first call, and the same object is returned
        /// afterwards.
        /// </summary>
        public static TxRouteManager GetInstance()
        {
            if (_instance == null)
                _instance = new TxRouteManager();
            return _instance;
        }

        public void SetRoutes(Route[] routes)
        {
            Routes = routes;
        }

        /// <summary>
        /// Only route and map data are cleared; traffic, audio, threshold, zoom and tuning rules
        /// survive.
        /// </summary>
        public void ClearRoutes()
        {
            DictEdges.Clear();
            DictStreetName.Clear();
            Routes = null;
        }

        /// <summary>
        /// Appends the edges and street names contained in the route data.
        /// Entries whose edge id is already known are kept as they are, so
        /// the dictionaries accumulate the data of all routes received.
        /// </summary>
        /// <param name="txnode">TxNode object containing our edge and street data</param>
        public void AppendRouteData(TxNode txnode)
        {
            // Child 0 carries the packed edge records and child 1 carries the street names. Either
            // child may be absent, but txnode itself must not be null.
            TxNode edgeNode = txnode.childAt(0);
            TxNode streetNameNode = txnode.childAt(1);
            if (edgeNode != null)
            {
                byte[] data = edgeNode.getBinData();
                if (data != null)
                {
                    int begin = 0;
                    while (begin < data.Length)
                    {
                        // The loop relies on FromBinaryBuffer advancing begin past each record it
                        // parses. The loop ends once begin reaches the buffer length.
                        Edge edge = Edge.FromBinaryBuffer(data, ref begin);

                        // The first edge stored for an id wins; later duplicates, including those
                        // in later route data, are dropped.
                        if (DictEdges.ContainsKey(edge.ID) == false)
                        {
                            DictEdges.Add(edge.ID, edge);
                        }
                    }
                }
            }
            if (streetNameNode != null)
            {
                byte[] data = streetNameNode.getBinData();
                if (data != null)
                {
                    // The binary data is a run of 4-byte edge ids, and any trailing bytes short of
                    // 4 are ignored. For example, 12 bytes give 3 ids, read at offsets 0, 4 and 8.
                    int edgeCount = data.Length >> 2;
                    for (int i = 0; i < edgeCount; ++i)
                    {
                        int edgeID = TxMath.GetInt32(data, i << 2);
                        if (DictStreetName.ContainsKey(edgeID) == false)
                        {
                            // The i-th id is paired with message i, so the messages must be in the
                            // same order as the ids.
                            DictStreetName.Add(edgeID, streetNameNode.msgAt(i));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An unknown id yields null instead of an exception, because the KeyNotFoundException is
        /// caught. GetString below follows the same pattern.
        /// </summary>
        public Edge GetEdge(int id)
        {
            try
            {
                return DictEdges[id];
            }
            catch (KeyNotFoundException)
            {
            }
            return null;
        }

        public string GetString(int id)
        {
            try
            {
                return DictStreetName[id];
            }
            catch (KeyNotFoundException)
            {
            }

            return null;
        }

        public void ResolveRoutes()
        {
            // Routes must have been set; iterating a null array throws. Null entries in the array
            // are skipped.
            foreach (Route route in Routes)
            {
                if (route != null)
                    route.ResolveMapReferences(this);
            }
        }

        /// <summary>
        /// The rules are taken from the values of the node's first child. A null node or a missing
        /// child keeps the existing rules.
        /// </summary>
        public void SetTrafficRules(TxNode node)
        {
            if (node != null)
            {
                TxNode child = node.childAt(0);
                if (child != null)
                {
                    if (_trafficRules == null)
                        _trafficRules = new List<int>();
                    else
                        _trafficRules.Clear();
                    int valuesCount = child.getValuesCount();
                    for (int i = 0; i < valuesCount; ++i)
                    {
                        // Unlike the other rule parsers, copying starts at value 0, so the rule
                        // index constants count from the child's first value.
                        _trafficRules.Add((int)child.valueAt(i));
                    }
                }
            }
        }

        public void ClearAudioRules()
        {
            _audioRules = null;
            _audioNumberRules = null;
        }

        public void SetThresholdRules(TxNode node)
        {
            if (node != null)
            {
                if (_thresholdRules == null)
                {
                    // The 42-slot list is created only once. Later calls overwrite slots in place,
                    // so a slot not present in a new node keeps its old value.
                    _thresholdRules = new List<int>(new int[42]);
                }

                //short (normal)
                int i;
                // Slots 0 to 11 come from node values 1 to 12, and slots 12 to 17 from values 13
                // to 18. Value 0 is not copied.
                for (i = 1; i <= 12; ++i)
                {
                    _thresholdRules[i - 1] = (int)node.valueAt(i);
                }
                //byte
                for (i = 13; i <= 18; ++i)
                {
                    // The byte cast keeps only the low 8 bits, so these slots always hold 0 to
                    // 255.
                    _thresholdRules[i - 1] = (byte)node.valueAt(i);
                }
                //child
                if (node.getChildrenCount() > 0)
                {
                    TxNode child = node.childAt(0);
                    //short
                    for (i = 19; i <= 22; ++i)
                    {
                        // The first child fills slots 18 to 27 from its values 1 to 10. For
                        // example, i = 19 writes slot 18 from child.valueAt(1).
                        _thresholdRules[i - 1] = (int)child.valueAt(i - 18);
                    }
                    //byte
                    for (i = 23; i <= 28; ++i)
                    {
                        _thresholdRules[i - 1] = (byte)child.valueAt(i - 18);
                    }

                    // Child values 11 to 24 go to the slots named by these constants.
                    _thresholdRules[NavConstants.RULE_SECTION_TRIGGER] = (int)child.valueAt(11);
                    _thresholdRules[NavConstants.RULE_NEW_ROUTE_RANGE] = (int)child.valueAt(12);
                    _thresholdRules[NavConstants.RULE_REGAIN_RANGE] = (int)child.valueAt(13);
                    _thresholdRules[NavConstants.RULE_MIN_GPS_THRESH] = (int)child.valueAt(14);
                    _thresholdRules[NavConstants.RULE_ADI_NEW_ROUTE_THRESHOLD] = (int)child.valueAt(15);
                    _thresholdRules[NavConstants.RULE_COMMUNICATION_DELAY_TIME] = (int)child.valueAt(16);
                    _thresholdRules[NavConstants.RULE_GPS_GAIN_FACTOR] = (int)child.valueAt(17);
                    _thresholdRules[NavConstants.RULE_GPS_GAIN_SCALE] = (int)child.valueAt(18);
                    _thresholdRules[NavConstants.RULE_GPS_DECAY_FACTOR] = (int)child.valueAt(19);
                    _thresholdRules[NavConstants.RULE_GPS_DECAY_TIME_SCALE] = (int)child.valueAt(20);
                    _thresholdRules[NavConstants.RULE_POS_DEV_COUNT] = (int)child.valueAt(21);
                    _thresholdRules[NavConstants.RULE_HEAD_DEV_COUNT] = (int)child.valueAt(22);
                    _thresholdRules[NavConstants.RULE_POS_DEV_REGAIN_COUNT] = (int)child.valueAt(23);
                    _thresholdRules[NavConstants.RULE_HEAD_DEV_REGAIN_COUNT] = (int)child.valueAt(24);
                }

                // The loop starts at 1 because child 0 was consumed above. The remaining children
                // are matched by node type, and children of any other type are ignored.
                for (i = 1; i < node.getChildrenCount(); ++i)
                {
                    TxNode child = node.childAt(i);
                    int nodeType = child.getNodeType();
                    if (26 == nodeType)
                    {
                        if (_regainerRules == null)
                            _regainerRules = new List<int>();
                        else
                            _regainerRules.Clear();
                        // Value 0 of each of these children is skipped, so a child with n values
                        // yields n - 1 rules. RegainerRules and ZoomRules stay null until such a
                        // child arrives.
                        int valuesCount = child.getValuesCount() - 1;
                        for (int j = 0; j < valuesCount; ++j)
                        {
                            _regainerRules.Add((int)child.valueAt(j + 1));
                        }
                    }
                    else if (16 == nodeType)
                    {
                        if (_zoomRules == null)
                            _zoomRules = new List<byte>();
                        else
                            _zoomRules.Clear();
                        int valuesCount = child.getValuesCount() - 1;
                        for (int j = 0; j < valuesCount; ++j)
                        {
                            _zoomRules.Add((byte)child.valueAt(j + 1));
                        }
                    }
                    else if (NavConstants.TYPE_DEV_TUNING_RULES == nodeType)
                    {
                        // A tuning child replaces the built-in defaults, and its values are
                        // narrowed to short.
                        if (_tuningRules == null)
                            _tuningRules = new List<short>();
                        else
                            _tuningRules.Clear();
                        int valuesCount = child.getValuesCount() - 1;
                        for (int j = 0; j < valuesCount; ++j)
                        {
                            _tuningRules.Add((short)child.valueAt(j + 1));
                        }
                    }
                }
            }
        }
    }
}
