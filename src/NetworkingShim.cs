using UnityEngine;
using System;

namespace NetworkingShim
{
    public partial class NetworkView : MonoBehaviour
    {
        private const Int32 DEFAULT_PLAYER_INDEX = 0;
        private static NetworkViewID m_defaultNetworkViewID;

        public Component observed
        {
            get;
            set;
        }

        public NetworkStateSynchronization stateSynchronization
        {
            get;
            set;
        }

        public NetworkViewID viewID
        {
            get;
            set;
        }

        public RPC RPC(String s, NetworkPlayer networkPlayer, int playerIndex, NetworkPlayer otherNetworkPlayer, Vector3 color, int ready)
        {
            return RPC(s, networkPlayer);
        }

        public RPC RPC(String s, NetworkPlayer networkPlayer, Boolean success)
        {
            return RPC(s, networkPlayer);
        }

        public RPC RPC(String s, RPCMode mode, int playerIndex, NetworkViewID networkViewID)
        {
            return RPC(s, mode);
        }

        public RPC RPC(String s, RPCMode mode, int playerIndex, NetworkViewID networkViewID, Vector3 position, Quaternion rotation)
        {
            return RPC(s, mode);
        }

        public RPC RPC(String s, RPCMode mode, int playerIndex, NetworkPlayer networkPlayer, Vector3 color, int i)
        {
            return RPC(s, mode);
        }

        public RPC RPC(String s, RPCMode mode, NetworkViewID networkViewID)
        {
            return RPC(s, mode);
        }

        public RPC RPC(String s, RPCMode mode, NetworkPlayer startTime)
        {
            return RPC(s, mode);
        }

        public RPC RPC(String s, RPCMode mode, float startTime)
        {
            return RPC(s, mode);
        }

        public RPC RPC(String s, RPCMode mode, string configJson)
        {
            return RPC(s, mode);
        }

    }

    public class Network
    {
        public static NetworkPlayer player
        {
            get;
        }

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

        public static Single sendRate
        {
            get;
            set;
        }

        public static Double time
        {
            get;
        }

        public static Int32 minimumAllocatableViewIDs
        {
            get;
            set;
        }
    }

    public struct NetworkMessageInfo
    {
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
        public static NetworkViewID unassigned
        {
            get;
        }

        public Boolean isMine
        {
            get;
        }

        public NetworkPlayer owner
        {
            get;
        }
    }

    public class NetworkPlayer
    {
        public String ipAddress
        {
            get;
        }

        public Int32 port
        {
            get;
        }

    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RPC : Attribute
    {
    }

    public sealed class MasterServer
    {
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

    public enum NetworkDisconnection : int
    {
        Disconnected = 19,
        LostConnection = 20,
    }

    public enum NetworkStateSynchronization : int
    {
        Off = 0,
        ReliableDeltaCompressed = 1,
        Unreliable = 2,
    }

    public enum RPCMode : int
    {
        Server = 0,
        Others = 1,
        All = 2,
        OthersBuffered = 5,
        AllBuffered = 6,
    }

}
