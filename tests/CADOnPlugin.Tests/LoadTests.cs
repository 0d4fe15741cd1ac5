/*
 * Loads the plug-in in a HostSession and checks what loading registers, that unloading prints its
 * final line, and what the about box shows.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BraveLix;
using Xunit;

namespace CADOnPlugin.Tests
{
    public class LoadTests
    {
        [Fact]
        public void LoadRegistersEveryCommandRunsStandaloneAndUnloadsCleanly()
        {
            using (HostSession session = new HostSession())
            {
                PluginExtension extension = HostSession.Extension;
                // Subclasses with open generic parameters are skipped because they cannot be
                // instantiated as commands; adding or removing a concrete command type changes the
                // expected count of 12.
                var commandTypes = typeof(PluginExtension).Assembly.GetTypes()
                    .Where(t => t.IsSubclassOf(typeof(PluginCommandImpl)) && !t.ContainsGenericParameters);
                Assert.Equal(12, commandTypes.Count());
                Assert.All(commandTypes, t => Assert.NotNull(extension.GetPluginCommand(t)));
                Assert.True(extension.Standalone);
                Assert.Equal("Drawing1.dwg", extension.CurrentContext.DocumentPath);
                Assert.False(extension.Online);

                // Stopping inside the using block lets the test read what unloading printed;
                // Dispose then sees the stopped flag and does not stop again.
                session.Stop();
                Assert.DoesNotContain("Exception", session.Output);
                Assert.EndsWith("Fin" + Environment.NewLine, session.Output);
            }
        }

        [Fact]
        public void AboutBoxShowsTitleProductVersionCopyrightBuildDateAndDescription()
        {
            using (HostSession session = new HostSession())
            {
                string[] texts = null;
                string title = null;
                // The closer is registered before Run because Run pumps the message loop in which
                // the dialog appears; it acts on the first visible form of any type.
                HostSession.CloseWhenShown<Form>(form =>
                {
                    title = form.Text;
                    texts = form.Controls[0].Controls.Cast<Control>().Select(c => c.Text).ToArray();
                });
                session.Run("SELVATRO_ABOUT");

                Assert.Equal("About", title);
                Assert.Contains("MAGNET CAD-On", texts);
                Assert.Contains("Version: 4.0.1", texts);
                Assert.Contains("Copyright © Selvatro 2016", texts);
                Assert.Contains("Build Date: 2016-07-22 (243261)", texts);
                Assert.Contains("Selvatro civil and civil advanved plugins for AutoCAD", texts);
            }
        }
    }
}
