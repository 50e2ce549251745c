using Xunit;

namespace GE.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void gameStarts()
        {
            GameThread.run(() => GameThread.Game.RunOneFrame());
        }
    }
}
