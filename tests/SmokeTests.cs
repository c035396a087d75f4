using UnityEngine;
using Xunit;
public class SmokeTests
{
    [Fact]
    public void Launches()
    {
        World.Start();
        Assert.NotNull(World.Sp);
        World.Do("tap", "play");
        World.Do("wait", "1");
        World.Do("left");
        World.NoExceptions();
    }
}
