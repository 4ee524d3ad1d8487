// Stand-in for Steam and Steamworks.NET (namespace Steamworks, and its SteamManager script). Not
// Valve's or Steamworks.NET's code: a plain replacement written for this project with only the
// members that src/ uses. Steam "runs" when STEAM_BENUTZER names the signed-in user; the state that
// the players on this machine share (users, lobbies, where a player's server listens, invitations)
// lives in the folder STEAM_ORDNER. STEAM_FREUNDE names the user's friends, fixed while it runs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;

namespace Steamworks
{
    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public static explicit operator CSteamID(ulong value) => new(value);
        public static bool operator ==(CSteamID a, CSteamID b) => a.m_SteamID == b.m_SteamID;
        public static bool operator !=(CSteamID a, CSteamID b) => !(a == b);
        public bool Equals(CSteamID other) => this == other;
        public override bool Equals(object other) => other is CSteamID id && this == id;
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public override string ToString() => m_SteamID.ToString();
    }

    public enum EFriendFlags { k_EFriendFlagAll = 0xFFFF }
    public enum ELobbyType { k_ELobbyTypePrivate, k_ELobbyTypeFriendsOnly, k_ELobbyTypePublic, k_ELobbyTypeInvisible }
    public enum EResult { k_EResultOK = 1 }

    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
    public struct LobbyMatchList_t { public uint m_nLobbiesMatching; }
    public struct LobbyDataUpdate_t { public ulong m_ulSteamIDLobby; }
    public struct LobbyInvite_t { public ulong m_ulSteamIDUser; public ulong m_ulSteamIDLobby; }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; public CSteamID m_steamIDFriend; }

    /// <summary>A handler for one kind of result; SteamAPI.RunCallbacks delivers them.</summary>
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        public static Callback<T> Create(DispatchDelegate func)
        {
            // The returned object holds no link to the handler, so a handler stays registered
            // until the process ends; Steamworks.NET's Callback can be disposed to unregister it.
            SteamNetz.rueckrufe.Add((typeof(T), ergebnis => func((T)ergebnis)));
            return new Callback<T>();
        }
    }

    public static class SteamAPI
    {
        /// <summary>
        /// Unlike Steamworks.NET, this sets nothing up: it is true only when STEAM_BENUTZER named a
        /// user at startup.
        /// </summary>
        public static bool Init() => IsSteamRunning();
        public static bool IsSteamRunning() => SteamNetz.Ich != 0;

        public static void RunCallbacks()
        {
            if (!IsSteamRunning()) return;
            SteamNetz.PostAbholen();
            // Results are delivered only once 0.1 s of game time has passed since they were
            // queued, so a game that does not advance Time.time never receives them.
            while (SteamNetz.ergebnisse.Count > 0 && SteamNetz.ergebnisse.Peek().ab <= UnityEngine.Time.time)
            {
                object ergebnis = SteamNetz.ergebnisse.Dequeue().ergebnis;
                foreach (var (typ, rueckruf) in SteamNetz.rueckrufe.ToList().Where(r => r.typ == ergebnis.GetType()))
                    UnityEngine.Laufzeit.Geschuetzt(() => rueckruf(ergebnis));
            }
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => new(SteamNetz.Ich);
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => SteamNetz.Name(SteamNetz.Ich);

        // Nicknames are not kept here; the friend's persona name stands for one.
        public static string GetPlayerNickname(CSteamID steamIDPlayer) => SteamNetz.Name(steamIDPlayer.m_SteamID);
        public static string GetFriendPersonaName(CSteamID steamIDFriend) => SteamNetz.Name(steamIDFriend.m_SteamID);
        /// <summary>
        /// The flags are ignored: every name in STEAM_FREUNDE counts, whatever Steam would filter
        /// by flag.
        /// </summary>
        public static int GetFriendCount(EFriendFlags iFriendFlags) => SteamNetz.freunde.Count;
        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags) => new(SteamNetz.freunde.ElementAtOrDefault(iFriend).id);

        /// <summary>The friend gets LobbyInvite_t for the lobby this user is in, once its copy runs.</summary>
        public static bool InviteUserToGame(CSteamID steamIDFriend, string pchConnectString)
        {
            string post = Directory.CreateDirectory(SteamNetz.Pfad("post", steamIDFriend.ToString())).FullName;
            File.WriteAllText(Path.Combine(post, DateTime.UtcNow.Ticks.ToString()), SteamNetz.Ich + " " + SteamNetz.aktuelleLobby);
            return true;
        }
    }

    public static class SteamMatchmaking
    {
        static int anzahlFilter = 50;
        static List<ulong> gefunden = new();

        public static void AddRequestLobbyListResultCountFilter(int cMaxResults) => anzahlFilter = cMaxResults;

        /// <summary>Open lobbies whose owner's program that made them still runs, up to the count filter.</summary>
        public static void RequestLobbyList()
        {
            gefunden = SteamNetz.Lobbys().Where(l => l.Typ == (int)ELobbyType.k_ELobbyTypePublic && SteamNetz.Laeuft(l.Besitzer) && SteamNetz.Pid(l.Besitzer) == l.Pid)
                .Select(l => l.Id).Take(anzahlFilter).ToList();
            SteamNetz.Melden(new LobbyMatchList_t { m_nLobbiesMatching = (uint)gefunden.Count });
            anzahlFilter = 50;
        }

        public static CSteamID GetLobbyByIndex(int iLobby) => new(gefunden.ElementAtOrDefault(iLobby));

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) =>
            SteamNetz.Lobby(steamIDLobby.m_SteamID)?.Daten.GetValueOrDefault(pchKey) ?? "";

        public static bool RequestLobbyData(CSteamID steamIDLobby)
        {
            SteamNetz.Melden(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID });
            return true;
        }

        public static int GetNumLobbyMembers(CSteamID steamIDLobby) => SteamNetz.Lobby(steamIDLobby.m_SteamID)?.Mitglieder.Count ?? 0;

        /// <summary>
        /// cMaxMembers is ignored here, so nothing caps how many users JoinLobby lets in; Steam
        /// enforces the lobby's member limit.
        /// </summary>
        public static void CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            var lobby = new SteamNetz.LobbyDaten { Id = 109775240000000000UL + (ulong)(DateTime.UtcNow.Ticks % 1000000000000), Besitzer = SteamNetz.Ich, Pid = Environment.ProcessId, Typ = (int)eLobbyType };
            lobby.Mitglieder.Add(SteamNetz.Ich);
            SteamNetz.Aendern(lobby.Id, l => { }, lobby);
            SteamNetz.aktuelleLobby = lobby.Id;
            SteamNetz.Melden(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.Id });
            SteamNetz.Melden(new LobbyEnter_t { m_ulSteamIDLobby = lobby.Id });
        }

        /// <summary>
        /// Unlike Steam, which refuses writes from a non-owner, this stores the key in the lobby
        /// file in every case and only the return value is false for a non-owner or a missing
        /// lobby.
        /// </summary>
        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue) =>
            SteamNetz.Aendern(steamIDLobby.m_SteamID, l => l.Daten[pchKey] = pchValue) is { } l && l.Besitzer == SteamNetz.Ich;

        /// <summary>LobbyEnter_t, then a LobbyDataUpdate_t as Steam sends when a member joins.</summary>
        public static void JoinLobby(CSteamID steamIDLobby)
        {
            ulong id = steamIDLobby.m_SteamID;
            bool da = SteamNetz.Aendern(id, l => { if (!l.Mitglieder.Contains(SteamNetz.Ich)) l.Mitglieder.Add(SteamNetz.Ich); }) != null;
            if (da) SteamNetz.aktuelleLobby = id;
            // A lobby that does not exist still yields LobbyEnter_t, and that struct has no field
            // saying the entry failed.
            SteamNetz.Melden(new LobbyEnter_t { m_ulSteamIDLobby = id });
            if (da) SteamNetz.Melden(new LobbyDataUpdate_t { m_ulSteamIDLobby = id });
        }
    }

    /// <summary>The shared folder: users, lobbies, servers and invitations of the players on this machine.</summary>
    public static class SteamNetz
    {
        public class Benutzer
        {
            public string Name { get; set; }
            public int Pid { get; set; }
            public int Port { get; set; }
        }

        public class LobbyDaten
        {
            public ulong Id { get; set; }
            public ulong Besitzer { get; set; }
            public int Pid { get; set; }
            public int Typ { get; set; }
            public List<ulong> Mitglieder { get; set; } = new();
            public Dictionary<string, string> Daten { get; set; } = new();
        }

        internal static readonly List<(Type typ, Action<object> rueckruf)> rueckrufe = new();
        internal static readonly Queue<(float ab, object ergebnis)> ergebnisse = new();

        // Results come back a moment later, as from Steam's servers.
        internal static void Melden(object ergebnis) => ergebnisse.Enqueue((UnityEngine.Time.time + 0.1f, ergebnis));
        internal static ulong aktuelleLobby;
        static readonly string ordner = Environment.GetEnvironmentVariable("STEAM_ORDNER") is { Length: > 0 } o ? o : Path.Combine(Path.GetTempPath(), "steam-ordner");
        static (ulong von, ulong lobby) letzteEinladung;
        static int naechsteAbholung;

        public static ulong Ich { get; } = Anmelden(Environment.GetEnvironmentVariable("STEAM_BENUTZER"));

        // The friends that STEAM_FREUNDE names, in its order; known by name before they have ever run.
        internal static readonly List<(ulong id, string name)> freunde = (Environment.GetEnvironmentVariable("STEAM_FREUNDE") ?? "")
            .Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).Select(n => (SteamId(n), n)).ToList();

        internal static string Pfad(params string[] teile) => Path.Combine(new[] { ordner }.Concat(teile).ToArray());

        // A stable SteamID for each user name.
        static ulong SteamId(string name)
        {
            ulong hash = 14695981039346656037UL;
            foreach (char c in name) hash = (hash ^ c) * 1099511628211UL;
            return 76561197960265728UL + hash % 1000000000UL;
        }

        static ulong Anmelden(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            ulong id = SteamId(name);
            Schreiben(Pfad("benutzer", id.ToString()), new Benutzer { Name = name, Pid = Environment.ProcessId });
            return id;
        }

        static T Lesen<T>(string datei) where T : class
        {
            for (int versuch = 0; ; versuch++)
            {
                try { return File.Exists(datei) ? JsonSerializer.Deserialize<T>(File.ReadAllText(datei)) : null; }
                catch (Exception e) when (versuch < 20 && e is IOException or JsonException) { Thread.Sleep(5); }
            }
        }

        static void Schreiben<T>(string datei, T inhalt)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(datei));
            string neu = datei + "." + Environment.ProcessId;
            File.WriteAllText(neu, JsonSerializer.Serialize(inhalt));
            File.Move(neu, datei, true);
        }

        // Changes of a lobby file one process at a time.
        internal static LobbyDaten Aendern(ulong lobbyId, Action<LobbyDaten> aenderung, LobbyDaten neu = null)
        {
            Directory.CreateDirectory(ordner);
            FileStream sperre = null;
            while (sperre == null)
            {
                try { sperre = new FileStream(Pfad("sperre"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
                catch (IOException) { Thread.Sleep(5); }
            }
            using (sperre)
            {
                LobbyDaten lobby = neu ?? Lobby(lobbyId);
                if (lobby == null) return null;
                aenderung(lobby);
                Schreiben(Pfad("lobbys", lobbyId.ToString()), lobby);
                return lobby;
            }
        }

        static Benutzer BenutzerDaten(ulong id) => Lesen<Benutzer>(Pfad("benutzer", id.ToString()));
        internal static LobbyDaten Lobby(ulong id) => Lesen<LobbyDaten>(Pfad("lobbys", id.ToString()));

        internal static IEnumerable<LobbyDaten> Lobbys() => Directory.Exists(Pfad("lobbys"))
            ? Directory.GetFiles(Pfad("lobbys")).Where(d => ulong.TryParse(Path.GetFileName(d), out _)).Select(d => Lesen<LobbyDaten>(d)).Where(l => l != null).OrderBy(l => l.Id)
            : Enumerable.Empty<LobbyDaten>();

        internal static string Name(ulong id) => BenutzerDaten(id)?.Name ?? freunde.FirstOrDefault(f => f.id == id).name ?? "";
        internal static int Pid(ulong id) => BenutzerDaten(id)?.Pid ?? 0;

        internal static bool Laeuft(ulong id)
        {
            Benutzer b = BenutzerDaten(id);
            if (b == null) return false;
            try { return !Process.GetProcessById(b.Pid).HasExited; }
            catch (ArgumentException) { return false; }
        }

        /// <summary>FizzySteamworks tells where this user's server listens (0: none).</summary>
        public static void ServerMelden(int port)
        {
            Benutzer b = BenutzerDaten(Ich);
            b.Port = port;
            Schreiben(Pfad("benutzer", Ich.ToString()), b);
        }

        public static int ServerPort(ulong steamId) => Laeuft(steamId) ? BenutzerDaten(steamId).Port : 0;

        // Invitations that arrived for this user become LobbyInvite_t.
        internal static void PostAbholen()
        {
            if (naechsteAbholung++ % 10 != 0 || !Directory.Exists(Pfad("post", Ich.ToString()))) return;
            foreach (string brief in Directory.GetFiles(Pfad("post", Ich.ToString())).OrderBy(d => d))
            {
                ulong[] teile = File.ReadAllText(brief).Split(' ').Select(ulong.Parse).ToArray();
                File.Delete(brief);
                letzteEinladung = (teile[0], teile[1]);
                Melden(new LobbyInvite_t { m_ulSteamIDUser = teile[0], m_ulSteamIDLobby = teile[1] });
            }
        }

        /// <summary>The Steam overlay's part: accepting the last invitation asks the game to join that lobby.</summary>
        public static bool EinladungAnnehmen()
        {
            if (letzteEinladung.lobby == 0) return false;
            Melden(new GameLobbyJoinRequested_t { m_steamIDLobby = new(letzteEinladung.lobby), m_steamIDFriend = new(letzteEinladung.von) });
            return true;
        }
    }
}

/// <summary>Stand-in for Steamworks.NET's SteamManager script: pumps Steam's callbacks every frame.</summary>
public class SteamManager : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Unlike Steamworks.NET's SteamManager, this calls neither SteamAPI.Init nor Shutdown and
    /// keeps no single instance; it only pumps callbacks.
    /// </summary>
    void Update() => Steamworks.SteamAPI.RunCallbacks();
}
