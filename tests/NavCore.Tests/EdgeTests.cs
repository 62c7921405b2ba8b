/*
 * Writes one edge as a binary record and reads it back. It checks the stored fields and the values
 * derived from its points: bounding box, step lengths and total length. Finally it sets the point
 * count too high and expects the read to throw rather than run past the buffer.
 */
using System;
using AlroVia.Modules.NavCore;
using Xunit;

namespace AlroVia.Modules.NavCore.Tests
{
    public class EdgeTests
    {
        [Fact]
        public void EdgeRecordReadsBackWhatWasWritten()
        {
            int[] points = { 4000000, -7400000, 4000050, -7400000, 4000050, -7399000, 4010050, -7399000 };
            Edge edge = new Edge { ID = 200, StreetNameID = 7, StreetAliasID = NavConstants.NULL_ID, SpeedLimit = 100,
                RoadType = NavConstants.HIGHWAY, Points = (int[])points.Clone() };
            byte[] record = Edge.ToBinaryBuffer(edge);

            int offset = 0;
            Edge read = Edge.FromBinaryBuffer(record, ref offset);

            // The offset ends exactly at the record's end, so a caller can read the next record
            // straight after it.
            Assert.Equal(record.Length, offset);
            Assert.Equal(200, read.ID);
            Assert.Equal(7, read.StreetNameID);
            Assert.Equal(NavConstants.NULL_ID, read.StreetAliasID);
            Assert.Equal(100, read.SpeedLimit);
            Assert.Equal(NavConstants.HIGHWAY, read.RoadType);
            Assert.Equal(points, read.Points);
            // The box order is min lon, min lat, max lon, max lat, taken over every point.
            Assert.Equal(new[] { -7400000, 4000000, -7399000, 4010050 }, new[] { read.XMin, read.YMin, read.XMax, read.YMax });
            // There is one step per point, and the last point has nothing after it, so its step is
            // 0.
            Assert.Equal(new[] { 50, 766, 10000, 0 }, read.DeltaRs); // the lon step is scaled by the cosine of 40 degrees
            // The length is the sum of the steps: 50 + 766 + 10000 = 10816.
            Assert.Equal(10816, read.Length);

            record[7] = 50; // header, two bytes of ID, name, alias, speed limit and road type come before the count
            offset = 0;
            Assert.Throws<ArgumentOutOfRangeException>(() => Edge.FromBinaryBuffer(record, ref offset));
        }
    }
}
