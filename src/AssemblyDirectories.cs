using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

/// <summary>
/// Where this machine keeps its shared assemblies: the global assembly cache (Windows' or
/// Mono's) and the newest .NET Core shared framework folder.
/// </summary>
internal static class AssemblyDirectories
{
	public const string CoreLib = "mscorlib";
	public const string CoreLibrary = "System.Private.CoreLib";

	private static string dotNetCoreSharedAssemblyFolder;

	/// <summary>
	/// The newest Microsoft.NETCore.App folder under the dotnet installation, or "" when there is none.
	/// </summary>
	public static string DotNetCoreSharedAssemblyFolder
	{
		get
		{
			if (dotNetCoreSharedAssemblyFolder == null)
			{
				string[] roots = { Environment.GetEnvironmentVariable("DOTNET_ROOT"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "dotnet"), "/usr/share/dotnet", "/usr/lib/dotnet", "/usr/local/share/dotnet" };
				dotNetCoreSharedAssemblyFolder = roots.Where(root => !string.IsNullOrEmpty(root)).Select(root => Path.Combine(root, "shared", "Microsoft.NETCore.App")).Where(Directory.Exists)
					.SelectMany(Directory.GetDirectories).OrderByDescending(folder => Version.TryParse(Path.GetFileName(folder).Split('-')[0], out Version version) ? version : new Version()).FirstOrDefault() ?? "";
			}
			return dotNetCoreSharedAssemblyFolder;
		}
	}

	private static IEnumerable<string> GlobalAssemblyCacheFolders
	{
		get
		{
			string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
			string monoLib = Path.GetDirectoryName(Path.GetDirectoryName(typeof(object).Assembly.Location));
			string[] folders = { Path.Combine(monoLib, "gac"), Path.Combine(windows, @"Microsoft.NET\assembly\GAC_MSIL"), Path.Combine(windows, @"Microsoft.NET\assembly\GAC_32"), Path.Combine(windows, @"Microsoft.NET\assembly\GAC_64"), Path.Combine(windows, @"assembly\GAC_MSIL") };
			return folders.Where(Directory.Exists);
		}
	}

	/// <summary>
	/// Looks the name up without case; when found, the name takes the cache's spelling.
	/// </summary>
	public static bool GlobalAssemblyCacheContainsAssembly(ref string name)
	{
		string wanted = name;
		string found = GlobalAssemblyCacheFolders.SelectMany(Directory.GetDirectories).Select(Path.GetFileName).FirstOrDefault(folder => string.Equals(folder, wanted, StringComparison.OrdinalIgnoreCase));
		if (found == null)
			return false;
		name = found;
		return true;
	}

	/// <summary>
	/// A file that is not a managed assembly (no CLI header) is native.
	/// </summary>
	public static bool IsNativeDll(string fileName)
	{
		try
		{
			AssemblyName.GetAssemblyName(fileName);
			return false;
		}
		catch (BadImageFormatException)
		{
			return true;
		}
	}

	/// <summary>
	/// True when the shared folder holds name.dll and that file is native.
	/// </summary>
	public static bool IsNativeDllName(string name)
	{
		string fileName = Path.Combine(DotNetCoreSharedAssemblyFolder, name + ".dll");
		return DotNetCoreSharedAssemblyFolder.Length > 0 && File.Exists(fileName) && IsNativeDll(fileName);
	}
}

internal static class AssemblyNames
{
	private static readonly Regex assemblyName = new Regex(@"^[A-Za-z_][A-Za-z0-9_\-]*(\.[A-Za-z0-9_][A-Za-z0-9_\-]*)*$");

	/// <summary>
	/// Dot-separated parts of letters, digits, '_' and '-', the first starting with a letter or '_'.
	/// </summary>
	public static bool IsAssemblyName(string text) => assemblyName.IsMatch(text);
}
