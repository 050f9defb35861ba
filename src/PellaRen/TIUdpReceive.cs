/*
 * Receives UDP datagrams on a port in the background. Packets are handed to the game thread in
 * batches. Each completed receive records the packet in a write queue under a lock, then starts
 * the next receive, so listening continues without being restarted. Read swaps the two queues
 * under the same lock and returns the one that was filling. The caller must empty each returned
 * batch before calling Read again.
 */
using System.Net;
using System.Net.Sockets;

using System.Collections.Generic;
using UnityEngine;

namespace PellaRen {
    public class TIIPPacket {
        public IPEndPoint source;
        public byte[] bytes;
    }

    public class TIUdpReceive {
        public void Init(int port) {
            // IPAddress.Any binds the port on every local interface.
            m_Endpoint = new IPEndPoint(IPAddress.Any, port);
            m_UdpClient = new UdpClient(m_Endpoint);

            m_RecieveCallback = new System.AsyncCallback(ReceiveCallback);
            m_UdpClient.BeginReceive(m_RecieveCallback, this);
        }

        /// <summary>
        /// Static entry point for the async receive. Init passes the owning instance as the async
        /// state, so it is recovered here.
        /// </summary>
        static void ReceiveCallback(System.IAsyncResult ar) {
            // Pass the call to the complex instance
            (ar.AsyncState as TIUdpReceive).InternalCallback(ar);
        }

        void InternalCallback(System.IAsyncResult ar) {
            try {
            IPEndPoint endpoint = null;
            // EndReceive sets the endpoint to the sender's address and port, and this is stored
            // with the bytes.
            byte[] bytes = m_UdpClient.EndReceive(ar, ref endpoint);
            RecordPacket(endpoint, bytes);

            // Start off the next async packet listen
            m_UdpClient.BeginReceive(m_RecieveCallback, this);
            } catch (System.Exception) when (m_RecieveCallback == null) {
                // Shutdown closed the socket under the pending receive: listening ends here.
            }
        }

        void RecordPacket(IPEndPoint endpoint, byte[] bytes) {
            lock (thisLock) {
                m_WriteQueue.Enqueue(new TIIPPacket { source = endpoint, bytes = bytes });
            }
        }

        /// <summary>
        /// Swaps the queues. Suppose the write queue holds three packets. After the swap it is
        /// returned, and the other queue takes new packets. If the caller leaves any packets in the
        /// returned batch, that queue becomes the write queue on the next Read and still holds
        /// them, so the error below is logged.
        /// </summary>
        public Queue<TIIPPacket> Read() {
            lock (thisLock) {
                Queue<TIIPPacket> packetQ = m_WriteQueue;
                {
                    m_WriteQueue = m_ReadQueue;
                }
                m_ReadQueue = packetQ;

                if (m_WriteQueue.Count != 0) {
                    Debug.LogError("Unserviced packets in the queue!");
                }

                return m_ReadQueue;
            }
        }

        public void Shutdown() {
            m_RecieveCallback = null;
            if (m_UdpClient != null) {
                m_UdpClient.Close();
            }
            m_UdpClient = null;
            m_Endpoint = null;
        }

        /// <summary>
        /// Shared by the receive callback thread and Read, so the enqueue and the swap never
        /// overlap.
        /// </summary>
        private System.Object thisLock = new System.Object();

        IPEndPoint m_Endpoint = null;
        UdpClient m_UdpClient = null;
        System.AsyncCallback m_RecieveCallback = null;

        // This is a double-buffered implementation of the PacketQueue
        Queue<TIIPPacket> m_WriteQueue = new Queue<TIIPPacket>();
        Queue<TIIPPacket> m_ReadQueue = new Queue<TIIPPacket>();
    }
}
