using Xunit;

namespace D2000GUI.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Placeholder() { Assert.True(true); }
    }
}
