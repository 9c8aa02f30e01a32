/*
 * Holds shared constants: the script timer and variable limits, sentinel values that mark unset
 * numbers and strings, and the default data, project and update folders.
 */
using System;
using System.IO;

namespace Core
{
	public static class Common
	{
		public const int
			MaxNumberOfScriptTimers = 36,
			MaxNumberOfScriptVariables = 36;

		/// <summary>
		/// These sentinels equal ushort.MaxValue and uint.MaxValue.
		/// </summary>
		public const uint NotSetShort = 65535;

		public const uint NotSet = 4294967295;

		public const string NotSetString = "Unassigned";

		public static string DefaultDirectory { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Fresco Studio");

		public static string DefaultProjectDirectory { get; } = Path.Combine(Common.DefaultDirectory, "Projects");

		public static string DefaultUpdateDirectory { get; } = Path.Combine(Common.DefaultDirectory, "Updates");
	}
}
