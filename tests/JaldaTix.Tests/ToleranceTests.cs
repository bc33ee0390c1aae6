/*
 * Checks that a test history passes, with an empty failure message, only when the average
 * first-column tip count over ten iterations falls inside the tolerance of the narrowest band
 * holding the expected rate.
 */
using JaldaTix;
using Xunit;

public class ToleranceTests
{
    // 100 theoretical tips; 100 mm/hr lies in both bands and takes the narrower 2 % (98.0 to
    // 102.0), 180 mm/hr only in the 5 % band (95.0 to 105.0).
    [Theory]
    [InlineData(100f, 1020, true)]
    [InlineData(100f, 1021, false)]
    [InlineData(100f, 980, true)]
    [InlineData(100f, 979, false)]
    [InlineData(180f, 1050, true)]
    public void TheAverageIsJudgedAgainstTheNarrowestBandHoldingTheRate(float rate, int tenCountSum, bool passed)
    {
        SelectModel model = new SelectModel();
        model.Bucket.TheoreticalTips = 100f;
        model.Tolerances.Add(new TolerancePoint { Lower = 0, Upper = 200, Tolerance = 0.05f });
        model.Tolerances.Add(new TolerancePoint { Lower = 50, Upper = 150, Tolerance = 0.02f });
        StationData.TestHistory history = new StationData.TestHistory { ExpectedRate = rate, Iterations = 10 };
        history.TipCounts = new int[10, 2];
        for (int i = 0; i < 10; i++)
        {
            // Spreads tenCountSum over the ten rows so they sum to it exactly, e.g. 1021 gives 103
            // in row 0 and 102 in the other nine, an average of 102.1.
            history.TipCounts[i, 0] = tenCountSum / 10 + (i < tenCountSum % 10 ? 1 : 0);
            history.TipCounts[i, 1] = history.TipCounts[i, 0] - 1;
        }

        string failure = history.ProcessTest(model);
        Assert.Equal(passed, history.TestPassed);
        Assert.Equal(passed, failure == string.Empty);
    }
}
