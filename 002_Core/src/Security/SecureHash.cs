using System;
using System.Runtime.InteropServices;

namespace Core.Security
{
	/// <summary>
	/// The 32-byte network key made from a passphrase. The bytes are pinned while held and
	/// zeroed on Dispose.
	/// </summary>
	public sealed class SecureHash : IDisposable
	{
		private readonly byte[] _key;
		private GCHandle _pin;

		internal SecureHash(byte[] key)
		{
			_key = key;
			_pin = GCHandle.Alloc(_key, GCHandleType.Pinned);
		}

		/// <summary>
		/// The key bytes themselves, not a copy: valid until Dispose.
		/// </summary>
		public byte[] Key => _pin.IsAllocated ? _key : throw new ObjectDisposedException(nameof(SecureHash));

		public void Dispose()
		{
			if (_pin.IsAllocated)
			{
				Array.Clear(_key, 0, _key.Length);
				_pin.Free();
			}
		}
	}
}
