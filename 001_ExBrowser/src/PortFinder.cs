using System;

internal static class PortFinder {
	/// <summary>
	/// Binding to port 0 lets the operating system pick an unused port, which is read back before
	/// the socket closes. The port is released before returning, so it is only known to have been
	/// free at the moment of binding. If Bind throws, the exception propagates after the socket is
	/// closed.
	/// </summary>
	public static int FindFreePort() {
		Int32 port = 0;
		System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
		try {
			System.Net.IPEndPoint endPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
			socket.Bind(endPoint);
			endPoint = (System.Net.IPEndPoint)(socket.LocalEndPoint);
			port = endPoint.Port;
		} finally {
			socket.Close();
		}
		return port;
	}
}
