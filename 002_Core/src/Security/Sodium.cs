/*
 * Binds the ChaCha20-Poly1305 IETF authenticated encryption functions of the native libsodium
 * library and makes sure the right build of that DLL is loaded first. The static constructor runs
 * before the first call to any extern or static method here: it loads the copy built for the
 * process architecture from a subfolder, pins it so it stays in the process, and then initializes
 * the library. Later P/Invoke calls by name then bind to that module, which is already loaded. The
 * Win32 helpers turn load failures into exceptions that carry the system error.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;

namespace Core.Security
{
	/// <summary>
	///  https://download.libsodium.org/doc/public-key_cryptography/authenticated_encryption.html#usage-example
	/// </summary>
	internal static class Sodium
	{
		private const String Libsodium = "libsodium.dll";

		/// <summary>
		/// These are sizes in bytes: the tag appended to each ciphertext, the key, and the public
		/// nonce. A 10-byte message therefore needs a 26-byte ciphertext buffer. Reading these
		/// constants does not trigger the static constructor.
		/// </summary>
		internal const int crypto_aead_chacha20poly1305_ietf_ABYTES = 16;
		internal const int crypto_aead_chacha20poly1305_ietf_KEYBYTES = 32;
		internal const int crypto_aead_chacha20poly1305_ietf_NPUBBYTES = 12;

		[DllImport(Libsodium, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void sodium_init();

		[DllImport(Libsodium, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int crypto_aead_chacha20poly1305_ietf_decrypt(
			byte[] message, out ulong messageLength,
			byte[] nsec,
			byte[] ciphertext, ulong cipthertextLength,
			byte[] additionalData, ulong additionalDataLength,
			byte[] nonce,
			byte[] key);

		[DllImport(Libsodium, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int crypto_aead_chacha20poly1305_ietf_encrypt(
			byte[] ciphertext, out ulong cipthertextLength,
			byte[] message, ulong messageLength,
			byte[] additionalData, ulong additionalDataLength,
			byte[] nsec,
			byte[] nonce,
			byte[] key);

		[Flags]
		private enum LoadLibraryExFlags : uint
		{
			None = 0x00000000,
			DontResolveDllReferences = 0x00000001,
			LoadIgnoreCodeAuthzLevel = 0x00000010,
			LoadLibraryAsDatafile = 0x00000002,
			LoadLibraryAsDatafileExclusive = 0x00000040,
			LoadLibraryAsImageResource = 0x00000020,
			LoadLibrarySearchApplicationDir = 0x00000200,
			LoadLibrarySearchDefaultDirs = 0x00001000,
			LoadLibrarySearchDllLoadDir = 0x00000100,
			LoadLibrarySearchSystem32 = 0x00000800,
			LoadLibrarySearchUserDirs = 0x00000400,
			LoadWithAlteredSearchPath = 0x00000008,
		}

		[Flags]
		private enum GetModuleHandleExFlags : uint
		{
			None = 0x00000000,
			Pin = 0x00000001,
			UnchangedRefCount = 0x00000002,
			FromAddress = 0x00000004,
		}

		private static class Windows
		{
			[DllImport("kernel32", SetLastError = true)]
			internal static extern IntPtr LoadLibraryEx(string filename, IntPtr reserved, LoadLibraryExFlags flags);

			[DllImport("kernel32", SetLastError = true)]
			internal static extern int GetModuleHandleEx(GetModuleHandleExFlags flags, string lpModuleName,
			                                             ref IntPtr handle);
		}

		static Sodium()
		{
			PinDllImportLibrary(Libsodium);
			sodium_init();
		}
		
		internal static void PinDllImportLibrary(string library)
		{
			// A name without an extension gets ".dll", so that the file path and the module name
			// used for pinning both match.
			var fileName = Path.GetFileName(library);
			if (fileName.Contains(".") == false)
			{
				library += ".dll";
				fileName += ".dll";
			}

			string path;
			switch (RuntimeInformation.ProcessArchitecture)
			{
				case Architecture.X86:
					path = "lib\\x86";
					break;

				case Architecture.X64:
					path = "lib\\x64";
					break;

				case Architecture.Arm:
					path = "arm";
					break;

				case Architecture.Arm64:
					path = "arm64";
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}

			string fullPath;
			if (Path.IsPathRooted(library) == false)
			{
				var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
				// A copy next to the application is left for the default DLL search to find, and
				// nothing is loaded or pinned.
				if (File.Exists(Path.Combine(baseDirectory, library)))
				{
					return;
				}
				fullPath = Path.Combine(baseDirectory, path, library);
			}
			else
			{
				fullPath = library;
			}

			// The altered search path makes Windows resolve the DLL's own dependencies from the
			// DLL's folder.
			if (Windows.LoadLibraryEx(fullPath, IntPtr.Zero, LoadLibraryExFlags.LoadWithAlteredSearchPath) == IntPtr.Zero)
			{
				var win32ErrorAsException = GetLastWin32ErrorAsException();
				throw new DllNotFoundException(
					$"Failed to load the native library \"{library}\".",
					win32ErrorAsException);
			}

			var handle = IntPtr.Zero;
			// Pinning by file name keeps the module loaded until the process exits, whatever later
			// FreeLibrary calls happen.
			if (Windows.GetModuleHandleEx(GetModuleHandleExFlags.Pin, fileName, ref handle) == 0)
			{
				var win32ErrorAsException = GetLastWin32ErrorAsException();
				throw new DllNotFoundException($"Failed to pin the native library \"{library}\".", win32ErrorAsException);
			}
		}

		public static void ThrowLastWin32Error()
		{
			Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
		}

		/// <summary>
		/// Converts the last Win32 error into an exception by throwing and catching it, and returns
		/// null when no exception results.
		/// </summary>
		public static Exception GetLastWin32ErrorAsException()
		{
			try
			{
				ThrowLastWin32Error();
				return null;
			}
			catch (Exception e)
			{
				return e;
			}
		}
	}
}
