// Stand-in for the lobby service, with the game server beside it: an in-memory ASP.NET Core SignalR hub at /lobby. A player is a
// connection, named by the sub and name claims of its access token (read, not verified).
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.WebUtilities;

public record Member(string ConnectionId, Guid PlayerId, string PlayerName);

public class Lobby
{
    public Guid Id { get; } = Guid.NewGuid();
    public Member Host { get; init; }
    public List<Member> Members { get; } = new();
    public object State => new { HostName = Host.PlayerName, HostId = Host.PlayerId, Players = Members.Select(m => new { m.PlayerId, m.PlayerName }) };
}

/// <summary>
/// Settings: urls (default http://localhost:5080), GameServer:Host (the address handed out when a
/// game starts) and GameServer:Port (default 9050; 0 takes a free one).
/// </summary>
public static class LobbyServer
{
    public static WebApplication Start(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["urls"] == null)
            builder.WebHost.UseUrls("http://localhost:5080");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddSignalR();
        builder.Services.AddSingleton(new List<Lobby>());
        builder.Services.AddSingleton(new GameServer(int.Parse(builder.Configuration["GameServer:Port"] ?? "9050")));
        var app = builder.Build();
        app.Lifetime.ApplicationStopping.Register(app.Services.GetRequiredService<GameServer>().Stop);
        app.MapHub<LobbyHub>("/lobby");
        app.Start();
        return app;
    }

    public static void Main(string[] args) => Start(args).WaitForShutdown();
}

public class LobbyHub(List<Lobby> lobbies, IConfiguration settings, GameServer gameServer) : Hub
{
    private Member Caller()
    {
        var request = Context.GetHttpContext().Request;
        var token = request.Query["access_token"].FirstOrDefault() ?? request.Headers.Authorization.ToString()["Bearer ".Length..];
        var claims = JsonDocument.Parse(WebEncoders.Base64UrlDecode(token.Split('.')[1])).RootElement;
        return new Member(Context.ConnectionId, claims.GetProperty("sub").GetGuid(), claims.GetProperty("name").GetString());
    }

    private Lobby Current() => lobbies.Find(l => l.Members.Any(m => m.ConnectionId == Context.ConnectionId));

    public async Task<object> CreateLobby()
    {
        var lobby = new Lobby { Host = Caller() };
        lock (lobbies)
        {
            lobby.Members.Add(lobby.Host);
            lobbies.Add(lobby);
        }

        await Groups.AddToGroupAsync(Context.ConnectionId, lobby.Id.ToString());
        await Clients.Caller.SendAsync("LobbyCreated", lobby.State);
        return new { Success = true, LobbyId = lobby.Id.ToString() };
    }

    public object GetLobbyList()
    {
        lock (lobbies)
            return new { Lobbies = lobbies.ToDictionary(l => l.Id, l => new { HostName = l.Host.PlayerName, HostId = l.Host.PlayerId, NumPlayers = l.Members.Count }) };
    }

    public async Task<object> JoinLobby(Guid lobbyId)
    {
        var lobby = lobbies.Find(l => l.Id == lobbyId);
        if (lobby == null)
            return new { Success = false, Message = "No such lobby" };
        lock (lobbies)
            lobby.Members.Add(Caller());
        await Groups.AddToGroupAsync(Context.ConnectionId, lobby.Id.ToString());
        await Clients.Group(lobby.Id.ToString()).SendAsync("PlayerJoined", lobby.State);
        return new { Success = true };
    }

    public async Task<object> LeaveLobby()
    {
        var lobby = Current();
        if (lobby == null)
            return new { Success = false, Message = "Not in a lobby" };
        lock (lobbies)
        {
            lobby.Members.RemoveAll(m => m.ConnectionId == Context.ConnectionId);
            if (lobby.Members.Count == 0)
                lobbies.Remove(lobby);
        }

        await Groups.RemoveFromGroupAsync(Context.ConnectionId, lobby.Id.ToString());
        await Clients.Group(lobby.Id.ToString()).SendAsync("PlayerLeft", lobby.State);
        return new { Success = true };
    }

    /// <summary>
    /// The host only; the lobby leaves the list and every member gets the game server's address.
    /// </summary>
    public async Task<object> StartGame()
    {
        var lobby = Current();
        if (lobby?.Host.ConnectionId != Context.ConnectionId)
            return new { Success = false, Message = "Only the host starts the game" };
        lock (lobbies)
            lobbies.Remove(lobby);
        var server = new { Ip = settings["GameServer:Host"] ?? "localhost", Port = gameServer.Port };
        await Clients.Group(lobby.Id.ToString()).SendAsync("GameAllocated", server);
        return new { Success = true };
    }
}
