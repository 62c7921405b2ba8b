using System;

namespace AlroVia.Modules.Generic
{
    /// <summary>
    /// Helpers of the edge and id buffers, least significant byte first, and of the shape math.
    /// Coordinates are degrees x 100 000; a cosine of latitude is scaled by 8192.
    /// </summary>
    public static class TxMath
    {
        //**********
        // Write value in the fewest bytes that hold it as a signed number; returns that count.
        //**********
        public static int GetBytes(int value, byte[] buf, int offset)
        {
            int length;
            if (value >= -128 && value <= 127)
            {
                length = 1;
            }
            else if (value >= -32768 && value <= 32767)
            {
                length = 2;
            }
            else if (value >= -8388608 && value <= 8388607)
            {
                length = 3;
            }
            else
            {
                length = 4;
            }
            PutBytes(value, buf, offset, length);
            return length;
        }

        public static void GetBytes32(int value, byte[] buf, int offset)
        {
            PutBytes(value, buf, offset, 4);
        }

        private static void PutBytes(int value, byte[] buf, int offset, int length)
        {
            for (int i = 0; i < length; i++)
            {
                buf[offset + i] = (byte)(value >> (i << 3));
            }
        }

        //**********
        // Read length bytes and carry the sign of the last one.
        //**********
        public static int GetInt32(byte[] buf, int offset, int length)
        {
            int value = (sbyte)buf[offset + length - 1];
            for (int i = length - 2; i >= 0; i--)
            {
                value = value << 8 | buf[offset + i];
            }
            return value;
        }

        public static int GetInt32(byte[] buf, int offset)
        {
            return GetInt32(buf, offset, 4);
        }

        public static int GetCosLat(int lat)
        {
            return (int)(Math.Cos(lat / 100000.0 * Math.PI / 180) * 8192);
        }

        //**********
        // Straight length of a step in coordinate units; the lon part is scaled by cosLat / 8192.
        //**********
        public static double DistanceEx(int dLat, int dLon, int cosLat)
        {
            double lon = (double)dLon * cosLat / 8192;
            return Math.Sqrt((double)dLat * dLat + lon * lon);
        }
    }
}
