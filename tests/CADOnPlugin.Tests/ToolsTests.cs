/*
 * Runs the tool commands against the host and checks the order of the project and command lines
 * they print: import through a temporary project, export with the configuration chosen by the
 * drawing units, the licence dialog, the progress window and the external tools process. Most
 * tests search the whole captured output with IndexOf, so a missing line yields -1 and breaks the
 * expected order.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BraveLix;
using Xunit;

namespace CADOnPlugin.Tests
{
    public class ToolsTests
    {
        /// <summary>
        /// Identifiers the host prints in its "Command &lt;id&gt; mode=..." lines; the tests find
        /// each step by them.
        /// </summary>
        const string ImportId = "{1B082FE0-EE41-4694-83F8-1DBB1DB7BA2A}.0";
        const string CreateDrawingId = "{DC283591-F00D-432a-98EC-82BBBB1CE2E1}.0";
        const string ExportDrawingId = "{41DE9D62-D3E5-4df8-AEF6-139C4400E6C3}.0";
        const string ExportToFileId = "{64F898BB-C459-4c6d-BCE3-0A650EA52099}.0";

        [Fact]
        public void ImportCreatesATempProjectImportsCreatesTheDrawingAndCloses()
        {
            using (HostSession session = new HostSession())
            {
                session.Run("SELVATRO_IMPORT");
                session.WaitFor(() => session.Output.Contains("CloseProject"));

                string output = session.Output;
                // GetTempPath ends with a separator, so "/tmp/" becomes "/tmp" before it is
                // compared with the project folder the plug-in reports.
                string tempFolder = Path.GetTempPath().TrimEnd('/');
                string create = output.Split('\n').First(l => l.StartsWith("CreateProject "));
                Assert.EndsWith(", " + tempFolder + ", , ", create.TrimEnd('\r'));
                // The project name is the first comma-separated field after the prefix:
                // "CreateProject abc, ..." gives "abc", whose .mjt file must exist in the temp
                // folder.
                string name = create.Substring("CreateProject ".Length).Split(',')[0];
                Assert.True(File.Exists(Path.Combine(tempFolder, name + ".mjt")));

                int import = output.IndexOf("Command " + ImportId + " mode=");
                int drawing = output.IndexOf("Command " + CreateDrawingId + " mode=Silent");
                int close = output.IndexOf("CloseProject");
                // The index of create cannot be -1 because create was taken from the output, so a
                // missing import, drawing or close line breaks the chain.
                Assert.True(output.IndexOf(create) < import && import < drawing && drawing < close, output);
                Assert.DoesNotContain("Exception", output);

                // The temporary project files are queued in this list in the user profile so that
                // they are deleted when the plug-in unloads.
                string[] trash = File.ReadAllLines(Path.Combine(HostSession.UserProfile, "CADOnTrash.txt"));
                Assert.Contains(Path.Combine(tempFolder, name + ".mjt"), trash);
                Assert.Contains(tempFolder + "\\" + name + ".options.jff", trash);
                Assert.Contains(tempFolder + "\\" + name + ".settings.jff", trash);
            }
        }

        [Fact]
        public void ExportProjectTakesTheConfigurationOfTheDrawingUnits()
        {
            using (HostSession session = new HostSession())
            {
                session.Run("SELVATRO_ENTERPRISE_LOGON");
                HostSession.Extension.EnterpriseServiceClient.BasicServiceControl.SetModuleAvailable(true);
                string configurations = Path.Combine(HostSession.Extension.ApplicationDirectory, @"Configurations\CADOnPlugin");

                // With INSUNITS 6 the test expects the meters configuration; INSUNITS 2 below
                // expects the US feet one.
                session.Run("INSUNITS 6");
                session.Run("SELVATRO_EXPORT_TO_MJF");
                session.WaitFor(() => session.Output.Contains("SC command result"));
                string output = session.Output;
                Assert.Contains(", AcadMeters, " + Path.Combine(configurations, "AcadMeters") + ".ttcfg", output);
                int export = output.IndexOf("Command " + ExportDrawingId + " mode=Silent");
                int toFile = output.IndexOf("Command " + ExportToFileId + " mode=,,,{063BDB45-D741-4CDD-B57E-BDA35FEAC7C3}");
                int close = output.IndexOf("CloseProject");
                // 0 < export also proves that the export line was found; the rest fixes the order
                // export, export to file, close, final result.
                Assert.True(0 < export && export < toFile && toFile < close && close < output.IndexOf("SC command result"), output);

                session.Run("INSUNITS 2");
                // Execute captures only what the command printed before pumping, which already
                // includes the configuration line; the rest of the run is awaited below.
                string feet = session.Execute("SELVATRO_EXPORT");
                Assert.Contains(", AcadUSFeet, " + Path.Combine(configurations, "AcadUSFeet") + ".ttcfg", feet);
                session.WaitFor(() => session.Output.Contains("Command " + ExportToFileId + " mode=" + Environment.NewLine));
                Assert.DoesNotContain("Exception", session.Output);
            }
        }

        [Fact]
        public void LicenseDialogCommandRunsTheLicenceDialog()
        {
            using (HostSession session = new HostSession())
            {
                PluginCommandImpl command = HostSession.Extension.GetPluginCommand(typeof(LicenseDialogCommand));
                // The command is not applicable with no parameter, yet the test expects
                // CallExecute below to run the dialog anyway.
                Assert.False(command.IsApplicable(null));

                command.CallExecute(string.Empty);

                Assert.Contains("Command {23073BA0-95F9-4967-BEF8-E06C51AC0DA9}.0 mode=", session.Output);
                Assert.False(HostSession.Extension.CurrentContext.HasCommandInAction());
            }
        }

        [Fact]
        public void ProgressWindowShowsStatusOrPercentAndClosesAtTheEnd()
        {
            using (HostSession session = new HostSession())
            {
                BraveLix.ProgressBar bar = HostSession.Extension.CurrentContext.ContextProgressBar;
                // The lambda looks the dialog up on every call because the dialog is created at
                // start and removed when it closes.
                Func<ProgressDialog> dialog = () => Application.OpenForms.OfType<ProgressDialog>().FirstOrDefault();

                bar.OnSessionStarted(null);
                Assert.Equal("0%", dialog().Text);
                bar.OnSessionProgress(40);
                Assert.Equal("40%", dialog().Text);
                // A status text replaces the percentage, and later progress keeps it: at 60 the
                // window still shows "Exporting".
                bar.OnSessionStatus("Exporting");
                bar.OnSessionProgress(60);
                Assert.Equal("Exporting", dialog().Text);
                bar.OnSessionProgress(100);
                Assert.Null(dialog());
                // Status and progress calls after the window has closed must not throw.
                bar.OnSessionStatus("Done");
                bar.OnSessionProgress(100);

                // A new start opens the window again, and OnSessionFinished closes it without
                // progress reaching 100.
                bar.OnSessionStarted(null);
                Assert.NotNull(dialog());
                bar.OnSessionFinished(0);
                Assert.Null(dialog());
            }
        }

        [Fact]
        public void MagnetToolsRunsFromItsRootAndTracksTheWorkingDrawing()
        {
            using (HostSession session = new HostSession())
            {
                PluginExtension extension = HostSession.Extension;
                CADOnToolsCommand command = (CADOnToolsCommand)extension.GetPluginCommand(typeof(CADOnToolsCommand));
                int changes = 0;
                command.CanExecuteChanged += delegate { changes++; };
                Assert.True(command.CanExecute(null));

                command.CallExecute(string.Empty);

                // The private field and its Process property are read by reflection, so renaming
                // either one breaks this test.
                object holder = typeof(CADOnToolsCommand).GetField("m_TTProcess", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(command);
                System.Diagnostics.Process process = (System.Diagnostics.Process)holder.GetType().GetProperty("Process").GetValue(holder);
                // The finally block kills the started process even when an assertion fails, so the
                // process does not outlive the test.
                try
                {
                    Assert.Equal(Path.Combine(extension.ApplicationDirectory, "MAGNETTools.exe"), process.StartInfo.FileName);
                    Assert.Equal(extension.ApplicationDirectory, process.StartInfo.WorkingDirectory);
                    Assert.False(command.CanExecute(null));
                    Assert.Equal(1, changes);

                    string name;
                    new CADOnToolsWorkingDocumentHolder().GetWorkingDocumentName(out name);
                    Assert.Equal("Drawing1.dwg", name);
                    string saved = Path.Combine(Path.GetTempPath(), "cadon-saved.dwg");
                    session.Run("SAVEAS " + saved);
                    new CADOnToolsWorkingDocumentHolder().GetWorkingDocumentName(out name);
                    Assert.Equal(saved, name);
                }
                finally
                {
                    process.Kill();
                }
                // The process exit is noticed later, so the test pumps until the command is
                // enabled again; that change is the second event.
                session.WaitFor(() => command.CanExecute(null));
                Assert.Equal(2, changes);
            }
        }
    }
}
