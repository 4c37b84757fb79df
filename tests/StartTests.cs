using EngineStub;
using Xunit;

public class StartTests : GameTest
{
    public StartTests(ServerFixture server) : base(server) { }

    [Fact]
    public void SignsInAndReachesTheMainScreen()
    {
        StartGame();
        Assert.Equal("500", Label("MainUI/GoldBtn/Text"));
        Assert.Equal("Tester", ThePlayer.name);
    }
}
