/*
 * Holds an immutable snapshot of two lookups: a hash for each UInt32 serial, and a passphrase with
 * its hash for each project Guid. Instances are never modified, and equality and hashing are
 * structural over both maps, so two caches with the same entries compare equal.
 */
using System;
using System.Collections.Generic;
using LanguageExt;

namespace Core.Security
{
	public sealed class PassphraseCache: IEquatable<PassphraseCache>
	{
		/// <summary>
		/// This shared starting value has both maps empty.
		/// </summary>
		public static PassphraseCache Empty { get; } = new PassphraseCache(
		                                                                   HashMap<UInt32, EncryptedHash>.Empty,
		                                                                   HashMap<Guid,
		                                                                           (EncryptedString Passphrase,
		                                                                           EncryptedHash Hash)>.Empty);

		public HashMap<UInt32, EncryptedHash> SerialToPassphraseHash { get; }
		public HashMap<Guid, (EncryptedString Passphrase, EncryptedHash Hash)> ProjectGuidToPassphrase { get; }

		public PassphraseCache(
			HashMap<UInt32, EncryptedHash> serialToPassphraseHash,
			HashMap<Guid, (EncryptedString Passphrase, EncryptedHash Hash)> projectGuidToPassphrase)
		{
			SerialToPassphraseHash = serialToPassphraseHash;
			ProjectGuidToPassphrase = projectGuidToPassphrase;
		}

		public override bool Equals(Object obj) => Equals(obj as PassphraseCache);

		public bool Equals(PassphraseCache other) =>
			other != null &&
			this.SerialToPassphraseHash.Equals(other.SerialToPassphraseHash) &&
			this.ProjectGuidToPassphrase.Equals(other.ProjectGuidToPassphrase);

		public override int GetHashCode()
		{
			var hashCode = 880720122;
			// Combines the hash codes of both maps with a multiply-and-add pattern, so equal
			// caches, which need equal maps, get equal codes.
			hashCode = hashCode * -1521134295 + EqualityComparer<HashMap<UInt32, EncryptedHash>>.Default.GetHashCode(this.SerialToPassphraseHash);
			hashCode = hashCode * -1521134295 + EqualityComparer<HashMap<Guid, (EncryptedString Passphrase, EncryptedHash Hash)>>.Default.GetHashCode(this.ProjectGuidToPassphrase);
			return hashCode;
		}

		/// <summary>
		/// EqualityComparer.Default handles null on either side before it calls Equals, so two
		/// nulls are equal and null never equals an instance.
		/// </summary>
		public static bool operator ==(PassphraseCache left, PassphraseCache right) =>
			EqualityComparer<PassphraseCache>.Default.Equals(left, right);

		public static bool operator !=(PassphraseCache left, PassphraseCache right) => !(left == right);
	}
}
