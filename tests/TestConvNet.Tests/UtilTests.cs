/*
 * Checks the helpers used for training progress and display: TrainingGraph's halving store,
 * TrainingWindow's running average, and the number snapping and formatting of IMath and IType.
 */
using System.Linq;
using Neon;
using Neon.IO;
using Neon.Util;
using SimpleJSON;
using Xunit;

namespace TestConvNet.Tests
{
    public class UtilTests
    {
        [Fact]
        public void TrainingGraphHalvesWhenFullAndKeepsMeanExtentAndRange()
        {
            var g = new TrainingGraph(4);
            g.reset(0, 1);
            // Eight values go into four points, two values to a point: 1.5, 3.5, 5.5 and 7.5,
            // whose mean is 4.5.
            for (int i = 1; i <= 8; i++) { g.add(i); }
            Assert.Equal(4, g.p);
            Assert.Equal(8, g.size * g.pack2 / 2);
            Assert.Equal(4.5, g.v.Take(g.p).Average());
            Assert.Equal(8, g.maxv);

            // A ninth value finds the graph full, so pairs of points merge: (1.5 + 3.5) / 2 = 2.5
            // and (5.5 + 7.5) / 2 = 6.5. The -3 is not yet counted in p but already sets minv.
            g.add(-3);
            Assert.Equal(2, g.p);
            Assert.Equal(new[] { 2.5, 6.5 }, g.v.Take(g.p));
            Assert.Equal(-3, g.minv);

            // A saved graph loads as it was, partly filled point included.
            var h = new TrainingGraph(4);
            h.fromJSON(JSONNode.Parse(g.toJSON().ToString()));
            // The same three adds on both graphs must complete the partial point the same way.
            g.add(1); g.add(1); g.add(1);
            h.add(1); h.add(1); h.add(1);
            Assert.Equal(g.v.Take(g.p), h.v.Take(h.p));
            Assert.Equal(g.size * g.pack2 / 2, h.size * h.pack2 / 2);
        }

        [Fact]
        public void TrainingWindowAveragesTheLastSizeValuesOnly()
        {
            var w = new TrainingWindow(3);
            w.add(100);
            Assert.Equal(100, w.average);
            // Only the last three values, 1, 2 and 3, count, so the 100 drops out.
            w.add(1); w.add(2); w.add(3);
            Assert.Equal(2, w.average);
            w.reset();
            w.add(5);
            Assert.Equal(5, w.average);
        }

        [Fact]
        public void SnapUnitAndNumberFormats()
        {
            Assert.Equal(1, IMath.SnapUnit(1.2));
            Assert.Equal(20, IMath.SnapUnit(25));
            Assert.Equal(0.05, IMath.SnapUnit(0.06), 12);
            Assert.Equal(10000, IMath.SnapUnit(8000));
            Assert.Equal("500", IType.ToStringUnit(500, 3));
            Assert.Equal("12.3k", IType.ToStringUnit(12345, 3));
            Assert.Equal("2M", IType.ToStringUnit(2000000, 3));
            // 999.9 rounds to 1000 at three digits and so moves up to the k unit.
            Assert.Equal("1k", IType.ToStringUnit(999.9, 3));
            Assert.Equal("0.123", IType.ToStringReal(0.12345, 3));
        }
    }
}
