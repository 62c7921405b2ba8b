using System;
using AlroVia.Modules.Generic;

namespace AlroVia.Modules.NavCore
{
    /// <summary>
    /// One road edge: its shape as interleaved ints in Points (even index lat, odd index lon),
    /// street IDs and names, bounding box and per-point step lengths.
    /// </summary>
    public class Edge
    {
        private int _id;
        private int[] _points;
        private int[] _deltaRs; // Delta lengths of the points.
        private sbyte _roadType;
        private int _speedLimit;
        private int _length;
        private int _streetNameID;
        private int _streetAliasID;
        private int _xMin;// lon MIN
        private int _yMin;// lat MIN
        private int _xMax;// lon MAX
        private int _yMax;// lat MAX
        private string _streetName = string.Empty;
        private string _streetAlias = string.Empty;

        public Edge()
        {
            _points = null;
            _deltaRs = null;
        }

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public int[] Points
        {
            get { return _points; }
            set { _points = value; }
        }

        public int[] DeltaRs
        {
            get { return _deltaRs; }
            set { _deltaRs = value; }
        }

        public sbyte RoadType
        {
            get { return _roadType; }
            set { _roadType = value; }
        }

        public int SpeedLimit
        {
            get { return _speedLimit; }
            set { _speedLimit = value; }
        }

        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public int StreetNameID
        {
            get { return _streetNameID; }
            set { _streetNameID = value; }
        }

        public int StreetAliasID
        {
            get { return _streetAliasID; }
            set { _streetAliasID = value; }
        }

        public string StreetName
        {
            get { return _streetName; }
            set { _streetName = value; }
        }

        public string StreetAlias
        {
            get { return _streetAlias; }
            set { _streetAlias = value; }
        }

        public int XMin
        {
            get { return _xMin; }
            set { _xMin = value; }
        }

        public int YMin
        {
            get { return _yMin; }
            set { _yMin = value; }
        }

        public int XMax
        {
            get { return _xMax; }
            set { _xMax = value; }
        }

        public int YMax
        {
            get { return _yMax; }
            set { _yMax = value; }
        }

        public void SetStreetName(int id, string streetName)
        {
            _streetNameID = id;
            _streetName = streetName;
        }

        public void SetStreetAlias(int id, string alias)
        {
            _streetAliasID = id;
            _streetAlias = alias;
        }

        //**********
        // Convert our edge to the binary buffer we need to send back.
        //**********
        public static byte[] ToBinaryBuffer(Edge edge)
        {
            // Points must be non-null and hold at least one lat/lon pair. They are made relative
            // in place here and restored at the end, so the edge is changed while this runs and
            // stays relative if anything in between throws.
            edge.ConvertPointToRelative();
            byte bitLengthIndex = 0;
            int lenByte;
            int buffLength = 1; // Length is at least one byte: First byte is LSB order.                        

            lenByte = edge.CalcLength(edge.ID);
            // Header byte: bits 7-6 hold the ID length minus one, 5-4 the street name ID, 3-2 the
            // alias ID, 1-0 the delta count. CalcLength returns 1 to 4, so each fits two bits. An
            // ID of 300 takes 2 bytes and sets bits 7-6 to 01.
            bitLengthIndex |= Convert.ToByte(lenByte - 1 << 6);
            buffLength += lenByte;

            if (edge.StreetNameID != NavConstants.NULL_ID)
            {
                lenByte = edge.CalcLength(edge.StreetNameID);
                buffLength += lenByte;
            }
            else
            {
                // -1 is what gets written for a null ID below, so its length is sized the same
                // way.
                lenByte = edge.CalcLength(-1);
                buffLength += lenByte;
            }

            bitLengthIndex |= Convert.ToByte(lenByte - 1 << 4);

            if (edge.StreetAliasID != NavConstants.NULL_ID)
            {
                lenByte = edge.CalcLength(edge.StreetAliasID);
                buffLength += lenByte;
            }
            else
            {
                lenByte = edge.CalcLength(-1);
                buffLength += lenByte;
            }

            bitLengthIndex |= Convert.ToByte(lenByte - 1 << 2);
            buffLength += 2;    // Speed limit and road type.
            buffLength += 8;    // First two points.

            // The rest are deltas stored in one, two or three bytes each.

            lenByte = edge.CalcLength(edge.Points.Length / 2 - 1);
            bitLengthIndex |= Convert.ToByte(lenByte - 1);
            buffLength += lenByte;
            // These sizes must match the writes below byte for byte. The buffer is allocated once
            // and each write advances offset by what TxMath.GetBytes reports.
            for (int i = 2; i < edge.Points.Length; i++)
            {
                buffLength += edge.CalcPointLength(edge.Points[i]);
            }

            byte[] buf = new byte[buffLength];
            buf[0] = bitLengthIndex;
            int offset = 1;

            offset += TxMath.GetBytes(edge.ID, buf, offset);

            if (edge.StreetNameID != NavConstants.NULL_ID)
            {
                offset += TxMath.GetBytes(edge.StreetNameID, buf, offset);
            }
            else
            {
                offset += TxMath.GetBytes(-1, buf, offset); // -1 to denote NULL in length representation
            }

            if (edge.StreetAliasID != NavConstants.NULL_ID)
            {
                offset += TxMath.GetBytes(edge.StreetAliasID, buf, offset);
            }
            else
            {
                offset += TxMath.GetBytes(-1, buf, offset); // -1 to denote NULL in length representation
            }

            // Odd limits lose their low bit: 65 is written as 32 - 128 = -96 and reads back as 64.
            buf[offset++] = unchecked((byte)((edge.SpeedLimit >> 1) - 128));   // Half the limit, signed: 0 to 510 fit.
            // RoadType must be 0 to 127; Convert.ToByte throws OverflowException on a negative
            // sbyte.
            buf[offset++] = Convert.ToByte(edge.RoadType);

            // Number of pairs after the first, so a single-point edge writes 0.
            offset += TxMath.GetBytes(edge.Points.Length / 2 - 1, buf, offset);

            // The first point stays absolute, so it takes the full 32 bits.
            TxMath.GetBytes32(edge.Points[0], buf, offset);
            offset += 4;
            TxMath.GetBytes32(edge.Points[1], buf, offset);
            offset += 4;

            // The deltas are usually very small, so we store them in as few bytes as we can.
            // The low bits tell the length: 0 for one byte, 01 for two bytes and 11 for three bytes.
            for (int i = 2; i < edge.Points.Length; i++)
            {
                int value = edge.Points[i];
                // The tagged value always lands in exactly this many bytes. Any delta of 64 or
                // more in size becomes at least 256 after shifting, so it never drops into a
                // shorter CalcLength class.
                byte bits = Convert.ToByte(edge.CalcPointLength(value));
                if (bits == 1)
                {
                    // Tag bit 0, so a delta of 5 is written as 10.
                    value <<= 1;
                }
                else if (bits == 2)
                {
                    // Tag bits 01, so 100 becomes 401 in two bytes.
                    value = value << 2 | 1;
                }
                else
                {
                    // Tag bits 11, so -10000 becomes -39997 in three bytes.
                    value = value << 2 | 3;
                }
                // The tag sits in the lowest bits. FromBinaryBuffer can read it from the first
                // byte alone only because bytes go out least significant first.
                offset += TxMath.GetBytes(value, buf, offset);
            }

            // Restores the caller's absolute Points and recomputes the bounding box from them.
            edge.ConvertPointToAbsolute();
            return buf;
        }

        //********************
        // Construct an Edge from our binary buffer.
        //********************
        public static Edge FromBinaryBuffer(byte[] buff, ref int offset)
        {
            // Reads one edge starting at offset and leaves offset just past it. Field order must
            // mirror ToBinaryBuffer.
            Edge edge = new Edge();
            // Parse header.

            byte bitLengthIndex = buff[offset];
            offset++;

            // ID.
            byte lenByte = Convert.ToByte((bitLengthIndex >> 6 & 3) + 1);
            // The ID length comes from header bits 7-6; 00 means one byte.
            edge.ID = TxMath.GetInt32(buff, offset, lenByte);
            offset += lenByte;

            // Street name ID.
            lenByte = Convert.ToByte((bitLengthIndex >> 4 & 3) + 1);
            // Negative values written in fewer than four bytes, such as the -1 null marker and
            // negative deltas, come back negative only if TxMath.GetInt32 sign-extends them.
            int intValue = TxMath.GetInt32(buff, offset, lenByte);
            offset += lenByte;
            if (intValue != -1)
            {
                edge.StreetNameID = intValue;
            }
            else
            {
                edge.StreetNameID = NavConstants.NULL_ID;
            }

            // Street alias ID.
            lenByte = Convert.ToByte((bitLengthIndex >> 2 & 3) + 1);
            intValue = TxMath.GetInt32(buff, offset, lenByte);
            offset += lenByte;
            if (intValue != -1)
            {
                edge.StreetAliasID = intValue;
            }
            else
            {
                edge.StreetAliasID = NavConstants.NULL_ID;
            }


            // Extract Speed Limit and Road Type.
            edge.SpeedLimit = (sbyte)buff[offset++] + 128 << 1;
            // The speed byte above is undone as (signed byte + 128) << 1, since shift binds looser
            // than addition. A road type byte above 127 makes Convert.ToSByte throw.
            edge.RoadType = Convert.ToSByte(buff[offset++]);

            // Extract the points.
            lenByte = Convert.ToByte((bitLengthIndex & 3) + 1);
            int numPoints = TxMath.GetInt32(buff, offset, lenByte);

            offset += lenByte;

            // The first pair takes 8 bytes and every delta after it at least one byte.
            if (numPoints < 0 || numPoints > (buff.Length - offset - 8) / 2)
            {
                // With 20 bytes left after the count, at most (20 - 8) / 2 = 6 further pairs fit.
                // A larger or negative count is refused before the array is allocated.
                throw new ArgumentOutOfRangeException("buff", "Point count does not fit the buffer.");
            }

            // Start with the first two "full length" lat/lon pairs.
            edge.Points = new int[(numPoints + 1) << 1];
            edge.Points[0] = TxMath.GetInt32(buff, offset);
            offset += 4;
            edge.Points[1] = TxMath.GetInt32(buff, offset);
            offset += 4;
            for (int i = 2; i < (numPoints + 1) << 1; i++)
            {
                int pointBytes = buff[offset] & 1;
                if (pointBytes == 0)
                {
                    lenByte = 1;
                    edge.Points[i] = TxMath.GetInt32(buff, offset, lenByte);
                    // The arithmetic shift drops the tag bits and keeps the sign.
                    edge.Points[i] >>= 1;
                }
                else
                {
                    pointBytes = buff[offset] & 3;
                    if (1 == pointBytes)
                    {
                        lenByte = 2;
                    }
                    else
                    {
                        lenByte = 3;
                    }
                    edge.Points[i] = TxMath.GetInt32(buff, offset, lenByte);
                    edge.Points[i] >>= 2;
                }
                // We have to pass around lenByte so that we know how far
                // to jump in the buffer from one iteration to the next.
                offset += lenByte;
            }
            
            // Points must be absolute again before step lengths are computed; this also sets the
            // bounding box.
            edge.ConvertPointToAbsolute();
            
            edge.CalcDeltaRsAndLength();

            return edge;
        }

        //********************
        // Make all the Points absolute again. The first is already absolute.
        //********************
        private void ConvertPointToAbsolute()
        {
            // Runs forward so each point adds a predecessor that is already absolute. Relative
            // lats 100, 3, 7 become 100, 103, 110.
            for (int i = 1; i < Points.Length / 2; i++)
            {
                Points[i << 1] += Points[i - 1 << 1];
                Points[(i << 1) + 1] += Points[(i - 1 << 1) + 1];
            }
            CalcBoundingBox();
        }

        //********************
        // Calc our deltaRs based on the edge shape.
        //********************
        private void CalcDeltaRsAndLength()
        {
            int cosLat = TxMath.GetCosLat(Points[0]); // We can use any point, so we use the first.
            // One entry per point: entry k is the distance from point k to point k+1, and the last
            // entry is always 0.
            DeltaRs = new int[Points.Length / 2];
            int length = 0;

            for (int i = 1; i < Points.Length / 2; i++)
            {

                int x1 = Points[i << 1];
                int y1 = Points[(i << 1) + 1];
                int x2 = Points[i - 1 << 1];
                int y2 = Points[(i - 1 << 1) + 1];
                DeltaRs[i - 1] = Convert.ToInt32(TxMath.DistanceEx(x1 - x2, y1 - y2, cosLat));
                // A nonzero offset that DistanceEx returns as 0 still counts, as the sum of the
                // raw coordinate differences. Identical points stay 0.
                if (DeltaRs[i - 1] == 0)
                {
                    DeltaRs[i - 1] = Math.Abs(x2 - x1) + Math.Abs(y2 - y1);
                }
                length += DeltaRs[i - 1];
            }

            DeltaRs[Points.Length / 2 - 1] = 0;
            // Sum of the steps; a single-point edge gets 0.
            Length = length;
        }

        //********************
        // Make all the Points relative. The first must be kept absolute.
        //********************
        private void ConvertPointToRelative()
        {
            // Runs backward so each point subtracts a predecessor that is still absolute. Running
            // forward would subtract values already made relative.
            for (int i = Points.Length / 2 - 1; i > 0; i--)
            {
                Points[i << 1] -= Points[i - 1 << 1];
                Points[(i << 1) + 1] -= Points[(i - 1 << 1) + 1];
            }
        }

        private void CalcBoundingBox()
        {
            // Odd indexes are lon (X), even are lat (Y). Needs at least one pair.
            XMin = XMax = Points[1];
            YMin = YMax = Points[0];

            for (int i = 1; i < Points.Length / 2; i++)
            {
                if (XMin > Points[(i << 1) + 1])
                    XMin = Points[(i << 1) + 1];
                if (XMax < Points[(i << 1) + 1])
                    XMax = Points[(i << 1) + 1];

                if (YMin > Points[(i << 1)])
                    YMin = Points[(i << 1)];
                if (YMax < Points[(i << 1)])
                    YMax = Points[(i << 1)];
            }
        }

        //********************
        // Calc the length of this value when stored in our format.
        //********************
        private int CalcLength(int value)
        {
            // Smallest signed width of 1 to 4 bytes: 127 takes 1, 128 takes 2, 8388608 takes 4.
            if (value >= -128 && value <= 127)
            {
                return 1;
            }
            else if (value >= -32768 && value <= 32767)
            {
                return 2;
            }
            else if (value >= -8388608 && value <= 8388607)
            {
                return 3;
            }
            else
            {
                return 4;
            }
        }

        //********************
        // Get the value of the byte length used to encode length info.
        //********************        
        private int CalcPointLength(int value)
        {
            // These ranges leave room for the tag bits: 7 value bits in one byte, 14 in two, 22 in
            // three.
            if (value >= -64 && value <= 63)
            {
                return 1;
            }
            else if (value >= -8192 && value <= 8191)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }
    }
}
