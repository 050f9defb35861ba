/*
 * Network helpers for the test bed. They reduce a NAT connection test to a coarse reachability
 * level and list this machine's active IPv4 addresses. They also convert host listings, players
 * and colours to and from JSON text with SimpleJSON. Each type has a ToJson and a FromJson that
 * use the same key names. A string made by one can be read back by the other.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using NetworkingShim;

using SimpleJSON;
using UnityEngine;

namespace PellaRen {
    public class PellaRenUtils {
        /// <summary>
        /// Coarse reachability levels that callers can branch on instead of the many detailed
        /// tester statuses.
        /// </summary>
        public enum ExternalConnectivityResult {
            None    = 0,
            Full      ,
            Full_NAT  ,
            Partial   ,
        };

        /// <summary>
        /// Maps the detailed status from Network.TestConnectionNAT onto the coarse levels. Failed,
        /// unknown and blocked results, and any status not listed, all become None. A None result
        /// therefore does not tell a finished-but-blocked test apart from one that has not reached
        /// an answer.
        /// </summary>
        public static ExternalConnectivityResult TestExternalConnectivity() {
            ConnectionTesterStatus testResult = Network.TestConnectionNAT();
            switch (testResult) {
                case ConnectionTesterStatus.Error:
                case ConnectionTesterStatus.Undetermined:
                case ConnectionTesterStatus.PublicIPPortBlocked:
                case ConnectionTesterStatus.PublicIPNoServerStarted:
                    return ExternalConnectivityResult.None;

                case ConnectionTesterStatus.PublicIPIsConnectable:
                    return ExternalConnectivityResult.Full;

                // Port-restricted and symmetric NAT give only limited punchthrough, so these count
                // as Partial.
                case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
                case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
                    return ExternalConnectivityResult.Partial;

                // Full-cone and address-restricted-cone NAT are reported as Full, the same level
                // as a directly connectable public IP.
                case ConnectionTesterStatus.NATpunchthroughFullCone:
                case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
                    return ExternalConnectivityResult.Full;

                default:
                    return ExternalConnectivityResult.None;
            }
        }

        /// <summary>
        /// Gathers the address text of every IPv4 unicast address on interfaces that are Up.
        /// Interfaces that are down and all IPv6 addresses are skipped. Loopback is not filtered
        /// out. The array is empty when nothing qualifies.
        /// </summary>
        public static string[] GetLocalIPv4() {
            List<string> ips = new List<string>();
            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces()) {
                if (netInterface.OperationalStatus == OperationalStatus.Up) {
                    foreach (UnicastIPAddressInformation ipInfo in netInterface.GetIPProperties().UnicastAddresses) {
                        if (ipInfo.Address.AddressFamily == AddressFamily.InterNetwork) {
                            ips.Add(ipInfo.Address.ToString());
                        }
                    }
                }
            }

            return ips.ToArray();
        }

        /// <summary>
        /// Writes each HostData field under its own name. The ip field becomes a JSON array because
        /// a host can list several addresses.
        /// </summary>
        public static string ToJson(HostData hostData) {
            JSONClass json = new JSONClass();

            json.Add("comment"          , new JSONData(hostData.comment));
            json.Add("connectedPlayers" , new JSONData(hostData.connectedPlayers));
            json.Add("gameName"         , new JSONData(hostData.gameName));
            json.Add("gameType"         , new JSONData(hostData.gameType));

            JSONArray ipArray = new JSONArray();
            {
                for (int i = 0; i < hostData.ip.Length; i++) {
                    ipArray.Add(new JSONData(hostData.ip[i]));
                }
            }
            json.Add("ip", ipArray);

            json.Add("passwordProtected", new JSONData(hostData.passwordProtected));
            json.Add("playerLimit"      , new JSONData(hostData.playerLimit));
            json.Add("port"             , new JSONData(hostData.port));
            json.Add("useNat"           , new JSONData(hostData.useNat));

            return json.ToString();
        }

        /// <summary>
        /// Fills the fields of the HostData that is passed in, so the caller must supply an
        /// existing instance. It returns false only when parsing yields null. All other content is
        /// read as found.
        /// </summary>
        public static bool FromJson(string s, ref HostData oHostData) {
            JSONNode json = JSONNode.Parse(s);
            if (json == null) {
                return false;
            }

            oHostData.comment = json["comment"].Value;

            oHostData.connectedPlayers = json["connectedPlayers"].AsInt;
            oHostData.gameName = json["gameName"].Value;
            oHostData.gameType = json["gameType"].Value;

            JSONArray ipArray = json["ip"].AsArray;
            {
                // The ip array is rebuilt to the parsed length. For example, a two-entry "ip"
                // array gives a new two-element string array, replacing whatever the object held
                // before.
                oHostData.ip = new string[ipArray.Count];
                for (int i = 0; i < oHostData.ip.Length; i++) {
                    // Each array element converts implicitly from a JSON node to its string value.
                    oHostData.ip[i] = ipArray[i];
                }
            }

            oHostData.passwordProtected = json["passwordProtected"].AsBool;
            oHostData.playerLimit = json["playerLimit"].AsInt;
            oHostData.port = json["port"].AsInt;
            oHostData.useNat = json["useNat"].AsBool;

            return true;
        }

        /// <summary>
        /// A player is reduced to its address and port, the two values that FromJson needs to
        /// rebuild it.
        /// </summary>
        public static string ToJson(NetworkPlayer player) {
            JSONClass json = new JSONClass();

            json.Add("ip", new JSONData(player.ipAddress));
            json.Add("port", new JSONData(player.port));

            return json.ToString();
        }

        /// <summary>
        /// The passed player is replaced by a new NetworkPlayer built from the stored ip and port,
        /// not edited in place.
        /// </summary>
        public static bool FromJson(string s, ref NetworkPlayer oPlayer) {
            JSONNode json = JSONNode.Parse(s);
            if (json == null) {
                return false;
            }

            string ip = json["ip"].Value;
            int port = json["port"].AsInt;
            oPlayer = new NetworkPlayer(ip, port);

            return true;
        }

        /// <summary>
        /// Stores the four channels as separate numbers. For example, Color(1, 0.5, 0, 1) is
        /// written as r=1, g=0.5, b=0, a=1 and read back by FromJson as the same four floats.
        /// </summary>
        public static string ToJson(Color color) {
            JSONClass json = new JSONClass();

            json.Add("r", new JSONData(color.r));
            json.Add("g", new JSONData(color.g));
            json.Add("b", new JSONData(color.b));
            json.Add("a", new JSONData(color.a));

            return json.ToString();
        }

        public static bool FromJson(string s, ref Color oColor) {
            JSONNode json = JSONNode.Parse(s);
            if (json == null) {
                return false;
            }

            float r = json["r"].AsFloat;
            float g = json["g"].AsFloat;
            float b = json["b"].AsFloat;
            float a = json["a"].AsFloat;

            oColor = new Color(r, g, b, a);

            return true;
        }
    }
}
