/*
 * Checks that TileOverlap.Create validates an overlap against layer limits, and checks how the
 * Result type handles failure and combining. A stub supplies limits of 5 % to 50 %.
 */
using System;
using Fei.Types;
using Maps.Plugins.Data.Helpers.Tile;
using Maps.Plugins.Interfaces;
using Xunit;
using Result = Maps.Plugins.Data.Helpers.Result.Result;

namespace Maps.Plugins.Data.Tests
{
    public class TileOverlapTests
    {
        private readonly ITileLayerLimits limits = new Limits();

        [Fact]
        public void Create_IsOkInsideTheLimits_AndNullWithoutPercentage()
        {
            // Value.Value reads the Result's value and then the overlap's own value; the double
            // and Percentage overloads both succeed inside the limits.
            Assert.Equal(0.05, TileOverlap.Create(0.05, limits).Value.Value);
            Assert.Equal(0.5, TileOverlap.Create(new Percentage(0.5), limits).Value.Value);
            // A null Percentage is not a failure: it succeeds with a null value.
            Assert.Null(TileOverlap.Create((Percentage)null, limits).Value.Value);
        }

        [Fact]
        public void Create_OutsideTheLimits_FailsWithTheLimitsInTheMessage()
        {
            var above = TileOverlap.Create(0.6, limits);

            Assert.True(TileOverlap.Create(0.01, limits).IsFailure);
            Assert.True(above.IsFailure);
            // The limits 0.05 and 0.5 appear in the message as whole percentages, "5 %" and "50
            // %".
            Assert.Equal("Overlap must be between 5 % and 50 %", above.Error);
        }

        [Fact]
        public void Result_ValueOfAFailureThrows_AndCombineGivesTheFirstFailure()
        {
            var first = Result.Fail("first");

            // Reading Value from a failed Result throws instead of returning a default.
            Assert.Throws<InvalidOperationException>(() => Result.Fail<int>("failed").Value);
            // Combine returns the first failure instance itself and ignores later ones.
            Assert.Same(first, Result.Combine(Result.Ok(), first, Result.Fail("second")));
            Assert.True(Result.Combine(Result.Ok(), Result.Ok()).IsSuccess);
        }

        private class Limits : ITileLayerLimits
        {
            public double OverlapMin => 0.05;

            public double OverlapMax => 0.5;
        }
    }
}
