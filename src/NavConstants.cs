using System;
using System.Linq;

namespace AlroVia.Modules.NavCore
{
    /// <summary>
    /// Shared constants for the navigation core. Several RULE_ groups reuse the same numbers, so a
    /// key only has meaning within its own group.
    /// </summary>
    public class NavConstants
    {
        /// <summary>
        /// Edge writes -1 for a null street ID and maps -1 back to this value when reading.
        /// </summary>
        public const int NULL_ID = -1;

        public const int NULL_DISTANCE = -1;

        /// <summary>
        /// These match Edge's interleaved point arrays: lat at even indexes, lon at odd.
        /// </summary>
        public const int LAT = 0;
        public const int LON = 1;

        // Used to be deltax. Is now deltar.
        public const int DELTAR = 2;       
        public static int[] DEG2SHORT = { 9119, 29919 };
        
        public static int[] ROUND = { 50, 264 };

        /* Segment Types. */
        public const int SEGMENT_NORMAL = 0; // Determines which route algorithm is used.
        public const int SEGMENT_TIGHT_TURN = 1; // Needs an adjusted End Range and Start Range and maybe a heading adjustment.

        public const int L2L_U_TURN = 4;

        /* More Shape-Specific Constants. */
        public const int SCALE = 8192;
        /// <summary>
        /// SHIFT is the base-2 log of SCALE (2^13 = 8192). Change both together.
        /// </summary>
        public const int SHIFT = 13;
        public const int MAP_SHIFT = 100;
        public static int[] SHORT2LONG = { 164, 31 };
        
        /// <summary>
        /// Index 0 is metric (m) and 1 imperial (ft). LONG_UNITS_NOTATION keeps the same order.
        /// </summary>
        public static string[] SHORT_UNITS_NOTATION = new string[] { " " + "m", " " + "ft" };
        public static string[] LONG_UNITS_NOTATION = new string[] { " " + "km", " " + "mi" };                

        /** ONLY AFFECTS THE ACTION AUDIO, for some reason
         * For instruction decay:
         * If the last GPS update says the user is farther away from the
         * maneuver than any previous GPS update point, the maneuver
         * instructions will not be completed until this number plus the
         * number of meters the user had already passed. For example: if DECAY
         * is 30 and the user passes the spot of the start of this segment by 50
         * meters, the instruction will play if the last update saw the user 30
         * meters away.
         */
        public const int RULE_ACT_DISTANCE_A = 0;

        /*
         * The minimum number of meters from a Maneuver that can allow for the
         * Action Instruction to be cued.
         */
        public const int RULE_ACT_DISTANCE_B = 1;

        /*
         * Minimum time between when the prep of the instruction starts and
         * when action might be triggered.
         */
        public const int RULE_ACT_TIME_A = 2;

        /*
         * Minimum time between Action Instructions that uses the time variable.
         */
        public const int RULE_ACT_TIME_B = 3;

        /*
         * Minimum number of meters from a Maneuver that a Prep Instruction can
         * occur.
         */
        public const int RULE_PREP_DISTANCE_A = 4;

        /*
         * Minimum number of meters between Prep Instructions.
         */
        public const int RULE_PREP_DISTANCE_B = 5;

        /*
         * Minimum number of meters between prep and action on L4. NOT USED
         */
        public const int RULE_PREP_L4_DIST_A = 6;

        /**
         * Minimum number of meters between L4 Action instructions and a
         * regular Action instruction. NOT USED
         */
        public const int RULE_PREP_L4_DIST_B = 7;

        /**
         * Minimum time between when the prep of the Instruction might start
         * and the action Instruction might start.
         */
        public const int RULE_PREP_TIME_A = 8;

        /**
         * Minimum time between Prep INstructions.
         */
        public const int RULE_PREP_TIME_B = 9;

        /**
         * ONLY AFFECTS THE ONGOING INSTRUCTION for generic segments. This value
         * is put in comparison with the number of meters the user has passed a
         * spot. If comparison returns greater than five and we are not
         * processing a tight turn segment, triggers the Ongoing Instruction to
         * an hour.
         * 
         * If the tight turn indicator is set, returns the Maximum weight of a
         * simple Continue Instruction given in hours.
         */
        public const int RULE_CONT_DIST_OFFSET = 10;

        /**
         * Used to determine instruction decay.
         */
        public const int RULE_LAG_MIN_SEG_LEN = 11;

        /**
         * ONLY AFFECTS THE ONGOING INSTRUCTION for L4 segments.
         */
        public const int RULE_CONT_TIME_OFFSET = 12;

        /**
         * This rule ends up being arbitrary.
         */
        public const int RULE_HIGHWAY_OFFSET = 13;

        /**
         * Number of miles in advance of a change in driving that we will say
         * see a Slight Left from a Left.
         */
        public const int RULE_L4_PREP_OFFSET = 14;

        /**
         * Number of miles in advance of a change in driving that we will say
         * see a Left from a Slight Left.
         */
        public const int RULE_L4_ACT_OFFSET = 15;
        // Used for decay.
        public const int RULE_LAG_DEFAULT = 16;
        public const int RULE_LAG_MIN = 17;
        /**
         * How far the user can get away from a given route and still get
         * back on that route. Expressed in meters.
         */
        public const int RULE_MAX_RANGE_DEV = 18;

        /**
         * when Late GPS data is available, that instruction decimation based on
         * least distance will be prevented if the data is late late by more
         * than this delay.
         */
        public const int RULE_MAX_DECIM_ERR = 19;

        /**
         * In the Main PlayManeuver method only, the decimator WALKS BACK THE
         * LIST BY THIS MANY MANEUVERS and begins its search for rubber band
         * decimation there.
         */
        public const int RULE_MAX_GPS_ERR = 20;

        /**
         * When we have to walk back so many maneuvers.
         */
        public const int RULE_WALK_BACK_TOL = 21;

        /**
         * Percentage of the segment length that is used to determine the End
         * Range.
         */
        public const int RULE_RANGE_LEN_PERCENT = 22;

        /**
         * Percentage of the segment length that is used to determine the Start
         * Range.
         */
        public const int RULE_NODE_RANGE_PERCENT = 23;

        /**
         * Heading deviation used in NavSegmentLL.regressionProject.
         */
        public const int RULE_ROUTE_HEADING_DEV = 24;

        public const int RULE_NODE_HEADING_DEV = 25;

        /**
         * Same as max decimation error except for GPS gain instances.
         */
        public const int RULE_MIN_DECIM_ERR = 26;

        /**
         * When Late GPS data is available, that instruction decimation based on
         * least distance will be prevented if the data is late late by more
         * than this delay.
         */
        public const int RULE_MIN_GPS_ERR = 27;

        /// <summary>
        /// Keys from RULE_ACT_DISTANCE_A to RULE_HEAD_DEV_REGAIN_COUNT run 0 to 41 with no gaps or
        /// repeats. A new key in that group takes 42.
        /// </summary>
        public const int RULE_SECTION_TRIGGER = 28;

        /**
         * Used for rejecting or accepting RPS data.
         */
        public const int RULE_NEW_ROUTE_RANGE = 29;

        /**
         * Used in the new Regainer algorithm.
         */
        public const int RULE_REGAIN_RANGE = 30;

        /**
         * Ignore messages from the transactor with a gps ts that is older than this value + the current ts.
         */
        public const int RULE_MIN_GPS_THRESH = 31;

        public const int RULE_ADI_NEW_ROUTE_THRESHOLD = 32;

        /**
         * The expected time between when a GPS point is passed in and that point is processed.
         */
        public const int RULE_COMMUNICATION_DELAY_TIME = 33;

        /**
         * The value by which GPS errors will be amplified / weakened / delayed.
         */
        public const int RULE_GPS_GAIN_FACTOR = 34;

        /**
         * A scaling factor used to simplify factor entry for delay and strengthen.
         */
        public const int RULE_GPS_GAIN_SCALE = 35;

        /**
         * The amount of loose we are willing to factor to GPS error strengthen.
         */
        public const int RULE_GPS_DECAY_FACTOR = 36;

        /**
         * The amount of time in seconds this decay will last.
         */
        public const int RULE_GPS_DECAY_TIME_SCALE = 37;

        /**
         * The number of consecutive GPS deviations we need to see before a new
         * route request is called for in the middle of navigation.
         */
        public const int RULE_POS_DEV_COUNT = 38;

        /**
         * The number of consecutive heading deviations we need to see before a
         * new route request is called for in the middle of navigation.
         */
        public const int RULE_HEAD_DEV_COUNT = 39;

        /**
         * How many in-route updates we need to see before we stop requesting a new route.
         */
        public const int RULE_POS_DEV_REGAIN_COUNT = 40; 
        
        /**
         * How many in-route updates we need to see heading wise before we stop requesting a new route.
         */
        public const int RULE_HEAD_DEV_REGAIN_COUNT = 41;
        #region RpsRuleKeys

        /// <summary>
        /// RPS keys restart at 0 and overlap the numbers above: RULE_MIN_SPEED and
        /// RULE_ACT_DISTANCE_A are both 0.
        /// </summary>
        public const int RULE_MIN_SPEED = 0;
        public const int RULE_HEADING_BITS = 1;
        public const int RULE_DISTANCE_BITS = 2;
        public const int RULE_REGAIN_POSITION = 3;
        public const int RULE_REGAIN_HEADING = 4;
        public const int RULE_ADI_POSITION = 5;
        public const int RULE_ADI_HEADING = 6;
        public const int RULE_ADI_LAST_POSITION = 7;
        public const int RULE_REGAIN_LAST_ROUTE = 8;

        public const int RULE_PSEUDO_NAV_ENTRY_THRESHOLD = 9;
        public const int RULE_PSEUDO_NAV_EXIT_THRESHOLD = 10;
        public const int RULE_PSEUDO_NAV_ENTRY_HEADING_THRESHOLD = 11;
        public const int RULE_PSEUDO_NAV_EXIT_HEADING_THRESHOLD = 12;

        public const int RULE_FORCED_ADI_POINT_THRESHOLD = 13;
        public const int RULE_FORCED_ADI_POINT_HEADING_THRESHOLD = 14;
        public const int RULE_LAST_ADI_POINT_WEIGHT = 15;
        #endregion
        #region AlertRuleKeys

        /// <summary>
        /// Alert keys also restart at 0.
        /// </summary>
        public const int RULE_ALERT_RETRIEVAL_FREQUENCY = 0;
        public const int RULE_FIRST_ALERT_DELAY = 1;
        public const int RULE_INCIDENT_GROUPING_DISTANCE = 2;
        public const int RULE_INCIDENT_IGNORE_DISTANCE = 3;
        public const int RULE_SHOW_TRAFFIC_LOGO = 4;
        #endregion
        #region RegainerRuleKeys
        /// <summary>
        /// Regainer keys also restart at 0, so RULE_USE_HEADING_FOR_RAMPS shares its value with
        /// RULE_MIN_SPEED.
        /// </summary>
        public const int RULE_USE_HEADING_FOR_RAMPS = 0;
        public const int RULE_HEADING_STRICT = 1;
        public const int RULE_HEADING_MEDIUM = 2;
        public const int RULE_HEADING_LOOSE = 3;
        public const int RULE_DISTANCE_STRICT = 4;
        public const int RULE_DISTANCE_MEDIUM = 5;
        public const int RULE_DISTANCE_LOOSE = 6;
        public const int RULE_RANGE_RATIO_NUMERATOR = 7;
        public const int RULE_RANGE_RATIO_SUBSTRACT = 8;
        public const int RULE_REGAINER_OFF_EDGE = 9;
        public const int RULE_NUMBER_NAV_CYCLES = 10;
        public const int RULE_NUMBER_REGAIN_CYCLES = 11;
        #endregion

        // Used in the Kalman Filter code.                
        public const int K11 = 0;
        /// <summary>
        /// K11 through K42 are the indexes 0 to 7 in declaration order. The digits in the names are
        /// not the index values.
        /// </summary>
        public const int K22 = 1;
        public const int K33 = 2;
        public const int K44 = 3;
        public const int K13 = 4;
        public const int K24 = 5;
        public const int K31 = 6;
        public const int K42 = 7;

        /* Road Types. */
        public const int LOCAL_STREET = 0;
        /// <summary>
        /// Edge holds RoadType as an sbyte and writes it with Convert.ToByte, so road types must
        /// stay within 0 to 127.
        /// </summary>
        public const int RAMP = 1;
        public const int HIGHWAY = 2;
        public const int INTERSECTION = 3;
        public const int ARTERIAL = 4;
        public const int TRAFFIC_CIRCLE = 5;
        public const int ROUND_ABOUT = 6;

        /* Navigation Related Types */
        public const int TYPE_NAVSESSION = 1000;
        /// <summary>
        /// No TYPE_ constant here uses 1002.
        /// </summary>
        public const int TYPE_NAVROUTING = 1001;
        
        public const int TYPE_NAVIGATION_LOOPS = 1003;

        public const int TYPE_NAVIGATION_LOOP = 1004;

        public const int TYPE_GPSDATA = 1005;

        public const int TYPE_ONROUTE = 1006;

        public const int TYPE_LOOPSTATUS = 1007;
        
        
        /* Traffic Related Types */
        public const int TYPE_TRAFFIC_INCIDENT = 54;

        public const int TYPE_TRAFFIC_SEGMENT = 55;

        /** Traffic Developer Settings */
        public const int TYPE_DEV_TUNING_RULES = 57;        

        /* Incident Types */
        public const byte TYPE_ACCIDENT            = 1;
        /// <summary>
        /// No incident type uses 0.
        /// </summary>
        public const byte TYPE_CONGESTION          = 2;
        public const byte TYPE_CONSTRUCTION        = 3;
        public const byte TYPE_DISABLED_CAR        = 4;
        public const byte TYPE_EVENT               = 5;
        public const byte TYPE_MISC                = 6;
        public const byte TYPE_TRAFFIC_CAMERA      = 7;

        // Severity
        // A higher the number implies a lower severity. A severity of 0 is not valid. can be -1, which means don't calc the delay
        public const int SEVERITY_SEVERE        = 1;
        /// <summary>
        /// Sorting ascending puts SEVERITY_SEVERE first.
        /// </summary>
        public const int SEVERITY_MAJOR         = 2;
        public const int SEVERITY_MINOR         = 3;

        
        public const int TRAFFIC_CAMERA_FLAG             = 4;

        /* Some constants that affect Speed calculation. */
        public const int MAX_SHORT_UNITS = 500;
        public const int MAX_LONG_DETAILED = 200;

        public const int PEDESTRIAN_SPEED = 10;
        // From dm6 to mph.
        public static int[] DM6TOSPEED = { 12976, 8064 };
        /// <summary>
        /// A right shift by 15 divides by 32768.
        /// </summary>
        public const int DM6TOSPEED_SHIFT = 15;
    }
}
