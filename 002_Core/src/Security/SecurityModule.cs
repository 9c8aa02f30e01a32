using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using LanguageExt;
using Newtonsoft.Json;
using static LanguageExt.Prelude;

namespace Core.Security
{
	/// <summary>
	/// Keeps passphrases at rest: each value, and the cache file as a whole, is sealed with
	/// ChaCha20-Poly1305 (IETF) under a random 32-byte key kept in a file beside the cache. The
	/// file is made on first use. A passphrase's network key is the SHA-256 of its UTF-8 text.
	/// </summary>
	public static class SecurityModule
	{
		private const string CacheFileName = "Passphrases.cache";

		/// <summary>
		/// Beside the cache that CacheFilePath gives for the default folder.
		/// </summary>
		public static string KeyFilePath { get; set; } = Path.Combine(Common.DefaultDirectory, "Passphrases.key");

		private static readonly object KeyLock = new object();
		private static (string Path, byte[] Key) _atRestKey;

		public static string CacheFilePath(string directory) => Path.Combine(directory, CacheFileName);

		/// <summary>
		/// A missing file loads as PassphraseCache.Empty. A file that fails authentication, as a
		/// changed or foreign one does, is refused with an InvalidDataException.
		/// </summary>
		public static PassphraseCache LoadCache(string path)
		{
			if (!File.Exists(path))
			{
				return PassphraseCache.Empty;
			}

			var json = Open(File.ReadAllBytes(path))
				.IfNone(() => throw new InvalidDataException($"The passphrase cache {path} failed authentication."));
			var file = JsonConvert.DeserializeObject<CacheFile>(Encoding.UTF8.GetString(json));
			return new PassphraseCache(
				toHashMap(file.Serials.Select(s => (s.Serial, new EncryptedHash(toArray(s.Hash))))),
				toHashMap(file.Projects.Select(p => (p.Id, (new EncryptedString(toArray(p.Passphrase)), new EncryptedHash(toArray(p.Hash)))))));
		}

		public static void SaveCache(string path, PassphraseCache cache)
		{
			var file = new CacheFile
			{
				Serials = cache.SerialToPassphraseHash.Select(s => new SerialEntry { Serial = s.Key, Hash = s.Value.Value.ToArray() }).ToList(),
				Projects = cache.ProjectGuidToPassphrase.Select(p => new ProjectEntry
				{
					Id = p.Key,
					Passphrase = p.Value.Passphrase.Value.ToArray(),
					Hash = p.Value.Hash.Value.ToArray()
				}).ToList()
			};
			var directory = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(directory);
			File.WriteAllBytes(path, Seal(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(file))));
		}

		public static PassphraseCache AddOrUpdateProject(PassphraseCache cache, Guid projectId, (EncryptedString Passphrase, EncryptedHash Hash) passphrase) =>
			new PassphraseCache(cache.SerialToPassphraseHash, cache.ProjectGuidToPassphrase.AddOrUpdate(projectId, passphrase));

		public static PassphraseCache RemoveProject(PassphraseCache cache, Guid projectId) =>
			new PassphraseCache(cache.SerialToPassphraseHash, cache.ProjectGuidToPassphrase.Remove(projectId));

		public static PassphraseCache AddOrUpdateSerialAddress(this PassphraseCache cache, uint serial, EncryptedHash hash) =>
			new PassphraseCache(cache.SerialToPassphraseHash.AddOrUpdate(serial, hash), cache.ProjectGuidToPassphrase);

		public static PassphraseCache RemoveSerialAddress(this PassphraseCache cache, uint serial) =>
			new PassphraseCache(cache.SerialToPassphraseHash.Remove(serial), cache.ProjectGuidToPassphrase);

		public static EncryptedString ToEncryptedString(SecureString passphrase) =>
			WithPlainBytes(passphrase, bytes => new EncryptedString(toArray(Seal(bytes))));

		public static EncryptedHash ToEncryptedHash(this SecureString passphrase) =>
			WithPlainBytes(passphrase, bytes =>
			{
				var hash = Hash(bytes);
				try
				{
					return new EncryptedHash(toArray(Seal(hash)));
				}
				finally
				{
					System.Array.Clear(hash, 0, hash.Length);
				}
			});

		/// <summary>
		/// Throws InvalidDataException when the value was not sealed with this machine's key.
		/// </summary>
		public static SecureString ToSecureString(EncryptedString passphrase)
		{
			var bytes = OpenOrThrow(passphrase.Value.ToArray());
			var chars = Encoding.UTF8.GetChars(bytes);
			try
			{
				var secure = new SecureString();
				foreach (var c in chars)
				{
					secure.AppendChar(c);
				}
				secure.MakeReadOnly();
				return secure;
			}
			finally
			{
				System.Array.Clear(bytes, 0, bytes.Length);
				System.Array.Clear(chars, 0, chars.Length);
			}
		}

		public static string ToUnsecurePlaintextString(SecureString passphrase)
		{
			var pointer = Marshal.SecureStringToGlobalAllocUnicode(passphrase);
			try
			{
				return Marshal.PtrToStringUni(pointer);
			}
			finally
			{
				Marshal.ZeroFreeGlobalAllocUnicode(pointer);
			}
		}

		public static SecureHash ToSecureHash(this SecureString passphrase) =>
			WithPlainBytes(passphrase, bytes => new SecureHash(Hash(bytes)));

		/// <summary>
		/// The network key of a passphrase hash kept in the cache.
		/// </summary>
		public static SecureHash ToSecureHash(this EncryptedHash hash) => new SecureHash(OpenOrThrow(hash.Value.ToArray()));

		private static byte[] Hash(byte[] bytes)
		{
			using (var sha = SHA256.Create())
			{
				return sha.ComputeHash(bytes);
			}
		}

		private static T WithPlainBytes<T>(SecureString passphrase, Func<byte[], T> use)
		{
			var chars = ToUnsecurePlaintextString(passphrase).ToCharArray();
			var bytes = Encoding.UTF8.GetBytes(chars);
			try
			{
				return use(bytes);
			}
			finally
			{
				System.Array.Clear(bytes, 0, bytes.Length);
				System.Array.Clear(chars, 0, chars.Length);
			}
		}

		/// <summary>
		/// Seals a message under a network key: the 12-byte nonce, then the ciphertext with its tag.
		/// The additional data is authenticated but not sent.
		/// </summary>
		public static byte[] Encrypt(this SecureHash key, byte[] message, byte[] additionalData) => Seal(message, key.Key, additionalData);

		/// <summary>
		/// Opens what Encrypt sealed; None when the key or the additional data differ.
		/// </summary>
		public static Option<byte[]> Decrypt(this SecureHash key, byte[] sealedBytes, byte[] additionalData) => Open(sealedBytes, key.Key, additionalData);

		/// <summary>
		/// The nonce, then the ciphertext with its tag. Without a key, the at-rest key.
		/// </summary>
		private static byte[] Seal(byte[] message, byte[] key = null, byte[] additionalData = null)
		{
			var nonce = new byte[Sodium.crypto_aead_chacha20poly1305_ietf_NPUBBYTES];
			using (var random = RandomNumberGenerator.Create())
			{
				random.GetBytes(nonce);
			}
			var cipher = new byte[message.Length + Sodium.crypto_aead_chacha20poly1305_ietf_ABYTES];
			Sodium.crypto_aead_chacha20poly1305_ietf_encrypt(cipher, out var length, message, (ulong)message.Length, additionalData, (ulong)(additionalData?.Length ?? 0), null, nonce, key ?? AtRestKey());
			return nonce.Concat(cipher.Take((int)length)).ToArray();
		}

		private static Option<byte[]> Open(byte[] sealedBytes, byte[] key = null, byte[] additionalData = null)
		{
			var nonceBytes = Sodium.crypto_aead_chacha20poly1305_ietf_NPUBBYTES;
			if (sealedBytes.Length < nonceBytes + Sodium.crypto_aead_chacha20poly1305_ietf_ABYTES)
			{
				return None;
			}
			var nonce = sealedBytes.Take(nonceBytes).ToArray();
			var cipher = sealedBytes.Skip(nonceBytes).ToArray();
			var message = new byte[cipher.Length - Sodium.crypto_aead_chacha20poly1305_ietf_ABYTES];
			var result = Sodium.crypto_aead_chacha20poly1305_ietf_decrypt(message, out var length, null, cipher, (ulong)cipher.Length, additionalData, (ulong)(additionalData?.Length ?? 0), nonce, key ?? AtRestKey());
			return result == 0 ? Some(message.Take((int)length).ToArray()) : None;
		}

		private static byte[] OpenOrThrow(byte[] sealedBytes) =>
			Open(sealedBytes).IfNone(() => throw new InvalidDataException("The value was not sealed with this machine's passphrase key."));

		private static byte[] AtRestKey()
		{
			lock (KeyLock)
			{
				var path = KeyFilePath;
				if (_atRestKey.Path != path)
				{
					if (!File.Exists(path))
					{
						var key = new byte[Sodium.crypto_aead_chacha20poly1305_ietf_KEYBYTES];
						using (var random = RandomNumberGenerator.Create())
						{
							random.GetBytes(key);
						}
						Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
						File.WriteAllBytes(path, key);
					}
					_atRestKey = (path, File.ReadAllBytes(path));
				}
				return _atRestKey.Key;
			}
		}

		private class CacheFile
		{
			public List<SerialEntry> Serials { get; set; } = new List<SerialEntry>();
			public List<ProjectEntry> Projects { get; set; } = new List<ProjectEntry>();
		}

		private class SerialEntry
		{
			public uint Serial { get; set; }
			public byte[] Hash { get; set; }
		}

		private class ProjectEntry
		{
			public Guid Id { get; set; }
			public byte[] Passphrase { get; set; }
			public byte[] Hash { get; set; }
		}
	}
}
