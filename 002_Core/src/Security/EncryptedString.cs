/*
 * Gives encrypted string bytes their own type, created only internally or by JSON.
 */
using System;
using LanguageExt;
using Newtonsoft.Json;

namespace Core.Security
{
	public sealed class EncryptedString: NewType<EncryptedString, Arr<Byte>>
	{
		[JsonConstructor] internal EncryptedString(Arr<Byte> value) : base(value) { }
	}
}
