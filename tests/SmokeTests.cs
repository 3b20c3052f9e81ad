using Xunit;

public class SmokeTests
{
    [Fact]
    public void NewsReaderTypeIsBuilt()
    {
        Assert.NotNull(typeof(rssreader));
    }
}
