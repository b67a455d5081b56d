using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Servers;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the game against the servers' stand-in, started in this process on a free loopback port
/// with its own data folder and settings file.
/// </summary>
public abstract class NetworkTest : GameTest
{
    const string Settings = "{\"local_push\":1,\"last_version_ios\":4,\"last_version_aos\":4}";
    protected readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();
    WebApplication _servers;

    protected void Serve(string settings = Settings)
    {
        string folder = Path.Combine(DataFolder, "servers");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "settings.txt"), settings);
        int port = FreePort();
        _servers = StandInServers.Start(port, folder, Path.Combine(folder, "settings.txt"), 48.8566, 2.3522, Received.Enqueue);
        Environment.SetEnvironmentVariable("GAME_SERVER_ADDRESS", "127.0.0.1:" + port);
    }

    /// <summary>
    /// Points the game at a loopback port where nothing listens, as when the servers are down.
    /// </summary>
    protected static void ServersDown()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_ADDRESS", "127.0.0.1:" + FreePort());
    }

    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// The lines the servers printed that start with the given words.
    /// </summary>
    protected string[] ReceivedLines(string start)
    {
        return Received.Where(line => line.StartsWith(start, StringComparison.Ordinal)).ToArray();
    }

    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_ADDRESS", null);
        Environment.SetEnvironmentVariable("GAME_USER_ID", null);
        if (_servers != null)
        {
            _servers.StopAsync().Wait();
            _servers.DisposeAsync().AsTask().Wait();
        }
        base.Dispose();
    }
}

public class CloudSaveTests : NetworkTest
{
    public CloudSaveTests()
    {
        Serve();
        Environment.SetEnvironmentVariable("GAME_USER_ID", "alice");
    }

    void SaveToCloudThenNewInstall()
    {
        Start();
        Stat._rewindItemCount = 42;
        GameDataManager.GetSharedInstance().SaveData(true);
        EngineHost.RunSeconds(0.5f);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(DataFolder, "new-install"));
        Restart();
    }

    [Fact]
    public void ANewInstallOffersTheCloudSaveAndYesLoadsIt()
    {
        SaveToCloudThenNewInstall();

        Assert.Contains("gamedata save alice", ReceivedLines("gamedata save"));
        Assert.Equal("Cloud Save", TextAt("UICanvas/PopupUI/BackgroundImage/TitleText"));
        Run("click UICanvas/PopupUI/BackgroundImage/YesButton");

        Assert.False(Shown("UICanvas/PopupUI"));
        Assert.Equal(42, Stat._rewindItemCount);
        Assert.Equal("42", TextAt("UICanvas/PlayUI/UndoButton/CountText"));
    }

    [Fact]
    public void NoKeepsTheLocalSave()
    {
        SaveToCloudThenNewInstall();
        Run("click UICanvas/PopupUI/BackgroundImage/NoButton");

        Assert.False(Shown("UICanvas/PopupUI"));
        Assert.Equal(8, Stat._rewindItemCount);
        Restart();
        Assert.False(Shown("UICanvas/PopupUI"));
        Assert.Equal(8, Stat._rewindItemCount);
    }

    [Fact]
    public void NothingIsOfferedWhenTheServerHasNoSave()
    {
        Start();

        Assert.Equal(new[] { "gamedata load alice error" }, ReceivedLines("gamedata load"));
        Assert.False(Shown("UICanvas/PopupUI"));
    }

    [Fact]
    public void WithTheServerDownNothingIsOfferedAndTheSaveIsKeptLocally()
    {
        ServersDown();
        Start();
        Run("down");
        Assert.False(Shown("UICanvas/PopupUI"));
        Assert.Equal(3, Buildings(2));

        Stat._rewindItemCount = 42;
        GameDataManager.GetSharedInstance().SaveData(true);
        EngineHost.RunSeconds(0.5f);
        Restart();
        Assert.Equal(42, Stat._rewindItemCount);
    }
}

public class AnalyticsTests : NetworkTest
{
    public AnalyticsTests()
    {
        Serve();
    }

    [Fact]
    public void GameEventsReachTheServerWithTheDeviceFields()
    {
        Start();

        string line = Assert.Single(ReceivedLines("analytics YOUR_NANALYTICS_APP_KEY start_age "));
        Assert.Matches("\"age_index\":0,\"uuid\":\"\\w+\",\"os\":\"Android[^\"]*\",\"device_model\":\"[^\"]+\",\"created_at\":\"[-0-9T:.]+\"}$", line);
    }

    [Fact]
    public void TheTestScreenSendsOnlyOnceTheAppKeyIsSet()
    {
        GameHost.Start("NAnalyticsTest");
        Run("gui SET");
        Assert.Empty(ReceivedLines("analytics"));

        Run("gui APPKEY");
        Run("gui SET");
        Assert.Matches("^analytics YOUR_APP_KEY SET \\{\"a\":\"b\",\"uuid\":", Assert.Single(ReceivedLines("analytics")));
    }
}

public class RemoteSettingsTests : NetworkTest
{
    [Fact]
    public void ANewerVersionOpensTheUpdatePopupOnceAndLocalPushZeroStopsReminders()
    {
        Serve("{\"local_push\":0,\"last_version_ios\":4,\"last_version_aos\":5}");
        Start();
        Assert.True(Shown("UICanvas/NewUpdatePopupUI"));
        Run("pause");
        Assert.Empty(AndroidJavaObject.ScheduledNotifications);

        Restart();
        Assert.False(Shown("UICanvas/NewUpdatePopupUI"));
    }

    [Fact]
    public void WithTheServerDownRemindersAreScheduledAndNoUpdateIsOffered()
    {
        ServersDown();
        Start();
        Run("pause");

        Assert.False(Shown("UICanvas/NewUpdatePopupUI"));
        Assert.Equal(new[] { "10000", "15000", "20000" }, AndroidJavaObject.ScheduledNotifications.Keys);
    }
}

public class GeoHashTests : NetworkTest
{
    [Fact]
    public void TheStartSendsTheLookedUpLocation()
    {
        Serve();
        Start();

        string line = Assert.Single(ReceivedLines("analytics YOUR_NANALYTICS_APP_KEY geohash "));
        Assert.StartsWith("analytics YOUR_NANALYTICS_APP_KEY geohash {\"location\":{\"lat\":48.8566,\"lon\":2.3522},\"uuid\":", line);
    }
}

public class WebProtocolTests : NetworkTest
{
    public WebProtocolTests()
    {
        Serve();
        Cookie.GetSharedInstance().ClearCookie();
    }

    static WebProtocol.Response Send(WebProtocol.Request request)
    {
        WebProtocol.Response answer = null;
        WebProtocolManager.Instance().SendRequest("http://webapi.example/", request, response => answer = response);
        EngineHost.RunSeconds(1f);
        return answer;
    }

    [Fact]
    public void AuthorizeStoresTheCookieThatLetsTestThrough()
    {
        Assert.Equal(0, Send(new WebProtocol.ToServer.Authorize()).code);
        Assert.StartsWith("auth=", Cookie.GetSharedInstance().GetCookie()["Cookie"]);

        Assert.Equal(0, Send(new WebProtocol.ToServer.Test()).code);
        Assert.Equal(new[] { "webapi authorize 0", "webapi test 0" }, ReceivedLines("webapi"));
    }

    [Fact]
    public void WithoutTheCookieTheServersCodeComesBackAndAServerThatDoesNotAnswerGivesMinusOne()
    {
        Assert.Equal(401, Send(new WebProtocol.ToServer.Test()).code);
        ServersDown();
        Assert.Equal(-1, Send(new WebProtocol.ToServer.Test()).code);
    }
}
