/*
 * Sends UDP datagrams to one fixed address and port. Init must run before Send, and Shutdown
 * closes the socket and clears the target.
 */
using System.Net;
using System.Net.Sockets;

namespace PellaRen {
    public class TIUdpSend {
        public void Init(string address, int port) {
            // IPAddress.Parse accepts only a numeric address, not a host name, and throws on text
            // it cannot parse.
            m_IpAddress = IPAddress.Parse(address);
            m_Endpoint = new IPEndPoint(m_IpAddress, port);
            m_UdpClient = new UdpClient();
        }

        public int Send(byte[] buffer) {
            // Returns the number of bytes the UdpClient reports as sent, for the whole buffer as
            // one datagram.
            return m_UdpClient.Send(buffer, buffer.Length, m_Endpoint);
        }

        public void Shutdown() {
            if (m_UdpClient != null) {
                m_UdpClient.Close();
            }
            m_UdpClient = null;
            m_Endpoint = null;
            m_IpAddress = null;
        }

        IPAddress m_IpAddress = null;
        IPEndPoint m_Endpoint = null;
        UdpClient m_UdpClient = null;
    }
}
