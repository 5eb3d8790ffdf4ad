using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class ColorTests
    {
        [Fact]
        public void HexStringsBecomeColours()
        {
            Assert.Equal(new Color(1f, 0f, 0f, 1f), "#FF0000".ToColor());
            Assert.Equal(new Color(0f, 0f, 1f, 0.5019608f), "0000FF80".ToColor());
        }
    }
}
