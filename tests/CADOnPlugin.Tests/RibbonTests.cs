/*
 * Checks that the ribbon loaded from the standalone menu file drops buttons that do not apply and
 * follows command state, and that each drawing keeps its own command context. Ribbon pumps before
 * printing, so refreshes posted by online changes, CanExecuteChanged or a drawing switch show up
 * in the next listing. The last test checks the exact text printed when a command is refused.
 */
using System;
using System.IO;
using BraveLix;
using Xunit;

namespace CADOnPlugin.Tests
{
    public class RibbonTests
    {
        [Fact]
        public void RibbonDropsNonApplicableButtonsAndFollowsCommandState()
        {
            using (HostSession session = new HostSession())
            {
                session.Run("CUILOAD CADOnStandalone.cui.txt");
                string ribbon = session.Ribbon();
                Assert.Contains("tab SELVATRO_MAGNET_STANDALONE", ribbon);
                Assert.DoesNotContain("MAGNET_TOOLS", ribbon);
                Assert.DoesNotContain("SELVATRO_LICENSE", ribbon);
                Assert.Contains("button SELVATRO_IMPORT enabled=True", ribbon);
                Assert.Contains("button SELVATRO_ENTERPRISE_UPLOAD enabled=False", ribbon);
                // The split button is disabled here because none of its buttons is enabled yet.
                Assert.Contains("split enabled=False", ribbon);

                // The service's own online change refreshes the ribbon.
                HostSession.Extension.EnterpriseServiceClient.BasicServiceControl.ShowLogonDialog(0);
                Assert.Contains("button SELVATRO_ENTERPRISE_LOGON enabled=True checked=True", session.Ribbon());

                // So does CanExecuteChanged: a split button is enabled while any of its buttons is.
                HostSession.Extension.EnterpriseServiceClient.BasicServiceControl.SetModuleAvailable(true);
                // Only the export-file command raises the event, yet the asserts below expect the
                // upload button to change as well.
                HostSession.Extension.GetPluginCommand(typeof(ExportFileCommand)).RaiseCanExecuteChanged();
                ribbon = session.Ribbon();
                Assert.Contains("split enabled=True", ribbon);
                Assert.Contains("button SELVATRO_EXPORT_TO_MJF enabled=True", ribbon);
                Assert.Contains("button SELVATRO_ENTERPRISE_UPLOAD enabled=True", ribbon);

                // A drawing change refreshes it as well.
                HostSession.Extension.EnterpriseServiceClient.BasicServiceControl.SetModuleAvailable(false);
                // The module is turned off before the switch, so the disabled buttons that follow
                // show a refresh caused by opening the drawing.
                session.Run("OPEN " + Path.Combine(Path.GetTempPath(), "second.dwg"));
                ribbon = session.Ribbon();
                Assert.Contains("split enabled=False", ribbon);
                Assert.Contains("button SELVATRO_ENTERPRISE_UPLOAD enabled=False", ribbon);
            }
        }

        [Fact]
        public void EachDrawingKeepsItsContextAndABusyDrawingRefusesASecondCommand()
        {
            string first = Path.Combine(Path.GetTempPath(), "first.dwg");
            string second = Path.Combine(Path.GetTempPath(), "second.dwg");
            using (HostSession session = new HostSession(first, second))
            {
                PluginExtension extension = HostSession.Extension;
                CommandContext firstContext = extension.CurrentContext;
                Assert.Equal(first, firstContext.DocumentPath);

                // Execute does not pump, so the import's posted work has not run and the first
                // drawing's context is still busy.
                session.Execute("SELVATRO_IMPORT");
                Assert.True(firstContext.HasCommandInAction());
                string refused = session.Execute("SELVATRO_IMPORT");
                Assert.Contains("Cannot execute command, when another command is running.", refused);
                Assert.DoesNotContain("CreateProject", refused);

                session.Execute("OPEN " + second);
                Assert.Equal(second, extension.CurrentContext.DocumentPath);
                // The second drawing has its own context, so the same command is accepted there
                // while the first is still busy.
                Assert.Contains("CreateProject", session.Execute("SELVATRO_IMPORT"));

                session.Execute("OPEN " + first);
                Assert.Same(firstContext, extension.CurrentContext);
                // WaitFor pumps until the first import's posted work completes and frees the
                // context.
                session.WaitFor(() => !firstContext.HasCommandInAction());

                string saved = Path.Combine(Path.GetTempPath(), "renamed.dwg");
                session.Execute("SAVEAS " + saved);
                // SAVEAS changes the path held by the existing context rather than creating a new
                // one; reopening under the new path finds that same context again.
                Assert.Equal(saved, firstContext.DocumentPath);
                session.Execute("OPEN " + second);
                session.Execute("OPEN " + saved);
                Assert.Same(firstContext, extension.CurrentContext);
            }
        }

        [Fact]
        public void RefusedCommandsSayWhy()
        {
            using (HostSession session = new HostSession())
            {
                // Nothing follows the colon here, and the line break printed with the message is
                // part of the expected text.
                Assert.Equal("Cannot execute command : " + Environment.NewLine, session.Execute("SELVATRO_ENTERPRISE_UPLOAD"));
                Assert.Equal("Command cannot be executed because current page is not applicable with user settings." + Environment.NewLine,
                             session.Execute("SELVATRO_LICENSE"));
                string magnetTools = session.Execute("MAGNET_TOOLS");
                Assert.StartsWith("MAGNET Tools is not available.", magnetTools);
                Assert.Contains("not applicable", magnetTools);
            }
        }
    }
}
