/*
 * Runs a conversion and reports its progress either to the console or to the main form, then
 * offers follow-up dialogs over the input and output folders. In command-line mode RunConversion
 * attaches console-printing handlers to the process events and runs the process on the calling
 * thread. Otherwise it forwards each event through a shared BackgroundWorker, whose
 * ProgressChanged handler decodes the percentage and user state into calls on Program.MainForm,
 * while the calling thread pumps messages until the worker stops. Convert picks a path by App
 * conversion mode and collects file lists through GetInputAndOutputFiles or GetOutputFiles, which
 * report missing folders with a message box and leave their lists empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;

namespace VBtoPython
{
    internal static class CommandLineInterface
    {
        /// <summary>
        /// One worker, created in the static constructor, is reused by every GUI-mode conversion.
        /// </summary>
        private static readonly BackgroundWorker backgroundWorker;
        /// <summary>
        /// Set by RunConversion before the worker starts and read by BackgroundWorker_DoWork on the
        /// worker thread, which has no other way to reach the process.
        /// </summary>
        private static IConversionProcessRunner conversionProcess;
        /// <summary>
        /// What the process threw on the worker, thrown again by RunConversion as on the console.
        /// </summary>
        private static Exception conversionError;
        /// <summary>
        /// Wires only DoWork and ProgressChanged; completion is detected by polling IsBusy in
        /// RunConversion, not through a RunWorkerCompleted handler.
        /// </summary>
        static CommandLineInterface()
        {
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
        }

        private static void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cleared at the start of each run so an exception from an earlier conversion is not
            // rethrown after a later successful one.
            conversionError = null;
            try
            {
                // An exception escaping DoWork would only surface through RunWorkerCompleted,
                // which this class does not subscribe to, so it is stored here instead.
                conversionProcess.Run();
            }
            catch (Exception ex)
            {
                conversionError = ex;
            }
        }

        /// <summary>
        /// Decodes the ReportProgress calls made in RunConversion. The percentage field is reused
        /// as a tag (-1 pass text, -2 file name, anything else the file count) and the user state
        /// carries the payload. It runs on the UI thread that started the worker, so the form can
        /// be updated directly.
        /// </summary>
        private static void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Must be tested first, because a new maximum is also reported with percentage -1.
            // Without this check it would fall into the pass-text branch, and the cast of an int
            // to string would throw. Example: MaximumChanged(250) gives ReportProgress(-1, 250),
            // UserState is int, and SetProgressMaximum(250) runs.
            if (e.UserState is int) // NewMax
            {
                Program.MainForm.SetProgressMaximum((int)e.UserState);
            }
            else if (e.ProgressPercentage == -1) // PassText
            {
                Program.MainForm.SetPassText((string)e.UserState);
            }
            else if (e.ProgressPercentage == -2) // FileText
            {
                Program.MainForm.SetFileText((string)e.UserState);
            }
            else
            {
                // Any other percentage, including 0 or values above 100, is taken as the running
                // file count.
                Program.MainForm.SetFileCount(e.ProgressPercentage); // FileCount
            }
        }

        /// <summary>
        /// Blocks until the process has finished in both modes and keeps Program.IsConverting set
        /// meanwhile. An exception from the process reaches the caller either directly (command
        /// line) or rethrown after the worker ends (GUI).
        /// </summary>
        public static void RunConversion(IConversionProcessRunner process)
        {
            Program.IsConverting = true;
            try
            {
                conversionProcess = process;
                if (Program.IsCommandLine) // Command line
                {
                    // Handlers are added to the supplied process on each call. On the console the
                    // pass name is printed with "..." and each file name on its own line, while
                    // count and maximum changes are ignored.
                    conversionProcess.PassStarted += pass => { Console.WriteLine(pass + "..."); };
                    conversionProcess.FileStarted += fileName => { Console.WriteLine(fileName); };
                    conversionProcess.FileCountChanged += fileCount => { };
                    conversionProcess.MaximumChanged += newMax => { };
                    conversionProcess.Run();
                }
                else
                {
                    // Each event becomes a ReportProgress call so the form is only touched from
                    // the UI thread; pass text gets ":" appended.
                    conversionProcess.PassStarted += pass => { backgroundWorker.ReportProgress(-1, pass + ":"); };
                    conversionProcess.FileStarted += fileName => { backgroundWorker.ReportProgress(-2, fileName); };
                    conversionProcess.FileCountChanged += fileCount => { backgroundWorker.ReportProgress(fileCount, null); };
                    conversionProcess.MaximumChanged += newMax => { backgroundWorker.ReportProgress(-1, newMax); };
                    // The form's progress display is started with the process's TotalCount before
                    // any event can be reported.
                    Program.MainForm.BeginProgress(conversionProcess.TotalCount);
                    backgroundWorker.RunWorkerAsync();
                    // The UI thread stays inside this call until the worker finishes. DoEvents
                    // lets queued ProgressChanged callbacks and other window messages run, and the
                    // 1 ms sleep keeps the loop from spinning at full CPU.
                    while (backgroundWorker.IsBusy)
                    {
                        Application.DoEvents();
                        Thread.Sleep(1);
                    }
                    // ExceptionDispatchInfo rethrows the worker's exception with its original
                    // stack trace, so the GUI path fails the same way the console path does.
                    if (conversionError != null)
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(conversionError).Throw();
                }
            }
            finally
            {
                // Runs even when the process throws, so the converting flag is always cleared and,
                // in GUI mode, the progress display is closed.
                Program.IsConverting = false;
                if (!Program.IsCommandLine) // Not command line
                    Program.MainForm.EndProgress();
            }
        }

        /// <summary>
        /// Gathers the output files under folderPath and shows their remaining conversion messages
        /// in a modal dialog, or a notice when none remain. C++ output is searched as .h and .cpp
        /// files, and other targets by App.ToExtension.
        /// </summary>
        public static void ShowConversionMessages(string folderPath)
        {
            if (Directory.Exists(folderPath))
            {
                try
                {
                    // Paired with EndModalOperation in the finally block, which also runs on both
                    // early returns below.
                    Program.BeginModalOperation();
                    List<string> items = new List<string>();
                    if (App.IsToCpp)
                    {
                        FileSearch.AddFiles(folderPath, "*.h", items);
                        FileSearch.AddFiles(folderPath, "*.cpp", items);
                    }
                    else
                    {
                        FileSearch.AddFiles(folderPath, "*" + App.ToExtension, items);
                    }

                    // The constructor reports through noRemainingMessages whether there is
                    // anything to show; the using block disposes the dialog whether or not it was
                    // displayed.
                    using (ConversionMessagesDialog conversionMessagesDialog = new ConversionMessagesDialog(items, out bool noRemainingMessages))
                    {
                        if (noRemainingMessages)
                        {
                            MessageBoxes.Show(Program.MainForm, "There are no remaining conversion messages for this item.");
                            return;
                        }

                        conversionMessagesDialog.ShowDialog(Program.MainForm);
                        return;
                    }
                }
                finally
                {
                    Program.EndModalOperation();
                }
            }
            // Reached only when the folder does not exist, because every path through the try
            // block returns.
            MessageBoxes.Show("The path " + folderPath + " was not found.");
        }

        // Handles the call for both command line and ConvertDialog
        public static void Convert(string fromPath, string toPath)
        {
            // For VB/C# conversions a single file is only checked against an existing output file.
            // A directory is validated through GetInputAndOutputFiles, which shows a message for a
            // missing folder or a folder without source files.
            if (App.IsVBToCSharp || App.IsCSharpToVB)
            {
                if (File.Exists(fromPath))
                {
                    string fromFile = fromPath;
                    if (File.Exists(fromFile))
                    {
                        string toFile = toPath;
                        if (!File.Exists(toFile))
                        {
                            MessageBoxes.Show(Program.MainForm, "The file " + toFile + " was not found.");
                        }
                    }
                    else
                    {
                        MessageBoxes.Show(Program.MainForm, "The file " + fromFile + " was not found.");
                    }
                }
                else if (Directory.Exists(fromPath))
                {
                    GetInputAndOutputFiles(fromPath, toPath, out _, out _);
                }
            }
            else if (App.IsToPython)
            {
                if (File.Exists(fromPath))
                {
                    string fromFile = fromPath;
                    if (File.Exists(fromFile))
                    {
                        // For a single file, its folder is the working directory for locating
                        // projects, and toPath must be an existing output folder.
                        string workingDirectory = Path.GetDirectoryName(fromFile);

                        string solutionDir = toPath;
                        if (Directory.Exists(solutionDir))
                        {
                            // If no project files are found, nothing further happens. If any found
                            // project is unsupported, an error is shown and no dialog opens.
                            ProjectReader.Instance.GetProjectFilePaths(workingDirectory, fromFile, out var projectFilePaths, out var containsUnsupportedProjects);
                            if (projectFilePaths.Count > 0)
                            {
                                if (containsUnsupportedProjects)
                                {
                                    MessageBoxes.ShowError(ErrorMessages.UnsupportedProjectType);
                                    return;
                                }

                                // Existing output files in the target folder are handed to the
                                // picker together with the project paths.
                                GetOutputFiles(solutionDir, out var allOutputFilePaths);

                                using (var projectPickerDialog = new ProjectPickerDialog(projectFilePaths, allOutputFilePaths, solutionDir))
                                {
                                    projectPickerDialog.ShowDialog(Program.MainForm);
                                }
                            }
                        }
                        else
                        {
                            MessageBoxes.Show(Program.MainForm, "The path " + solutionDir + " was not found.");
                        }
                    }
                    else
                    {
                        MessageBoxes.Show(Program.MainForm, "The file " + fromFile + " was not found.");
                    }
                }
                else
                {
                    // A fromPath that is not a file is treated as a source folder. The picker
                    // opens only when at least one source file was found, so a missing or empty
                    // folder ends with the message from GetInputAndOutputFiles.
                    GetInputAndOutputFiles(fromPath, toPath, out var originalDirPaths, out var allPythonDirPaths);
                    if (originalDirPaths.Count > 0)
                    {
                        using (var projectPickerDialog = new ProjectPickerDialog(originalDirPaths, allPythonDirPaths, toPath))
                        {
                            projectPickerDialog.ShowDialog(Program.MainForm);
                        }
                    }
                }
            }
            else
            {
                // Other modes validate the folders the same way, reporting a missing folder or
                // missing source files by message box.
                GetInputAndOutputFiles(fromPath, toPath, out _, out _);
            }
        }

        /// <summary>
        /// Both lists are created first, so a missing folder or an empty source folder yields empty
        /// lists plus one message box rather than null.
        /// </summary>
        private static void GetInputAndOutputFiles(string fromFolder, string toFolder, out List<string> inputFiles, out List<string> outputFiles)
        {
            inputFiles = new List<string>();
            outputFiles = new List<string>();

            if (Directory.Exists(fromFolder))
            {
                if (Directory.Exists(toFolder))
                {
                    FileSearch.AddFiles(fromFolder, "*" + App.FromExtension, inputFiles);
                    if (inputFiles.Count > 0)
                    {
                        if (App.IsVBToCSharp || App.IsCSharpToVB || App.IsJavaToCSharp || App.IsJavaToVB)
                        {
                            for (int i = 0; i < inputFiles.Count; ++i)
                            {
                                // For these language pairs each input gets one output path at the
                                // same index: ReplaceStart is given fromFolder and toFolder to
                                // relocate the path, then the source extension is replaced.
                                // Example: with FromExtension ".vb" and ToExtension ".cs", a path
                                // ending "Form1.vb" loses its last 3 characters and ends
                                // "Form1.cs".
                                string toFile = StringUtilities.ReplaceStart(inputFiles[i], fromFolder, toFolder, false, true, true);
                                toFile = toFile.Substring(0, toFile.Length - App.FromExtension.Length) + App.ToExtension;
                                outputFiles.Add(toFile);
                            }
                        }
                        else if (App.IsToCpp)
                        {
                            // C++ output is not derived from the inputs one by one. The header,
                            // source and module files already under toFolder are listed, so the
                            // two lists can differ in length.
                            string[] fileExtensions = new string[] { "*.h", "*.cpp", "*.ixx" };
                            foreach (string fileExtensionOutput in fileExtensions)
                            {
                                FileSearch.AddFiles(toFolder, fileExtensionOutput, outputFiles);
                            }
                        }
                        else
                        {
                            // Other targets likewise list the files with App.ToExtension that
                            // already exist under toFolder.
                            FileSearch.AddFiles(toFolder, "*" + App.ToExtension, outputFiles);
                        }
                    }
                    else
                    {
                        MessageBoxes.Show(Program.MainForm, "The path " + fromFolder + " did not contain any original source code files.");
                    }
                }
                else
                {
                    MessageBoxes.Show(Program.MainForm, "The path " + toFolder + " was not found.");
                }
            }
            else
            {
                MessageBoxes.Show(Program.MainForm, "The path " + fromFolder + " was not found.");
            }
        }

        /// <summary>
        /// Output-only counterpart of the search above, used when the input is a single file; a
        /// missing folder gives an empty list and a message.
        /// </summary>
        private static void GetOutputFiles(string folder, out List<string> outputFiles)
        {
            outputFiles = new List<string>();
            if (Directory.Exists(folder))
            {
                if (App.IsToCpp)
                {
                    string[] fileExtensions = new string[] { "*.h", "*.cpp", "*.ixx" };
                    foreach (string fileExtension in fileExtensions)
                    {
                        FileSearch.AddFiles(folder, fileExtension, outputFiles);
                    }
                }
                else
                {
                    FileSearch.AddFiles(folder, "*" + App.ToExtension, outputFiles);
                }
            }
            else
            {
                MessageBoxes.Show(Program.MainForm, "The path " + folder + " was not found.");
            }
        }
    }
}
