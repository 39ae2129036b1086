using System.IO;
using System.Runtime.CompilerServices;

namespace Game.Tests
{
	/// <summary>Finds the checkout from this file's own path, so tests run from any build folder.</summary>
	public static class Repo
	{
		public static string Root([CallerFilePath] string path = "")
		{
			DirectoryInfo d = new DirectoryInfo(Path.GetDirectoryName(path));
			while (d != null && !File.Exists(Path.Combine(d.FullName, "Game.csproj")))
				d = d.Parent;
			return d == null ? null : d.FullName;
		}

		public static string Data(string relative)
		{
			return Path.Combine(Root(), "002_DB", "data", relative);
		}
	}
}
