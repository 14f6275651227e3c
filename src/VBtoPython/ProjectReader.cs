using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace VBtoPython
{
    /// <summary>
    /// Reads the projects of a solution and the source files of a project.
    /// </summary>
    internal sealed class ProjectReader
    {
        /// <summary>
        /// The type of a solution folder, which lists no project of its own.
        /// </summary>
        private const string SolutionFolderType = "2150E333-8FDC-42A3-9474-1A3956D46DE8";

        public static readonly ProjectReader Instance = new ProjectReader();

        /// <summary>
        /// The root namespace of the project each source file read belongs to (its
        /// &lt;RootNamespace&gt;), which ProjectSettings gives the file's conversion.
        /// </summary>
        public readonly Dictionary<string, string> RootNamespaces = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private ProjectReader()
        {
        }

        /// <summary>
        /// A solution gives the projects it lists (paths relative to workingDirectory), anything
        /// else gives itself. Only .vbproj projects and single source files can be converted.
        /// </summary>
        public void GetProjectFilePaths(string workingDirectory, string fromFile, out List<string> projectFilePaths, out bool containsUnsupportedProjects)
        {
            projectFilePaths = new List<string>();
            if (string.Equals(Path.GetExtension(fromFile), ".sln", StringComparison.OrdinalIgnoreCase))
            {
                // Project("{type}") = "Name", "Folder\Name.vbproj", "{id}"
                foreach (string line in File.ReadAllLines(fromFile).Where(line => line.StartsWith("Project(", StringComparison.Ordinal)))
                {
                    string[] parts = line.Split('"');
                    if (parts.Length > 5 && parts[1].IndexOf(SolutionFolderType, StringComparison.OrdinalIgnoreCase) == -1)
                        projectFilePaths.Add(Path.GetFullPath(Path.Combine(workingDirectory, LocalPath(parts[5]))));
                }
            }
            else
            {
                projectFilePaths.Add(fromFile);
            }
            containsUnsupportedProjects = !projectFilePaths.TrueForAll(path => IsProject(path) || path.EndsWith(App.FromExtension, StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsProject(string path) => path.EndsWith(".vbproj", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The existing source files of a project; none when a solution lists a missing project. An
        /// SDK-style project compiles every source file under its folder except the build output
        /// (bin, obj); an old-style one lists its files.
        /// </summary>
        public List<string> GetSourceFiles(string projectFile)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(projectFile));
            List<string> files = new List<string>();
            XElement project = File.Exists(projectFile) ? XDocument.Load(projectFile).Root : null;
            if (project == null)
                return files;
            if (project.Attribute("Sdk") != null)
            {
                FileSearch.AddFiles(folder, "*" + App.FromExtension, files);
                string[] output = { Path.Combine(folder, "bin") + Path.DirectorySeparatorChar, Path.Combine(folder, "obj") + Path.DirectorySeparatorChar };
                files.RemoveAll(file => output.Any(prefix => file.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)));
            }
            else
            {
                foreach (XElement item in project.Descendants().Where(element => element.Name.LocalName == "Compile" && element.Attribute("Include") != null))
                    files.Add(Path.GetFullPath(Path.Combine(folder, LocalPath(item.Attribute("Include").Value))));
                files.RemoveAll(file => !File.Exists(file) || !file.EndsWith(App.FromExtension, StringComparison.OrdinalIgnoreCase));
            }
            string root = project.Descendants().FirstOrDefault(element => element.Name.LocalName == "RootNamespace")?.Value.Trim() ?? "";
            foreach (string file in files)
                RootNamespaces[file] = root;
            return files;
        }

        /// <summary>
        /// Solutions and projects separate folders with '\', whatever the system.
        /// </summary>
        private static string LocalPath(string path) => path.Replace('\\', Path.DirectorySeparatorChar);
    }

    internal static class FileSearch
    {
        public static void AddFiles(string folder, string pattern, List<string> files) => IOUtilities.EnumerateDirectories(folder, pattern, files);
    }

    internal static class ErrorMessages
    {
        public const string UnsupportedProjectType = "Only Visual Basic projects (.vbproj) can be converted, and the selection contains projects of another type.";
    }
}
