using System;
using System.IO;
using System.Security;

namespace Tests
{
	/// <summary>
	/// A fresh temporary folder for each test, deleted after it.
	/// </summary>
	public abstract class TestFolder : IDisposable
	{
		protected readonly string _folder;

		protected TestFolder(string prefix)
		{
			_folder = Path.Combine(Path.GetTempPath(), prefix + "-" + Guid.NewGuid());
			Directory.CreateDirectory(_folder);
		}

		public void Dispose() => Directory.Delete(_folder, true);

		public static SecureString Secure(string text)
		{
			var secure = new SecureString();
			foreach (var c in text) secure.AppendChar(c);
			return secure;
		}
	}
}
