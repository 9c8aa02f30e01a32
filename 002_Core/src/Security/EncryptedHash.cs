/*
 * Gives hash bytes their own type; only this assembly or JSON deserialization creates them.
 */
using System;
using LanguageExt;
using Newtonsoft.Json;

namespace Core.Security
{
	public sealed class EncryptedHash: NewType<EncryptedHash, Arr<Byte>>
	{
		[JsonConstructor] internal EncryptedHash(Arr<Byte> value) : base(value) { }
	}
}
