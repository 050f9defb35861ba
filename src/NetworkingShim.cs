/*
 * Runs a small client–server networking layer over TCP: one peer calls InitializeServer and
 * listens, others call Connect, and NetworkView components name the objects that remote procedure
 * calls and state updates are addressed to. Every message travels as a length-prefixed frame of
 * tagged values built by Frame and Write and decoded by Read. Background threads only accept
 * sockets and read frames, handing each event to a shared queue that the hidden Pump component
 * drains on the main thread, where the handlers that change the client table, buffered calls and
 * views run. Route decides per call whether to run it locally and where to pass it on, with the
 * server relaying between clients, replaying buffered calls to newcomers and overriding the sender
 * a client claims. Pump also sends each owned observed Transform or Rigidbody at sendRate, and
 * lifecycle events reach scene objects as SendMessage broadcasts.
 */
using UnityEngine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace NetworkingShim
{
    public partial class NetworkView : MonoBehaviour
    {
        private const Int32 DEFAULT_PLAYER_INDEX = 0;
        private static NetworkViewID m_defaultNetworkViewID;

        /// <summary>
        /// The field: target puts SerializeField on the compiler-generated backing field, so the
        /// value can be set in the Inspector and saved with the scene; SendStates and the State
        /// handler only use it when it is a Rigidbody or a Transform.
        /// </summary>
        [field: SerializeField]
        public Component observed
        {
            get;
            set;
        }

        [field: SerializeField]
        public NetworkStateSynchronization stateSynchronization
        {
            get;
            set;
        }

        /// <summary>
        /// The flag tells an assigned id apart from a never-set one, since the default
        /// NetworkViewID is itself a value that can be assigned.
        /// </summary>
        private NetworkViewID m_ViewID;
        private Boolean m_ViewIDSet;

        // A view whose id was never set is a scene view: its id comes from its object's path, the same on every peer
        public NetworkViewID viewID
        {
            get { return m_ViewIDSet ? m_ViewID : new NetworkViewID(null, Network.SceneViewID(transform)); }
            // Setting an id turns the view into an allocated one, matched by id and owner instead
            // of by its scene path.
            set { m_ViewID = value; m_ViewIDSet = true; Network.s_Views.Add(this); }
        }

        void Awake()
        {
            // Registration is what lets Views and SendStates find this view.
            Network.s_Views.Add(this);
        }

        void OnDestroy()
        {
            Network.s_Views.Remove(this);
        }

        /// <summary>
        /// Every overload builds the same Call through Network.Send; the extra parameters become
        /// the call's arguments in order, each must be a type Write can encode, and the returned
        /// RPC is always null.
        /// </summary>
        public RPC RPC(String name, RPCMode mode)
        {
            return Network.Send(this, name, mode, null);
        }

        /// <summary>
        /// The overloads taking a target send with RPCMode.Server, but Route ignores the mode once
        /// a target is set: only the peer whose player equals target runs the call.
        /// </summary>
        public RPC RPC(String name, NetworkPlayer target, int playerIndex, NetworkPlayer networkPlayer, Vector3 color, int ready)
        {
            return Network.Send(this, name, RPCMode.Server, target, playerIndex, networkPlayer, color, ready);
        }

        public RPC RPC(String name, NetworkPlayer target, Boolean success)
        {
            return Network.Send(this, name, RPCMode.Server, target, success);
        }

        public RPC RPC(String name, RPCMode mode, int playerIndex, NetworkViewID networkViewID)
        {
            return Network.Send(this, name, mode, null, playerIndex, networkViewID);
        }

        public RPC RPC(String name, RPCMode mode, int playerIndex, NetworkViewID networkViewID, Vector3 position, Quaternion rotation)
        {
            return Network.Send(this, name, mode, null, playerIndex, networkViewID, position, rotation);
        }

        public RPC RPC(String name, RPCMode mode, int playerIndex, NetworkPlayer networkPlayer, Vector3 color, int ready)
        {
            return Network.Send(this, name, mode, null, playerIndex, networkPlayer, color, ready);
        }

        public RPC RPC(String name, RPCMode mode, NetworkViewID networkViewID)
        {
            return Network.Send(this, name, mode, null, networkViewID);
        }

        public RPC RPC(String name, RPCMode mode, NetworkPlayer player)
        {
            return Network.Send(this, name, mode, null, player);
        }

        public RPC RPC(String name, RPCMode mode, float startTime)
        {
            return Network.Send(this, name, mode, null, startTime);
        }

        public RPC RPC(String name, RPCMode mode, string configJson)
        {
            return Network.Send(this, name, mode, null, configJson);
        }

    }

    /// <summary>
    /// Static state for the single connection this process can hold, either as server or as client;
    /// InitializeServer and Connect both refuse while either is active.
    /// </summary>
    public class Network
    {
        /// <summary>
        /// This peer's identity: the first local IPv4 address with port 0 while unconnected, the
        /// listening port on a server, and on a client the address and port the server saw, taken
        /// from its Welcome.
        /// </summary>
        public static NetworkPlayer player
        {
            get;
            private set;
        } = LocalPlayer(0);

        public static Boolean isClient
        {
            get;
            set;
        }

        public static Boolean isServer
        {
            get;
            set;
        }

        /// <summary>
        /// States per second that Pump sends; 15 means one batch about every 0.067 seconds, and
        /// zero or less stops state sending.
        /// </summary>
        public static Single sendRate
        {
            get;
            set;
        } = 15f;

        // The server's clock on every peer: a client takes the offset from the server's welcome
        public static Double time
        {
            get { return s_Clock.Elapsed.TotalSeconds + s_TimeOffset; }
        }

        public static Int32 minimumAllocatableViewIDs
        {
            get;
            set;
        }

        /// <summary>
        /// Each frame starts with one of these, written as a plain Int32 under tag 1, which Receive
        /// casts back.
        /// </summary>
        private enum Message { Welcome, Refused, Call, State, Destroy, RemoveCalls }

        /// <summary>
        /// One RPC in flight; the server keeps it whole in s_Buffered so its frame can be rebuilt
        /// for each late joiner.
        /// </summary>
        private class Call
        {
            public NetworkViewID m_View;
            public String m_Name;
            public RPCMode m_Mode;
            public NetworkPlayer m_Target, m_Sender;
            public Double m_Time;
            public object[] m_Args;

            public byte[] Frame()
            {
                // The mode is cast to Int32 because Write has no case for RPCMode and would throw;
                // the fixed fields fill positions 0 to 6, which Receive reads by index, and the
                // arguments follow from position 7.
                return Network.Frame(new object[] { Message.Call, m_View, m_Name, (Int32)m_Mode, m_Target, m_Sender, m_Time }.Concat(m_Args).ToArray());
            }
        }

        // Socket threads only queue: this component runs the queue, and sends the observed states, on the main thread
        private class Pump : MonoBehaviour
        {
            private Single m_SendTimer;

            void Update()
            {
                // Actions run in enqueue order, so frames from one connection are handled in the
                // order they arrived; an exception in one is logged and the rest still run.
                while (s_Queue.TryDequeue(out Action action))
                {
                    try { action(); } catch (Exception e) { Debug.LogException(e); }
                }
                m_SendTimer += Time.deltaTime;
                if (sendRate > 0f && m_SendTimer >= 1f / sendRate)
                {
                    // Resetting to zero rather than subtracting the interval drops the time past
                    // it: at 50 fps each frame adds 0.02, the 0.0667 interval of sendRate 15 is
                    // passed on the fourth frame, and states go out 12.5 times a second.
                    m_SendTimer = 0f;
                    SendStates();
                }
            }
        }

        /// <summary>
        /// Started once at type initialization and monotonic, unlike wall-clock time; time adds
        /// s_TimeOffset to it.
        /// </summary>
        private static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
        /// <summary>
        /// The only hand-off between socket threads and the main thread; ConcurrentQueue lets both
        /// sides use it without a lock.
        /// </summary>
        private static readonly ConcurrentQueue<Action> s_Queue = new ConcurrentQueue<Action>();
        /// <summary>
        /// A HashSet, so a view added both in Awake and by the viewID setter has one entry.
        /// </summary>
        internal static readonly HashSet<NetworkView> s_Views = new HashSet<NetworkView>();
        /// <summary>
        /// Server only: each accepted connection mapped to the player it was registered as, built
        /// from the remote address and port.
        /// </summary>
        private static readonly Dictionary<TcpClient, NetworkPlayer> s_Clients = new Dictionary<TcpClient, NetworkPlayer>();
        /// <summary>
        /// Server only: OthersBuffered and AllBuffered calls, replayed to each later joiner in
        /// Accepted and trimmed by RemoveRPCs or a client's RemoveCalls message.
        /// </summary>
        private static readonly List<Call> s_Buffered = new List<Call>();
        private static Double s_TimeOffset;
        /// <summary>
        /// s_LastViewID only grows, so each AllocateViewID in this process returns a new number;
        /// s_Limit is the server's client cap.
        /// </summary>
        private static Int32 s_LastViewID, s_Limit;
        private static TcpListener s_Listener;
        /// <summary>
        /// Client side: set as soon as Connect starts, which makes a second Connect or
        /// InitializeServer refuse even before the Welcome arrives.
        /// </summary>
        private static TcpClient s_Server;
        private static Pump s_Pump;
        /// <summary>
        /// Owner reported for scene views; set on the server itself, and on clients from the
        /// Welcome.
        /// </summary>
        internal static NetworkPlayer s_ServerPlayer;

        public static NetworkConnectionError InitializeServer(Int32 connections, Int32 listenPort, Boolean useNat)
        {
            if (isServer || s_Server != null) { return NetworkConnectionError.AlreadyConnectedToAnotherServer; }
            // useNat: the NAT facilitator cannot be had here, so the server always listens directly, on all addresses
            TcpListener listener = new TcpListener(IPAddress.Any, listenPort);
            // A port already in use, for example, makes Start throw and leaves every field
            // unchanged.
            try { listener.Start(); } catch (SocketException) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
            s_Listener = listener;
            s_Limit = connections;
            s_TimeOffset = 0;
            isServer = true;
            // Reading the bound port back covers listenPort 0, where the operating system picks
            // one.
            player = s_ServerPlayer = LocalPlayer(((IPEndPoint)listener.LocalEndpoint).Port);
            StartThread(() => Accept(listener));
            // Queued rather than broadcast directly, so receivers hear it on the next Pump update
            // after this call returns; Queue also creates the Pump here.
            Queue(() => Broadcast("OnServerInitialized", null));
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(String IP, Int32 remotePort)
        {
            if (isServer || s_Server != null) { return NetworkConnectionError.AlreadyConnectedToAnotherServer; }
            if (String.IsNullOrEmpty(IP)) { return NetworkConnectionError.EmptyConnectTarget; }
            // The socket is made for IPv4, so IP must name or resolve to an IPv4 address.
            TcpClient c = s_Server = new TcpClient(AddressFamily.InterNetwork);
            Queue(null);    // the pump that will deliver the outcome
            StartThread(() =>
            {
                // Any failure here, such as refusal or an unresolvable name, reaches the main
                // thread as Closed on a connection never welcomed, which broadcasts
                // OnFailedToConnect with ConnectionFailed.
                try { c.Connect(IP, remotePort); }
                catch (Exception) { s_Queue.Enqueue(() => Closed(c, NetworkDisconnection.LostConnection)); return; }
                // Listen blocks this thread for the life of the connection.
                Listen(c);
            });
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect(Int32 timeout)
        {
            // Captured before the flags are cleared, so the broadcast below happens only when
            // there was a connection to leave.
            Boolean connected = isServer || isClient;
            s_Listener?.Stop();
            // Clearing s_Clients and s_Server right after closing makes the reading threads' later
            // Closed calls fail IsLive, so no OnPlayerDisconnected or second disconnect message
            // follows.
            s_Clients.Keys.ToList().ForEach(c => c.Close());
            s_Clients.Clear();
            s_Buffered.Clear();
            s_Server?.Close();
            s_Server = null;
            s_Listener = null;
            isServer = isClient = false;
            player = LocalPlayer(0);
            // This peer's own objects learn it during the call, once it is no longer connected
            if (connected) { Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected); }
        }

        public static NetworkViewID AllocateViewID()
        {
            // Pre-increment makes the first id 1, keeping 0 for unassigned and negatives for scene
            // views; the owner is whatever player is at the moment of the call.
            return new NetworkViewID(player, ++s_LastViewID);
        }

        public static void RemoveRPCs(NetworkViewID viewID)
        {
            // Removes by exact id and owner; a client also tells the server, since only the server
            // replays the buffer.
            s_Buffered.RemoveAll(call => call.m_View == viewID);
            if (isClient) { Send(s_Server, Frame(Message.RemoveCalls, viewID)); }
        }

        public static void Destroy(NetworkViewID viewID)
        {
            // The Destroy message goes to the other peers before local objects go, and it removes
            // every view with that id, scene views included.
            DestroyViews(viewID, null);
        }

        // The facilitator that tested NAT cannot be had either: the answer comes from this machine's own addresses
        public static ConnectionTesterStatus TestConnectionNAT()
        {
            foreach (String ip in PellaRen.PellaRenUtils.GetLocalIPv4())
            {
                byte[] b = IPAddress.Parse(ip).GetAddressBytes();
                // The private and non-routable ranges 10/8, 127/8, 172.16/12, 192.168/16,
                // 169.254/16 and 100.64/10; for example 172.20 gives 20 & 0xF0 = 16 and counts as
                // private, while 172.32 gives 32 and counts as public.
                if (!(b[0] == 10 || b[0] == 127 || (b[0] == 172 && (b[1] & 0xF0) == 16) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254) || (b[0] == 100 && (b[1] & 0xC0) == 64)))
                {
                    // One public address decides the answer; with no addresses at all, or only
                    // private ones, the result is PrivateIPNoNATPunchthrough.
                    return isServer ? ConnectionTesterStatus.PublicIPIsConnectable : ConnectionTesterStatus.PublicIPNoServerStarted;
                }
            }
            return ConnectionTesterStatus.PrivateIPNoNATPunchthrough;
        }

        internal static Int32 SceneViewID(Transform t)
        {
            // 32-bit FNV-1a over each name prefixed with '/', walking from this object up to the
            // root, so the same hierarchy path gives the same id on every peer, and two objects
            // sharing a path share an id.
            UInt32 hash = 2166136261;
            for (; t != null; t = t.parent)
            {
                foreach (Char ch in "/" + t.name) { hash = (hash ^ ch) * 16777619; }
            }
            // Masking to 31 bits and subtracting from -1 maps the hash into -1 through
            // -2147483648, so scene ids are always negative, as isMine and owner expect.
            return -1 - (Int32)(hash & 0x7FFFFFFF);
        }

        internal static RPC Send(NetworkView view, String name, RPCMode mode, NetworkPlayer target, params object[] args)
        {
            // Sender and time are this peer's own; a server receiving the frame replaces the
            // sender with the player it registered for that connection.
            Route(new Call { m_View = view.viewID, m_Name = name, m_Mode = mode, m_Target = target, m_Sender = player, m_Time = time, m_Args = args }, null);
            return null;
        }

        private static NetworkPlayer LocalPlayer(Int32 port)
        {
            String[] ips = PellaRen.PellaRenUtils.GetLocalIPv4();
            // Falls back to the loopback address when no IPv4 address is found.
            return new NetworkPlayer(ips.Length > 0 ? ips[0] : IPAddress.Loopback.ToString(), port);
        }

        // On the main thread only: makes the pump if there is none yet
        private static void Queue(Action action)
        {
            if (s_Pump == null)
            {
                GameObject go = new GameObject("NetworkingShim");
                // Hidden and kept across scene loads, so the queue keeps being drained after a
                // level change.
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Pump = go.AddComponent<Pump>();
            }
            if (action != null) { s_Queue.Enqueue(action); }
        }

        private static void StartThread(ThreadStart body)
        {
            // Background threads do not keep the process alive when the game quits.
            new Thread(body) { IsBackground = true }.Start();
        }

        private static void Broadcast(String message, object arg)
        {
            // Only active GameObjects are found, each one's receiving methods run before the next
            // object is tried, and objects without a matching method are skipped.
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
            {
                go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        private static void Accept(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    // Blocks until a client connects; the handling is queued because Accepted
                    // reads and changes s_Clients on the main thread.
                    TcpClient client = listener.AcceptTcpClient();
                    s_Queue.Enqueue(() => Accepted(listener, client));
                }
            }
            catch (Exception) { }   // the listener was stopped
        }

        private static Boolean IsLive(TcpClient c)
        {
            // Events from connections this peer already closed or replaced fail this test and are
            // dropped by Receive and Closed.
            return c == s_Server || s_Clients.ContainsKey(c);
        }

        private static void Accepted(TcpListener listener, TcpClient c)
        {
            // A different listener means the accept came from a server since shut down; with
            // connections = 4 the fifth simultaneous client is refused, and with 0 every one is.
            if (listener != s_Listener || s_Clients.Count >= s_Limit)
            {
                // The reason sent is always TooManyConnectedPlayers, the stale-listener case
                // included.
                Send(c, Frame(Message.Refused, (Int32)NetworkConnectionError.TooManyConnectedPlayers));
                c.Close();
                return;
            }
            IPEndPoint remote = (IPEndPoint)c.Client.RemoteEndPoint;
            // The same address and port reach the client in its Welcome and become its player.
            NetworkPlayer p = s_Clients[c] = new NetworkPlayer(remote.Address.ToString(), remote.Port);
            StartThread(() => Listen(c));
            // Welcome goes first so the client sets isClient, its player and its clock offset
            // before any replayed call or state arrives on the same ordered stream.
            Send(c, Frame(Message.Welcome, p, player, time));
            // Replayed in the order they were buffered, with their original sender and time.
            s_Buffered.ForEach(call => Send(c, call.Frame()));
            Broadcast("OnPlayerConnected", p);
        }

        private static void Listen(TcpClient c)
        {
            NetworkDisconnection how = NetworkDisconnection.Disconnected;
            try
            {
                // NoDelay turns off Nagle's algorithm so small frames go out at once.
                c.NoDelay = true;
                BinaryReader r = new BinaryReader(c.GetStream());
                while (true)
                {
                    // Each frame is a 4-byte length followed by that many bytes, as Send writes
                    // them.
                    Int32 length = r.ReadInt32();
                    byte[] frame = r.ReadBytes(length);
                    // ReadBytes returns a short array when the stream ends mid-frame; that counts
                    // as an end of stream.
                    if (frame.Length < length) { throw new EndOfStreamException(); }
                    // frame is declared inside the loop, so each queued lambda captures its own
                    // array.
                    s_Queue.Enqueue(() => Receive(c, frame));
                }
            }
            catch (EndOfStreamException) { }
            catch (Exception) { how = NetworkDisconnection.LostConnection; }
            s_Queue.Enqueue(() => Closed(c, how));
        }

        // The end of a connection that this peer did not close itself
        private static void Closed(TcpClient c, NetworkDisconnection how)
        {
            if (!IsLive(c)) { return; }
            c.Close();
            NetworkPlayer p;
            // A server's client is removed and announced; the remaining case is this peer's own
            // connection to a server.
            if (s_Clients.Remove(c, out p)) { Broadcast("OnPlayerDisconnected", p); return; }
            s_Server = null;
            // isClient is only true after a Welcome, so a connection that drops before it counts
            // as a failed connect rather than a disconnect.
            if (isClient)
            {
                isClient = false;
                player = LocalPlayer(0);
                Broadcast("OnDisconnectedFromServer", how);
            }
            else
            {
                Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
            }
        }

        private static void Receive(TcpClient c, byte[] frame)
        {
            // Checked again because frames queued before a close can still be waiting in the
            // queue.
            if (!IsLive(c)) { return; }
            MemoryStream stream = new MemoryStream(frame);
            BinaryReader r = new BinaryReader(stream);
            List<object> v = new List<object>();
            // The whole frame is decoded before dispatch; v[0] is the message kind and the rest
            // are positional fields.
            while (stream.Position < stream.Length) { v.Add(Read(r)); }
            switch ((Message)v[0])
            {
                case Message.Welcome:
                    // The client's player is its address and port as the server sees them, which
                    // may differ from LocalPlayer's.
                    player = (NetworkPlayer)v[1];
                    s_ServerPlayer = (NetworkPlayer)v[2];
                    // The offset makes time equal the server's clock: if the server sent 100.0
                    // while this stopwatch read 3.0, the offset is 97 and a later local 5.0 gives
                    // time 102.0.
                    s_TimeOffset = (Double)v[3] - s_Clock.Elapsed.TotalSeconds;
                    isClient = true;
                    Broadcast("OnConnectedToServer", null);
                    break;
                case Message.Refused:
                    // Closing makes Listen enqueue Closed, which finds s_Server already null and
                    // broadcasts nothing more.
                    c.Close();
                    s_Server = null;
                    Broadcast("OnFailedToConnect", (NetworkConnectionError)v[1]);
                    break;
                case Message.Call:
                    Route(new Call { m_View = (NetworkViewID)v[1], m_Name = (String)v[2], m_Mode = (RPCMode)v[3], m_Target = (NetworkPlayer)v[4],
                        m_Sender = isServer ? s_Clients[c] : (NetworkPlayer)v[5], m_Time = (Double)v[6], m_Args = v.Skip(7).ToArray() }, c);
                    break;
                case Message.State:
                    // Relayed first so other clients get the update even when no view matches
                    // here; on a client Forward does nothing with received frames.
                    Forward(frame, c);
                    foreach (NetworkView view in Views((NetworkViewID)v[1]))
                    {
                        Rigidbody body = view.observed as Rigidbody;
                        Transform t = body != null ? body.transform : view.observed as Transform;
                        // A Rigidbody view moves its own Transform and also gets the sent
                        // velocity; a Transform view ignores v[4].
                        if (t != null) { t.position = (Vector3)v[2]; t.rotation = (Quaternion)v[3]; }
                        if (body != null) { body.velocity = (Vector3)v[4]; }
                    }
                    break;
                case Message.Destroy:
                    DestroyViews((NetworkViewID)v[1], c);
                    break;
                case Message.RemoveCalls:
                    // Lets a client clear the server's buffered calls for a view after its own
                    // RemoveRPCs.
                    s_Buffered.RemoveAll(call => call.m_View == (NetworkViewID)v[1]);
                    break;
            }
        }

        // Clients' calls to other clients pass through the server, which also keeps the buffered ones for later joiners
        private static void Route(Call call, TcpClient from)
        {
            // A targeted call runs only on the peer whose player equals the target; an untargeted
            // one runs on any peer it was sent to, and where it starts only for All, AllBuffered,
            // or Server on the server; for example client A sends Others, A skips it, the server
            // runs and relays it, and client B runs it.
            Boolean toMe = call.m_Target != null ? call.m_Target == player
                : from != null || call.m_Mode == RPCMode.All || call.m_Mode == RPCMode.AllBuffered || (isServer && call.m_Mode == RPCMode.Server);
            byte[] frame = call.Frame();
            if (isServer && call.m_Target != null)
            {
                // The server delivers a targeted call straight to matching clients; a target equal
                // to its own player matches none and the call runs here.
                s_Clients.Where(c => c.Value == call.m_Target).ToList().ForEach(c => Send(c.Key, frame));
            }
            else if (call.m_Target != null ? !toMe : (call.m_Mode != RPCMode.Server || !isServer))
            {
                // Untargeted calls spread except Server-mode calls on the server, and a client's
                // call for another target goes to the server; a client passes on only calls it
                // originated, since Forward ignores received frames there.
                Forward(frame, from);
            }
            // Buffering happens only on the server, for untargeted buffered modes, whether the
            // call began there or arrived from a client.
            if (isServer && call.m_Target == null && (call.m_Mode == RPCMode.OthersBuffered || call.m_Mode == RPCMode.AllBuffered)) { s_Buffered.Add(call); }
            if (!toMe) { return; }
            List<NetworkView> views = Views(call.m_View);
            // With several matching views, such as two scene objects sharing a path, each runs the
            // call.
            if (views.Count == 0) { Debug.LogWarning("RPC " + call.m_Name + ": no NetworkView has " + call.m_View); }
            foreach (NetworkView view in views)
            {
                foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>())
                {
                    // One method per behaviour is chosen by name and attribute alone, so overloads
                    // sharing an RPC name are not told apart by parameters.
                    MethodInfo method = behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == call.m_Name && m.IsDefined(typeof(RPC), false));
                    if (method == null) { continue; }
                    // Each argument is converted to its parameter's type; a trailing NetworkMessageInfo gets sender, time and view
                    try
                    {
                        object[] values = method.GetParameters().Select((parameter, i) => i < call.m_Args.Length
                            ? Convert.ChangeType(call.m_Args[i], parameter.ParameterType) : new NetworkMessageInfo(call.m_Time, call.m_Sender, view)).ToArray();
                        // A method with fewer parameters than sent arguments would silently drop
                        // some, so it is refused.
                        if (values.Length < call.m_Args.Length) { throw new ArgumentException("RPC " + call.m_Name + " was sent too many arguments"); }
                        method.Invoke(behaviour, values);
                    }
                    catch (Exception e)
                    {
                        // Unwrapping shows the RPC method's own exception; a failure in one
                        // behaviour does not stop the others.
                        Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
                    }
                }
            }
        }

        private static List<NetworkView> Views(NetworkViewID id)
        {
            // Destroyed views compare equal to null under Unity's overloaded ==, so they are
            // pruned before matching.
            s_Views.RemoveWhere(view => view == null);
            // Matching reads the viewID property, so unset views match by their scene-path id with
            // no owner.
            return s_Views.Where(view => view.viewID == id).ToList();
        }

        private static void DestroyViews(NetworkViewID id, TcpClient from)
        {
            Forward(Frame(Message.Destroy, id), from);
            // Object.Destroy removes the GameObjects later in the frame, not during this call.
            Views(id).ForEach(view => UnityEngine.Object.Destroy(view.gameObject));
        }

        // Observed Transforms and Rigidbodies go from their owner to the other peers
        private static void SendStates()
        {
            s_Views.RemoveWhere(view => view == null);
            foreach (NetworkView view in s_Views.ToList())
            {
                Rigidbody body = view.observed as Rigidbody;
                Transform t = body != null ? body.transform : view.observed as Transform;
                if (t == null || view.stateSynchronization == NetworkStateSynchronization.Off || !view.isActiveAndEnabled || !view.viewID.isMine) { continue; }
                // From a client this goes to the server, which relays it in Receive; a Transform
                // view sends zero velocity.
                Forward(Frame(Message.State, view.viewID, t.position, t.rotation, body != null ? body.velocity : Vector3.zero), null);
            }
        }

        // From the server to every client but the one it came from; from a client, to the server
        private static void Forward(byte[] frame, TcpClient from)
        {
            // A client sends only what it originated and only after its Welcome; an unconnected
            // peer sends nothing.
            if (isServer) { s_Clients.Keys.Where(c => c != from).ToList().ForEach(c => Send(c, frame)); }
            else if (from == null && isClient) { Send(s_Server, frame); }
        }

        private static byte[] Frame(params object[] values)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            Array.ForEach(values, value => Write(w, value));
            // The frame carries no length; Send adds the 4-byte prefix.
            return stream.ToArray();
        }

        private static void Send(TcpClient c, byte[] frame)
        {
            // a broken connection is reported by its reading thread
            try { c.GetStream().Write(BitConverter.GetBytes(frame.Length).Concat(frame).ToArray()); } catch (Exception) { }
        }

        private static void Write(BinaryWriter w, object value)
        {
            switch (value)
            {
                // Each value is a one-byte tag and its payload: null 0, Int32 and Message 1,
                // Single 2, String 3, Boolean 4, NetworkViewID 5, NetworkPlayer 6, Vector3 7,
                // Quaternion 8, Double 9; any other type, an enum such as RPCMode included,
                // throws.
                case null: w.Write((byte)0); break;
                case Int32 i: w.Write((byte)1); w.Write(i); break;
                case Message m: w.Write((byte)1); w.Write((Int32)m); break;
                case Double d: w.Write((byte)9); w.Write(d); break;
                case Single f: w.Write((byte)2); w.Write(f); break;
                case String s: w.Write((byte)3); w.Write(s); break;
                case Boolean b: w.Write((byte)4); w.Write(b); break;
                // The id is written before the owner, and a null owner becomes a single tag 0,
                // which Read turns back into null.
                case NetworkViewID id: w.Write((byte)5); w.Write(id.m_Id); Write(w, id.m_Owner); break;
                case NetworkPlayer p: w.Write((byte)6); w.Write(p.ipAddress); w.Write(p.port); break;
                case Vector3 v: w.Write((byte)7); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
                case Quaternion q: w.Write((byte)8); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
                default: throw new ArgumentException("an RPC cannot send " + value.GetType());
            }
        }

        private static object Read(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 0: return null;
                case 1: return r.ReadInt32();
                case 2: return r.ReadSingle();
                case 3: return r.ReadString();
                case 4: return r.ReadBoolean();
                // Read in Write's order: the id first, then the owner as its own tagged value.
                case 5: Int32 id = r.ReadInt32(); return new NetworkViewID((NetworkPlayer)Read(r), id);
                case 6: return new NetworkPlayer(r.ReadString(), r.ReadInt32());
                case 7: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case 9: return r.ReadDouble();
                // Tag 8 is read by this default branch.
                default: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            }
        }
    }

    /// <summary>
    /// What Route puts in an RPC parameter beyond the sent arguments: the sender's Network.time
    /// when it sent, the sender as routed, and the view that matched.
    /// </summary>
    public struct NetworkMessageInfo
    {
        internal NetworkMessageInfo(Double timestamp, NetworkPlayer sender, NetworkView networkView)
        {
            this.timestamp = timestamp;
            this.sender = sender;
            this.networkView = networkView;
        }

        public Double timestamp
        {
            get;
        }

        public NetworkPlayer sender
        {
            get;
        }

        public NetworkView networkView
        {
            get;
        }
    }

    /// <summary>
    /// Plain settable properties with no behaviour of their own.
    /// </summary>
    public sealed class HostData
    {
        public Boolean useNat
        {
            get;
            set;
        }

        public String gameType
        {
            get;
            set;
        }

        public String gameName
        {
            get;
            set;
        }

        public Int32 connectedPlayers
        {
            get;
            set;
        }

        public Int32 playerLimit
        {
            get;
            set;
        }

        public String[] ip
        {
            get;
            set;
        }

        public Int32 port
        {
            get;
            set;
        }

        public Boolean passwordProtected
        {
            get;
            set;
        }

        public String comment
        {
            get;
            set;
        }

        public String guid
        {
            get;
            set;
        }

    }

    public struct NetworkViewID
    {
        // Allocated ids count up from 1 per owner; scene views' ids are negative and owned by the server; 0 is unassigned
        internal Int32 m_Id;
        internal NetworkPlayer m_Owner;

        internal NetworkViewID(NetworkPlayer owner, Int32 id)
        {
            m_Owner = owner;
            m_Id = id;
        }

        /// <summary>
        /// Getter-only with no initializer, so it is the default value: id 0 and no owner, which
        /// isMine reports as not mine.
        /// </summary>
        public static NetworkViewID unassigned
        {
            get;
        }

        public Boolean isMine
        {
            // Scene ids belong to whoever is server; allocated ids belong to the peer whose
            // current player equals the stored owner, so ids a client allocated before its Welcome
            // changed its player no longer count as its own.
            get { return m_Id < 0 ? Network.isServer : m_Id > 0 && m_Owner == Network.player; }
        }

        public NetworkPlayer owner
        {
            get { return m_Id < 0 ? Network.s_ServerPlayer : m_Owner; }
        }

        /// <summary>
        /// Owners are compared with NetworkPlayer's ==, so two null owners are equal.
        /// </summary>
        public static Boolean operator ==(NetworkViewID a, NetworkViewID b) { return a.m_Id == b.m_Id && a.m_Owner == b.m_Owner; }
        public static Boolean operator !=(NetworkViewID a, NetworkViewID b) { return !(a == b); }
        public override Boolean Equals(object o) { return o is NetworkViewID && this == (NetworkViewID)o; }
        /// <summary>
        /// Hashing by id alone stays consistent with ==, which also requires equal ids.
        /// </summary>
        public override Int32 GetHashCode() { return m_Id; }
        public override String ToString() { return "ViewID " + m_Id + " " + owner; }
    }

    public class NetworkPlayer
    {
        public NetworkPlayer(String ipAddress, Int32 port)
        {
            this.ipAddress = ipAddress;
            this.port = port;
        }

        /// <summary>
        /// Null-safe value equality on address and port: two nulls are equal, null and non-null are
        /// not.
        /// </summary>
        public static Boolean operator ==(NetworkPlayer a, NetworkPlayer b) { return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b)); }
        public static Boolean operator !=(NetworkPlayer a, NetworkPlayer b) { return !(a == b); }
        public override Boolean Equals(object o) { NetworkPlayer p = o as NetworkPlayer; return !ReferenceEquals(p, null) && p.ipAddress == ipAddress && p.port == port; }
        /// <summary>
        /// A null address hashes like an empty one.
        /// </summary>
        public override Int32 GetHashCode() { return (ipAddress ?? "").GetHashCode() ^ port; }
        public override String ToString() { return ipAddress + ":" + port; }

        public String ipAddress
        {
            get;
        }

        public Int32 port
        {
            get;
        }

    }

    /// <summary>
    /// Marks methods Route may invoke by name; the same type is the return type of NetworkView.RPC,
    /// which is always null there.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RPC : Attribute
    {
    }

    public sealed class MasterServer
    {
        // No master server can be had here (hosts are found on the LAN instead), so nothing fills this list
        private static readonly List<HostData> s_HostList = new List<HostData>();

        public static void ClearHostList()
        {
            s_HostList.Clear();
        }

        public static void RequestHostList(String gameTypeName)
        {
        }

        /// <summary>
        /// Returns a new array, so callers cannot change the list through it.
        /// </summary>
        public static HostData[] PollHostList()
        {
            return s_HostList.ToArray();
        }

        public static String ipAddress
        {
            get;
            set;
        }

        public static Int32 port
        {
            get;
            set;
        }

        public static Int32 updateRate
        {
            get;
            set;
        }

        public static Boolean dedicatedServer
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Both flags are getter-only with no setter or initializer, so they read false.
    /// </summary>
    public sealed class BitStream
    {
        public Boolean isReading
        {
            get;
        }

        public Boolean isWriting
        {
            get;
        }
    }

    /// <summary>
    /// TestConnectionNAT returns only PrivateIPNoNATPunchthrough, PublicIPIsConnectable and
    /// PublicIPNoServerStarted.
    /// </summary>
    public enum ConnectionTesterStatus : int
    {
        Error = -2,
        Undetermined = -1,
        PrivateIPNoNATPunchthrough = 0,
        PrivateIPHasNATPunchThrough = 1,
        PublicIPIsConnectable = 2,
        PublicIPPortBlocked = 3,
        PublicIPNoServerStarted = 4,
        LimitedNATPunchthroughPortRestricted = 5,
        LimitedNATPunchthroughSymmetric = 6,
        NATpunchthroughFullCone = 7,
        NATpunchthroughAddressRestrictedCone = 8,
    }

    public enum MasterServerEvent : int
    {
        RegistrationFailedGameName = 0,
        RegistrationFailedGameType = 1,
        RegistrationFailedNoServer = 2,
        RegistrationSucceeded = 3,
        HostListReceived = 4,
    }

    /// <summary>
    /// InitializeServer, Connect, Accepted and Closed produce AlreadyConnectedToAnotherServer,
    /// EmptyConnectTarget, CreateSocketOrThreadFailure, NoError, ConnectionFailed and
    /// TooManyConnectedPlayers.
    /// </summary>
    public enum NetworkConnectionError : int
    {
        InternalDirectConnectFailed = -5,
        EmptyConnectTarget = -4,
        IncorrectParameters = -3,
        CreateSocketOrThreadFailure = -2,
        AlreadyConnectedToAnotherServer = -1,
        NoError = 0,
        ConnectionFailed = 15,
        AlreadyConnectedToServer = 16,
        TooManyConnectedPlayers = 18,
        RSAPublicKeyMismatch = 21,
        ConnectionBanned = 22,
        InvalidPassword = 23,
        NATTargetNotConnected = 69,
        NATTargetConnectionLost = 71,
        NATPunchthroughFailed = 73,
    }

    /// <summary>
    /// Listen picks Disconnected for a clean end of stream and LostConnection for errors;
    /// Disconnect always reports Disconnected.
    /// </summary>
    public enum NetworkDisconnection : int
    {
        Disconnected = 19,
        LostConnection = 20,
    }

    /// <summary>
    /// SendStates checks only for Off; the other two values send alike.
    /// </summary>
    public enum NetworkStateSynchronization : int
    {
        Off = 0,
        ReliableDeltaCompressed = 1,
        Unreliable = 2,
    }

    /// <summary>
    /// Route treats Others and OthersBuffered alike except that the server buffers the latter; the
    /// same holds for All and AllBuffered.
    /// </summary>
    public enum RPCMode : int
    {
        Server = 0,
        Others = 1,
        All = 2,
        OthersBuffered = 5,
        AllBuffered = 6,
    }

}
