// Stand-in for Mirror and its transports (namespaces Mirror, kcp2k, Mirror.FizzySteam). Not
// Mirror's code: a plain replacement written for this project with only the members that src/
// uses. Players on this machine talk over loopback TCP sockets. There is no weaver: a [Command],
// [ClientRpc] or [TargetRpc] method starts with one line that calls Command, ClientRpc or TargetRpc
// below, which send the call where it belongs and say whether the body must not run here; a
// [SyncVar]'s property calls SyncVarSetzen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    /// <summary>Says where a server listens and where a client connects; the sockets are NetworkServer's and NetworkClient's.</summary>
    public abstract class Transport : MonoBehaviour
    {
        internal abstract IPEndPoint Lauschpunkt();
        internal virtual void Lauscht(int port) { }
        internal virtual void LauschtNichtMehr() { }
        internal abstract IPEndPoint Zielpunkt(string adresse);
    }

    public class MultiplexTransport : Transport
    {
        public Transport[] transports = new Transport[0];
        /// <summary>
        /// Every call goes to transports[0] only, so any later transports are never used; Mirror's
        /// MultiplexTransport starts a server on each of its transports and has a client use the
        /// first one that is available.
        /// </summary>
        internal override IPEndPoint Lauschpunkt() => transports[0].Lauschpunkt();
        internal override void Lauscht(int port) => transports[0].Lauscht(port);
        internal override void LauschtNichtMehr() => transports[0].LauschtNichtMehr();
        internal override IPEndPoint Zielpunkt(string adresse) => transports[0].Zielpunkt(adresse);
    }

    /// <summary>One socket carrying length-prefixed messages.</summary>
    internal sealed class Leitung
    {
        readonly Socket sock;
        readonly List<byte> puffer = new();
        internal bool offen = true;

        internal Leitung(Socket sock)
        {
            this.sock = sock;
            sock.NoDelay = true;
        }

        internal void Senden(byte[] nachricht)
        {
            if (!offen) return;
            try
            {
                sock.Send(BitConverter.GetBytes(nachricht.Length));
                sock.Send(nachricht);
            }
            catch (Exception e) when (e is SocketException or ObjectDisposedException) { offen = false; }
        }

        internal List<byte[]> Empfangen()
        {
            var nachrichten = new List<byte[]>();
            try
            {
                if (offen && sock.Poll(0, SelectMode.SelectRead) && sock.Available == 0) offen = false;
                while (offen && sock.Available > 0)
                {
                    var block = new byte[sock.Available];
                    puffer.AddRange(block.Take(sock.Receive(block)));
                }
            }
            catch (Exception e) when (e is SocketException or ObjectDisposedException) { offen = false; }
            while (puffer.Count >= 4 && puffer.Count >= 4 + BitConverter.ToInt32(puffer.Take(4).ToArray()))
            {
                int laenge = BitConverter.ToInt32(puffer.Take(4).ToArray());
                nachrichten.Add(puffer.Skip(4).Take(laenge).ToArray());
                puffer.RemoveRange(0, 4 + laenge);
            }
            return nachrichten;
        }

        internal void Schliessen()
        {
            offen = false;
            sock.Close();
        }
    }

    enum Art : byte { Bereit, Erzeugen, Entfernen, Cmd, Rpc, SyncVar, Szene }

    /// <summary>Messages: a kind, then ints, floats, strings, bools and arrays of them.</summary>
    internal static class Nachricht
    {
        internal static byte[] Bauen(Art art, params object[] werte)
        {
            var strom = new MemoryStream();
            var w = new BinaryWriter(strom);
            w.Write((byte)art);
            w.Write(werte.Length);
            foreach (object wert in werte) Schreiben(w, wert);
            return strom.ToArray();
        }

        static void Schreiben(BinaryWriter w, object wert)
        {
            switch (wert)
            {
                case null: w.Write('n'); break;
                case int i: w.Write('i'); w.Write(i); break;
                case uint u: w.Write('u'); w.Write(u); break;
                case float f: w.Write('f'); w.Write(f); break;
                case bool b: w.Write('b'); w.Write(b); break;
                case string s: w.Write('s'); w.Write(s); break;
                case Array feld:
                    w.Write('a');
                    w.Write(feld.GetType().GetElementType().Name);
                    w.Write(feld.Length);
                    foreach (object element in feld) Schreiben(w, element);
                    break;
                // Only null, int, uint, float, bool, string and arrays of these can be sent as
                // arguments or SyncVar values. Any other type throws ArgumentException here,
                // unlike Mirror, which also writes types such as Vector3 and NetworkIdentity.
                default: throw new ArgumentException("nicht übertragbar: " + wert.GetType());
            }
        }

        internal static (Art art, object[] werte) Lesen(byte[] daten)
        {
            var r = new BinaryReader(new MemoryStream(daten));
            var art = (Art)r.ReadByte();
            var werte = new object[r.ReadInt32()];
            for (int i = 0; i < werte.Length; i++) werte[i] = Wert(r);
            return (art, werte);
        }

        static object Wert(BinaryReader r)
        {
            switch (r.ReadChar())
            {
                case 'i': return r.ReadInt32();
                case 'u': return r.ReadUInt32();
                case 'f': return r.ReadSingle();
                case 'b': return r.ReadBoolean();
                case 's': return r.ReadString();
                case 'a':
                    Type typ = Type.GetType("System." + r.ReadString());
                    var feld = Array.CreateInstance(typ, r.ReadInt32());
                    for (int i = 0; i < feld.Length; i++) feld.SetValue(Wert(r), i);
                    return feld;
                default: return null;
            }
        }
    }

    public abstract class NetworkConnection
    {
        public int connectionId;
        public NetworkIdentity identity { get; internal set; }
        internal Leitung leitung;
        internal void Senden(byte[] nachricht) => leitung?.Senden(nachricht);
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        internal bool bereit;

        /// <summary>The server closes this client's connection; OnServerDisconnect follows.</summary>
        public void Disconnect() => leitung?.Schliessen();
    }

    public class LocalConnectionToClient : NetworkConnectionToClient { }

    public class NetworkConnectionToServer : NetworkConnection { }

    public class NetworkIdentity : MonoBehaviour
    {
        public uint netId { get; internal set; }
        public bool isServer { get; internal set; }
        public bool isClient { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public bool hasAuthority { get; internal set; }
        public NetworkConnectionToClient connectionToClient { get; internal set; }

        internal string vorlage;
        internal List<NetworkBehaviour> Verhalten => gameObject.komponenten.OfType<NetworkBehaviour>().ToList();

        // [SyncVar] fields as (behaviour index, field name, value), for a client that spawns this object.
        internal object[] Zustand() => Verhalten.SelectMany((nb, i) => NetworkBehaviour.SyncFelder(nb.GetType())
            .SelectMany(f => new[] { i, f.Name, f.GetValue(nb) })).ToArray();

        internal void Aufrufen(int index, string methode, object[] argumente, NetworkConnection absender)
        {
            NetworkBehaviour nb = Verhalten[index];
            MethodInfo m = nb.GetType().GetMethod(methode, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m.GetCustomAttribute<TargetRpcAttribute>() != null)
                argumente = new object[] { absender is NetworkConnectionToClient k ? k : null }.Concat(argumente).ToArray();
            NetworkBehaviour.eingehend = (nb, methode);
            Laufzeit.Geschuetzt(() => m.Invoke(nb, argumente));
            NetworkBehaviour.eingehend = default;
        }

        internal void Starten(string rueckruf) => Verhalten.ForEach(nb => Laufzeit.Geschuetzt(() => nb.GetType().GetMethod(rueckruf).Invoke(nb, null)));
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal static (NetworkBehaviour, string) eingehend;

        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public uint netId => netIdentity != null ? netIdentity.netId : 0;
        public bool isServer => netIdentity != null && netIdentity.isServer;
        public bool isClient => netIdentity != null && netIdentity.isClient;
        public bool isLocalPlayer => netIdentity != null && netIdentity.isLocalPlayer;
        public bool hasAuthority => netIdentity != null && netIdentity.hasAuthority;

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }

        internal static IEnumerable<FieldInfo> SyncFelder(Type typ) =>
            typ.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.GetCustomAttribute<SyncVarAttribute>() != null);

        int Index => netIdentity.Verhalten.IndexOf(this);

        bool Eingehend(string methode)
        {
            if (eingehend != (this, methode)) return false;
            eingehend = default;
            return true;
        }

        /// <summary>Weaver stand-in for a [Command]: on a client it sends the call to the server and
        /// returns true (the body must not run here); on the server the body runs.</summary>
        protected bool Command(string methode, params object[] argumente)
        {
            if (Eingehend(methode) || isServer) return false;
            if (!NetworkClient.isConnected) Debug.LogWarning("Command " + methode + " ohne Verbindung zum Server");
            else NetworkClient.connection.Senden(Nachricht.Bauen(Art.Cmd, netId, Index, methode, argumente));
            return true;
        }

        /// <summary>Weaver stand-in for a [ClientRpc]: the server sends it to every client; the body
        /// runs where a client receives it, and on the host.</summary>
        protected bool ClientRpc(string methode, params object[] argumente)
        {
            if (Eingehend(methode)) return false;
            if (!NetworkServer.active)
            {
                Debug.LogWarning("ClientRpc " + methode + " auf einem Client aufgerufen");
                return true;
            }
            NetworkServer.AnAlle(Nachricht.Bauen(Art.Rpc, netId, Index, methode, argumente));
            return !isClient;
        }

        /// <summary>Weaver stand-in for a [TargetRpc]: the body runs on that one connection's client.</summary>
        protected bool TargetRpc(NetworkConnection conn, string methode, params object[] argumente)
        {
            if (Eingehend(methode)) return false;
            if (conn is LocalConnectionToClient) return false;
            // A null conn sends nothing, and the method still returns true, so the body does not
            // run anywhere. Mirror's TargetRpc uses the object's connectionToClient when conn is
            // null.
            conn?.Senden(Nachricht.Bauen(Art.Rpc, netId, Index, methode, argumente));
            return true;
        }

        /// <summary>Weaver stand-in for a [SyncVar]'s setter: set on the server, the value reaches
        /// every client, and its hook runs there (on the host too).</summary>
        protected void SyncVarSetzen<T>(ref T feld, T wert, string feldName)
        {
            if (EqualityComparer<T>.Default.Equals(feld, wert)) return;
            T alt = feld;
            feld = wert;
            if (!isServer) return;
            // The new value goes out at once, in its own message, to every ready client. Mirror
            // instead gathers a behaviour's changed SyncVars and sends them together at its
            // syncInterval.
            NetworkServer.AnAlle(Nachricht.Bauen(Art.SyncVar, netId, Index, feldName, wert));
            if (isClient) Haken(feldName, alt, wert);
        }

        internal void SyncVarEmpfangen(string feldName, object wert, bool mitHaken)
        {
            FieldInfo f = GetType().GetField(feldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object alt = f.GetValue(this);
            f.SetValue(this, wert);
            if (mitHaken && !Equals(alt, wert)) Haken(feldName, alt, wert);
        }

        void Haken(string feldName, object alt, object neu)
        {
            string haken = GetType().GetField(feldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetCustomAttribute<SyncVarAttribute>().hook;
            if (!string.IsNullOrEmpty(haken))
                Laufzeit.Geschuetzt(() => GetType().GetMethod(haken, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, new[] { alt, neu }));
        }
    }

    /// <summary>Mirror's NetworkTransform as the playerPrefab uses it, with client authority only: the
    /// owner sends its position and turn when they have changed, at most every syncInterval; the
    /// server hands them on to that figure's copies on every other client.</summary>
    public class NetworkTransform : NetworkBehaviour
    {
        public float syncInterval = 0.1f;
        float naechsteSendung;
        float[] gesendet;

        void Update()
        {
            if (!hasAuthority || Time.time < naechsteSendung) return;
            naechsteSendung = Time.time + syncInterval;
            Vector3 p = transform.position;
            Quaternion r = transform.rotation;
            float[] lage = { p.x, p.y, p.z, r.x, r.y, r.z, r.w };
            if (gesendet != null && lage.SequenceEqual(gesendet)) return;
            gesendet = lage;
            CmdLage(lage);
        }

        [Command]
        void CmdLage(float[] lage)
        {
            if (Command(nameof(CmdLage), lage)) return;
            RpcLage(lage);
        }

        [ClientRpc]
        void RpcLage(float[] lage)
        {
            if (ClientRpc(nameof(RpcLage), lage) || hasAuthority) return;
            transform.position = new Vector3(lage[0], lage[1], lage[2]);
            transform.rotation = new Quaternion(lage[3], lage[4], lage[5], lage[6]);
        }
    }

    public static class NetworkServer
    {
        public static bool active { get; private set; }
        public static NetworkConnectionToClient localConnection { get; private set; }
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new();
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new();
        static TcpListener hoerer;
        static Transport transport;
        static NetworkManager manager;
        static int naechsteVerbindung = 1;
        static uint naechsteNetId = 1;

        internal static void Lauschen(Transport t, NetworkManager m)
        {
            manager = m;
            var lauscher = new TcpListener(t.Lauschpunkt());
            lauscher.Start();   // a second server on the same port fails here, as a real socket would
            hoerer = lauscher;
            transport = t;
            t.Lauscht(((IPEndPoint)lauscher.LocalEndpoint).Port);
            active = true;
        }

        internal static void LokaleVerbindung()
        {
            localConnection = new LocalConnectionToClient();
            connections[0] = localConnection;
        }

        internal static void AnAlle(byte[] nachricht)
        {
            foreach (NetworkConnectionToClient conn in connections.Values.Where(c => c.bereit)) conn.Senden(nachricht);
        }

        public static void AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            NetworkIdentity id = player.GetComponent<NetworkIdentity>();
            id.netId = naechsteNetId++;
            id.isServer = true;
            id.connectionToClient = conn;
            id.vorlage = player.name.Replace("(Clone)", "");
            conn.identity = id;
            spawned[id.netId] = id;
            foreach (NetworkConnectionToClient c in connections.Values.Where(c => c.bereit && c is not LocalConnectionToClient))
                c.Senden(Nachricht.Bauen(Art.Erzeugen, id.netId, id.vorlage, c == conn, id.Zustand()));
            id.Starten("OnStartServer");
            if (conn is LocalConnectionToClient) id.isLocalPlayer = id.hasAuthority = true;
            if (localConnection != null)
            {
                id.isClient = true;
                NetworkClient.spawned[id.netId] = id;
                id.Starten("OnStartClient");
                if (id.isLocalPlayer) id.Starten("OnStartLocalPlayer");
            }
        }

        public static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            if (conn.identity == null) return;
            AnAlle(Nachricht.Bauen(Art.Entfernen, conn.identity.netId));
            Entfernen(conn.identity);
            conn.identity = null;
        }

        static void Entfernen(NetworkIdentity id)
        {
            spawned.Remove(id.netId);
            if (NetworkClient.spawned.Remove(id.netId)) id.Starten("OnStopClient");
            id.Starten("OnStopServer");
            UnityEngine.Object.Destroy(id.gameObject);
        }

        // A client is ready: it gets the objects spawned so far, then its player.
        internal static void Bereit(NetworkConnectionToClient conn)
        {
            conn.bereit = true;
            foreach (NetworkIdentity id in spawned.Values.ToList())
                conn.Senden(Nachricht.Bauen(Art.Erzeugen, id.netId, id.vorlage, false, id.Zustand()));
            Laufzeit.Geschuetzt(() => manager.OnServerAddPlayer(conn));
        }

        internal static void Abfragen()
        {
            if (!active) return;
            while (hoerer.Pending())
            {
                // Every pending socket is accepted, because maxConnections is never checked here.
                // Mirror's server disconnects a new connection once the number of connections has
                // reached maxConnections.
                var conn = new NetworkConnectionToClient { connectionId = naechsteVerbindung++, leitung = new Leitung(hoerer.AcceptSocket()) };
                connections[conn.connectionId] = conn;
                Laufzeit.Geschuetzt(() => manager.OnServerConnect(conn));
            }
            foreach (NetworkConnectionToClient conn in connections.Values.Where(c => c.leitung != null).ToList())
            {
                if (!active) return;
                foreach (byte[] daten in conn.leitung.Empfangen())
                {
                    var (art, w) = Nachricht.Lesen(daten);
                    if (art == Art.Bereit) Bereit(conn);
                    else if (art == Art.Cmd && spawned.TryGetValue((uint)w[0], out NetworkIdentity id))
                    {
                        if (id.connectionToClient == conn) id.Aufrufen((int)w[1], (string)w[2], (object[])w[3], conn);
                        else Debug.LogWarning("Command " + w[2] + " von einem Client ohne Berechtigung");
                    }
                }
                if (!conn.leitung.offen)
                {
                    conn.leitung.Schliessen();
                    connections.Remove(conn.connectionId);
                    Laufzeit.Geschuetzt(() => manager.OnServerDisconnect(conn));
                }
            }
        }

        internal static void Beenden()
        {
            if (!active) return;
            foreach (NetworkConnectionToClient conn in connections.Values) conn.leitung?.Schliessen();
            connections.Clear();
            foreach (NetworkIdentity id in spawned.Values.ToList()) Entfernen(id);
            hoerer.Stop();
            transport.LauschtNichtMehr();
            localConnection = null;
            naechsteNetId = 1;
            active = false;
        }
    }

    public static class NetworkClient
    {
        public static bool active { get; private set; }
        public static bool isConnected { get; private set; }
        public static bool isConnecting => active && !isConnected;
        public static NetworkConnection connection { get; private set; }
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new();
        static Task verbinden;
        static Socket sock;

        internal static void HostVerbinden()
        {
            active = isConnected = true;
            connection = NetworkServer.localConnection;
        }

        internal static void Verbinden(Transport t, string adresse)
        {
            active = true;
            isConnected = false;
            connection = new NetworkConnectionToServer();
            IPEndPoint ziel = t.Zielpunkt(adresse);
            sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            verbinden = ziel == null ? Task.FromException(new SocketException((int)SocketError.HostNotFound)) : sock.ConnectAsync(ziel);
        }

        internal static void Abfragen(NetworkManager manager)
        {
            if (!active || connection is LocalConnectionToClient) return;
            if (!isConnected)
            {
                if (!verbinden.IsCompleted) return;
                if (verbinden.IsFaulted)
                {
                    Debug.Log("Verbindung zu " + manager.networkAddress + " fehlgeschlagen: " + verbinden.Exception.InnerException.Message);
                    manager.ClientGetrennt();
                    return;
                }
                isConnected = true;
                connection.leitung = new Leitung(sock);
                Laufzeit.Geschuetzt(manager.OnClientConnect);
            }
            foreach (byte[] daten in connection.leitung.Empfangen())
            {
                if (connection == null) return;
                var (art, w) = Nachricht.Lesen(daten);
                if (art == Art.Szene) manager.ClientSzeneLaden((string)w[0]);
                else if (art == Art.Erzeugen) Erzeugen(manager, (uint)w[0], (string)w[1], (bool)w[2], (object[])w[3]);
                else if (spawned.TryGetValue((uint)w[0], out NetworkIdentity id))
                {
                    if (art == Art.Entfernen)
                    {
                        spawned.Remove(id.netId);
                        id.Starten("OnStopClient");
                        UnityEngine.Object.Destroy(id.gameObject);
                    }
                    else if (art == Art.Rpc) id.Aufrufen((int)w[1], (string)w[2], (object[])w[3], connection);
                    else if (art == Art.SyncVar) id.Verhalten[(int)w[1]].SyncVarEmpfangen((string)w[2], w[3], true);
                }
            }
            if (connection != null && !connection.leitung.offen) manager.ClientGetrennt();
        }

        static void Erzeugen(NetworkManager manager, uint netId, string vorlage, bool eigener, object[] zustand)
        {
            // A client spawns an object only when its name matches playerPrefab; any other object
            // the server names is dropped without a message. Mirror spawns any registered prefab
            // or scene object.
            if (manager.playerPrefab == null || manager.playerPrefab.name != vorlage) return;
            GameObject objekt = UnityEngine.Object.Instantiate(manager.playerPrefab);
            NetworkIdentity id = objekt.GetComponent<NetworkIdentity>();
            id.netId = netId;
            id.isClient = true;
            id.isLocalPlayer = id.hasAuthority = eigener;
            for (int i = 0; i < zustand.Length; i += 3) id.Verhalten[(int)zustand[i]].SyncVarEmpfangen((string)zustand[i + 1], zustand[i + 2], false);
            spawned[netId] = id;
            id.Starten("OnStartClient");
            if (eigener) id.Starten("OnStartLocalPlayer");
        }

        internal static void Beenden()
        {
            if (connection is not LocalConnectionToClient)
            {
                connection?.leitung?.Schliessen();
                sock?.Close();
                foreach (NetworkIdentity id in spawned.Values.ToList())
                {
                    id.Starten("OnStopClient");
                    UnityEngine.Object.Destroy(id.gameObject);
                }
            }
            spawned.Clear();
            connection = null;
            active = isConnected = false;
        }

        internal static void Bereit()
        {
            if (connection is LocalConnectionToClient lokal) NetworkServer.Bereit(lokal);
            else connection.Senden(Nachricht.Bauen(Art.Bereit));
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton { get; private set; }
        public string networkAddress = "localhost";
        public int maxConnections = 100;
        public GameObject playerPrefab;
        public Transport transport;
        public bool isNetworkActive => NetworkServer.active || NetworkClient.active;

        bool trennungGemeldet, hostVerbindet;
        string szeneFuerServer, szeneFuerClient;
        int ladeFrame;

        // MultiplexTransport.transports[0] is the transport in use.
        Transport Aktiv => transport is MultiplexTransport m ? m.transports[0] : transport ?? GetComponent<Transport>();

        /// <summary>
        /// Awake does nothing here, so singleton stays null until StartHost or StartClient sets it.
        /// Mirror's NetworkManager sets singleton in Awake.
        /// </summary>
        public virtual void Awake() { }
        public virtual void Start() { }

        void Update()
        {
            NetworkServer.Abfragen();
            NetworkClient.Abfragen(this);
            if (hostVerbindet)
            {
                // the host's own client connects in the frame after StartHost, as over its local connection
                hostVerbindet = false;
                Laufzeit.Geschuetzt(OnClientConnect);
            }
            if (ladeFrame < Time.frameCount && szeneFuerServer == Laufzeit.AktiveSzene)
            {
                szeneFuerServer = null;
                OnServerSceneChanged(Laufzeit.AktiveSzene);
            }
            if (ladeFrame < Time.frameCount && szeneFuerClient == Laufzeit.AktiveSzene)
            {
                szeneFuerClient = null;
                OnClientSceneChanged();
            }
        }

        public void StartHost()
        {
            if (isNetworkActive)
            {
                Debug.LogWarning("Server oder Client läuft bereits");
                return;
            }
            NetworkServer.Lauschen(Aktiv, this);
            singleton = this;
            OnStartServer();
            OnStartHost();
            NetworkServer.LokaleVerbindung();
            NetworkClient.HostVerbinden();
            trennungGemeldet = false;
            OnServerConnect(NetworkServer.localConnection);
            hostVerbindet = true;
        }

        public void StartClient()
        {
            if (isNetworkActive)
            {
                Debug.LogWarning("Client läuft bereits");
                return;
            }
            singleton = this;
            trennungGemeldet = false;
            NetworkClient.Verbinden(Aktiv, networkAddress);
            OnStartClient();
        }

        public void StopHost()
        {
            OnStopHost();
            StopClient();
            StopServer();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Beenden();
        }

        public void StopClient()
        {
            if (!NetworkClient.active) return;
            OnStopClient();
            NetworkClient.Beenden();
            if (trennungGemeldet) return;
            trennungGemeldet = true;
            OnClientDisconnect();
        }

        // The connection could not be made or the server went away.
        internal void ClientGetrennt()
        {
            trennungGemeldet = true;
            Laufzeit.Geschuetzt(OnClientDisconnect);
            StopClient();
        }

        public virtual void ServerChangeScene(string newSceneName)
        {
            OnServerChangeScene(newSceneName);
            NetworkServer.AnAlle(Nachricht.Bauen(Art.Szene, newSceneName));
            // The scene loads at once, and every client stays ready throughout. Mirror loads the
            // scene asynchronously and marks all clients not ready until they have loaded it.
            // OnServerSceneChanged runs from Update in a later frame.
            SceneManager.LoadScene(newSceneName);
            szeneFuerServer = newSceneName;
            if (NetworkClient.active) szeneFuerClient = newSceneName;
            ladeFrame = Time.frameCount;
        }

        internal void ClientSzeneLaden(string name)
        {
            SceneManager.LoadScene(name);
            szeneFuerClient = name;
            ladeFrame = Time.frameCount;
        }

        public virtual void OnServerConnect(NetworkConnectionToClient conn) { }

        /// <summary>
        /// The player is made at the prefab's own position. Mirror's default picks a
        /// NetworkStartPosition through GetStartPosition when one exists.
        /// </summary>
        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn) =>
            NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab));

        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) => NetworkServer.DestroyPlayerForConnection(conn);

        public virtual void OnClientConnect() => NetworkClient.Bereit();
        public virtual void OnClientDisconnect() => StopClient();
        public virtual void OnClientNotReady() { }
        public virtual void OnServerChangeScene(string newSceneName) { }
        public virtual void OnServerSceneChanged(string sceneName) { }
        public virtual void OnClientSceneChanged() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartHost() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopServer() { }
        public virtual void OnStopHost() { }
        public virtual void OnStopClient() { }

        public virtual void OnApplicationQuit()
        {
            if (NetworkServer.active) StopHost();
            else StopClient();
        }
    }
}

namespace kcp2k
{
    /// <summary>Listens on and connects to Port at the network address, on this machine's loopback.</summary>
    public class KcpTransport : Mirror.Transport
    {
        public ushort Port = 7777;

        internal override IPEndPoint Lauschpunkt() => new(IPAddress.Loopback, Port);

        internal override IPEndPoint Zielpunkt(string adresse)
        {
            try
            {
                IPAddress ip = Dns.GetHostAddresses(adresse).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                return ip == null ? null : new IPEndPoint(ip, Port);
            }
            catch (SocketException) { return null; }
        }
    }
}

namespace Mirror.FizzySteam
{
    /// <summary>The network address is a SteamID: the Steam stand-in tells where that player's server listens.</summary>
    public class FizzySteamworks : Transport
    {
        internal override IPEndPoint Lauschpunkt()
        {
            if (!Steamworks.SteamAPI.IsSteamRunning()) throw new InvalidOperationException("SteamWorks not initialized");
            return new(IPAddress.Loopback, 0);
        }

        internal override void Lauscht(int port) => Steamworks.SteamNetz.ServerMelden(port);
        internal override void LauschtNichtMehr() => Steamworks.SteamNetz.ServerMelden(0);

        internal override IPEndPoint Zielpunkt(string adresse)
        {
            int port = ulong.TryParse(adresse, out ulong steamId) ? Steamworks.SteamNetz.ServerPort(steamId) : 0;
            return port == 0 ? null : new IPEndPoint(IPAddress.Loopback, port);
        }
    }
}
