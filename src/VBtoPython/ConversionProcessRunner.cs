using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dorbevo_VB_Converter_To_Cs.Classes;

namespace VBtoPython
{
    /// <summary>
    /// A folder or project conversion as CommandLineInterface.RunConversion runs it: Run does the
    /// work and reports its passes, files and progress through the events.
    /// </summary>
    internal interface IConversionProcessRunner
    {
        event Action<string> PassStarted;
        event Action<string> FileStarted;
        event Action<int> FileCountChanged;
        event Action<int> MaximumChanged;
        int TotalCount { get; }
        void Run();
    }

    /// <summary>
    /// Converts source files into the target folder, each at the place it has under the source
    /// folder. A first pass reads what every file declares, so that each file is converted knowing
    /// the types and members of the others; the helper classes the files use are written as files
    /// of their own.
    /// </summary>
    internal sealed class ConversionProcessRunner : IConversionProcessRunner
    {
        private readonly List<string> files;
        private readonly string sourceFolder;
        private readonly string targetFolder;

        public event Action<string> PassStarted;
        public event Action<string> FileStarted;
        public event Action<int> FileCountChanged;
        public event Action<int> MaximumChanged;

        public ConversionProcessRunner(List<string> files, string sourceFolder, string targetFolder)
        {
            this.files = files;
            this.sourceFolder = sourceFolder;
            this.targetFolder = targetFolder;
        }

        public int TotalCount => files.Count;

        public int ConvertedFiles { get; private set; }

        public int ConvertedLines { get; private set; }

        /// <summary>
        /// The deepest folder that holds all the files, or "" when they share none (other drives).
        /// </summary>
        public static string CommonFolder(List<string> files)
        {
            string folder = Path.GetDirectoryName(files[0]);
            while (folder != null && !files.TrueForAll(file => file.StartsWith(folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
                folder = Path.GetDirectoryName(folder);
            return folder ?? "";
        }

        private string RelativePath(string file) => sourceFolder.Length == 0 ? Path.GetFileName(file) : file.Substring(sourceFolder.TrimEnd(Path.DirectorySeparatorChar).Length + 1);

        public string TargetPath(string file) => Path.Combine(targetFolder, Path.ChangeExtension(RelativePath(file), App.ToExtension));

        public void Run()
        {
            App.IsProjectConversion = true;
            try
            {
                PythonConverter.Reset();
                ConvertedFiles = ConvertedLines = 0;
                Dictionary<string, string> code = new Dictionary<string, string>();
                // A file that cannot be read, or whose declarations cannot, is not converted: its
                // fault is written in its place.
                Dictionary<string, Exception> faults = new Dictionary<string, Exception>();
                ForEachFile("Reading declarations", file =>
                {
                    try
                    {
                        IOUtilities.ReadAllText(file, out string vbCode);
                        code[file] = vbCode;
                        PythonConverter.Collect(vbCode, file);
                    }
                    catch (Exception ex)
                    {
                        faults[file] = ex;
                    }
                });
                ForEachFile("Converting", file =>
                {
                    string pythonCode;
                    try
                    {
                        pythonCode = faults.TryGetValue(file, out Exception fault) ? throw fault : PythonConverter.ConvertFile(code[file], file);
                    }
                    catch (Exception ex)
                    {
                        pythonCode = ConversionNotes.Prefix(MessageSeverity.Task) + "The file could not be converted: " + ex.Message;
                    }
                    if (App.CancelConversion)
                        return;
                    string targetPath = TargetPath(file);
                    Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                    FileHelper.WriteAllText(targetPath, pythonCode + (Options.Dest.UseSlashNLineEndings ? "\n" : "\r\n"), new UTF8Encoding(OutputFileEncoding.WriteByteOrderMark));
                    // Each file forgets the helpers the one before it used, so they are written
                    // file by file.
                    HelperCodeRegistry.WriteHelperFiles(targetFolder);
                    ConvertedFiles++;
                    ConvertedLines += code.TryGetValue(file, out string vbCode) ? vbCode.Split('\n').Length : 0;
                });
                if (!App.CancelConversion)
                    PythonPostProcessing.PostProcessCleanUp(targetFolder);
                if (!App.CancelConversion && Options.Dest.CopyNonCodeFiles && sourceFolder.Length > 0)
                    CopyNonCodeFiles();
            }
            finally
            {
                App.IsProjectConversion = false;
                ProjectSettings.Instance.RootNamespace = "";
            }
        }

        /// <summary>
        /// Copies the other files under the source folder (data, resources, settings) to the same
        /// places under the target; VB files, projects, solutions and a target folder inside the
        /// source are left out.
        /// </summary>
        private void CopyNonCodeFiles()
        {
            string target = Path.GetFullPath(targetFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (string file in Directory.GetFiles(sourceFolder, "*", SearchOption.AllDirectories))
            {
                string extension = Path.GetExtension(file);
                if (extension.Equals(App.FromExtension, StringComparison.OrdinalIgnoreCase) || extension.Equals(".sln", StringComparison.OrdinalIgnoreCase) || ProjectReader.IsProject(file) || Path.GetFullPath(file).StartsWith(target, StringComparison.OrdinalIgnoreCase))
                    continue;
                string targetPath = Path.Combine(targetFolder, RelativePath(file));
                Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                File.Copy(file, targetPath, true);
            }
        }

        private void ForEachFile(string pass, Action<string> action)
        {
            if (App.CancelConversion)
                return;
            PassStarted?.Invoke(pass);
            MaximumChanged?.Invoke(files.Count);
            FileCountChanged?.Invoke(0);
            for (int index = 0; index < files.Count && !App.CancelConversion; index++)
            {
                FileStarted?.Invoke(RelativePath(files[index]));
                ProjectSettings.Instance.RootNamespace = ProjectReader.Instance.RootNamespaces.TryGetValue(files[index], out string root) ? root : "";
                action(files[index]);
                FileCountChanged?.Invoke(index + 1);
            }
        }
    }
}
