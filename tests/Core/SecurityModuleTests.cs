/*
 * Checks the passphrase cache's round trip through its file, the encrypted string's round trip,
 * the refusal of a cache file with one flipped bit, and that the network key from a passphrase
 * equals the one from its encrypted hash.
 */
using System;
using System.IO;
using System.Security;
using Core.Security;
using Xunit;

namespace Tests.Core
{
	/// <summary>
	/// SecurityModule.KeyFilePath is static and each constructor here points it at its own test
	/// folder, so the collection keeps these tests from running alongside the other classes in it.
	/// </summary>
	[Collection("SecurityModule")]
	public class SecurityModuleTests : TestFolder
	{
		public SecurityModuleTests() : base("security")
		{
			SecurityModule.KeyFilePath = Path.Combine(_folder, "Passphrases.key");
		}

		/// <summary>
		/// Builds a cache holding one serial address and one project, both tied to the same
		/// passphrase.
		/// </summary>
		private PassphraseCache FilledCache()
		{
			var passphrase = Secure("open sesame");
			var cache = PassphraseCache.Empty.AddOrUpdateSerialAddress(0x1234, passphrase.ToEncryptedHash());
			return SecurityModule.AddOrUpdateProject(cache, Guid.NewGuid(),
				(SecurityModule.ToEncryptedString(passphrase), passphrase.ToEncryptedHash()));
		}

		[Fact]
		public void CacheSavedToFileLoadsBackEqual()
		{
			var path = SecurityModule.CacheFilePath(_folder);
			var cache = FilledCache();

			SecurityModule.SaveCache(path, cache);

			Assert.Equal(cache, SecurityModule.LoadCache(path));
			Assert.Equal(PassphraseCache.Empty, SecurityModule.LoadCache(Path.Combine(_folder, "missing.cache")));
		}

		[Fact]
		public void EncryptedStringDecryptsToTheSameText()
		{
			var encrypted = SecurityModule.ToEncryptedString(Secure("päss wörd"));

			Assert.Equal("päss wörd", SecurityModule.ToUnsecurePlaintextString(SecurityModule.ToSecureString(encrypted)));
		}

		[Fact]
		public void TamperedCacheFileIsRefused()
		{
			var path = SecurityModule.CacheFilePath(_folder);
			SecurityModule.SaveCache(path, FilledCache());
			var bytes = File.ReadAllBytes(path);
			// Flipping one bit in the middle of the file must make LoadCache throw instead of
			// returning a changed cache.
			bytes[bytes.Length / 2] ^= 1;
			File.WriteAllBytes(path, bytes);

			Assert.Throws<InvalidDataException>(() => SecurityModule.LoadCache(path));
		}

		[Fact]
		public void NetworkKeyComesBackFromTheCachedHash()
		{
			var passphrase = Secure("key me");
			using (var direct = passphrase.ToSecureHash())
			using (var cached = passphrase.ToEncryptedHash().ToSecureHash())
			{
				Assert.Equal(32, direct.Key.Length);
				Assert.Equal(direct.Key, cached.Key);
			}
		}
	}
}
