namespace FrescoService.Legacy
{
	using System.Net;

	///<summary>
	/// Container the holds the IP end point that the packet was sent to or recieved from, and the raw data packet.
	///</summary>
	public class DataPacket
	{
		/// <summary>
		/// Both values are stored as passed; the array is held by reference, not copied.
		/// </summary>
		public DataPacket(IPEndPoint endpoint, byte[] data)
		{
			Endpoint = endpoint;
			Data = data;
		}

		public IPEndPoint Endpoint { get; }
		public byte[] Data { get; }
	}
}
