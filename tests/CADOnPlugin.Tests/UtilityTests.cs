/*
 * Covers plug-in helpers: adding the plug-in folder to the host's trusted paths, the registry date
 * round trip, the object selection dialog and the exclusion file it writes, and the trash list
 * emptied at unload. The dialog tests share CloseAndReadExclusions, which seeds the exclusion
 * file, closes the dialog from a timer after changing its tree, and returns the file's lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using BraveLix;
using Xunit;

namespace CADOnPlugin.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void PluginFolderJoinsTrustedPathsOnce()
        {
            using (HostSession session = new HostSession())
            {
                string folder = Path.GetDirectoryName(typeof(PluginExtension).Assembly.Location);
                Assert.Equal(string.Empty, Application.GetSystemVariable("TRUSTEDPATHS"));

                HostSession.Extension.AddAssemblyPathToTrusted();
                // Calling twice leaves one entry, and each entry ends with ";": a folder "/x/bin"
                // gives "/x/bin;".
                HostSession.Extension.AddAssemblyPathToTrusted();
                Assert.Equal(folder + ";", Application.GetSystemVariable("TRUSTEDPATHS"));

                Application.SetSystemVariable("TRUSTEDPATHS", "/opt/other");
                HostSession.Extension.AddAssemblyPathToTrusted();
                // An existing value with no trailing separator gets one before the folder is
                // added.
                Assert.Equal("/opt/other;" + folder + ";", Application.GetSystemVariable("TRUSTEDPATHS"));
            }
        }

        [Fact]
        public void RegistryDateReadsBackAsWritten()
        {
            // Milliseconds are set so that the round trip must keep sub-second precision.
            DateTime written = new DateTime(2016, 7, 22, 13, 45, 10, 123);
            RegistryOperations.WriteDateTimeToRegistry(written, "CADOnTestDate");

            DateTime read;
            Assert.True(RegistryOperations.ReadDateTimeFromRegistry("CADOnTestDate", out read));
            Assert.Equal(written, read);
        }

        /// <summary>A group with two objects and an icon, as Civil 3D would list them.</summary>
        class TestGroup : ObjectsForSelection
        {
            public TestGroup() : base("Points", new Guid("{11111111-2222-3333-4444-555555555555}"))
            {
                Icon = new System.Drawing.Bitmap(16, 16);
                // An excluded object is written as the group identifier, a semicolon and its
                // number, so 8 gives "...;8".
                AddObject(new ObjectForSelection(7, ID, "P7"));
                AddObject(new ObjectForSelection(8, ID, "P8"));
            }
        }

        /// <summary>Closes the dialog with the given button over the exclusions an earlier run left.</summary>
        static string[] CloseAndReadExclusions(Action<TreeNode> uncheck, Action show, DialogResult button = DialogResult.OK)
        {
            // Makes sure the d: path exists as a directory before the seed file is written into
            // it.
            Directory.CreateDirectory("d:");
            // The seed line shows whether the dialog rewrote the file; after Cancel it is still
            // there.
            File.WriteAllText("d:/2.txt", "earlier" + Environment.NewLine);
            // The closer is registered before show because ShowDialog blocks and the timer ticks
            // inside its message loop.
            HostSession.CloseWhenShown<ObjectsSelectionForm>(form =>
            {
                uncheck(form.Controls.OfType<TreeView>().Single().Nodes[0]);
                form.DialogResult = button;
            });
            show();
            return File.ReadAllLines("d:/2.txt");
        }

        [Fact]
        public void ObjectSelectionOpensWithTheGroupsAndWritesItsExclusions()
        {
            using (HostSession session = new HostSession())
            {
                string[] groups = null;
                // State images: 0 checked, 1 unchecked, 2 both. With no Civil 3D here the groups have no objects.
                string[] excluded = CloseAndReadExclusions(root =>
                {
                    groups = root.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                    root.StateImageIndex = 2;
                    root.Nodes[0].StateImageIndex = 1;
                }, ObjectsSelection.Select);

                Assert.Equal(new[] { "Aecc Points", "Corridors", "Surfaces" }, groups);
                // Only the unchecked first group is listed, by its identifier alone, since it
                // holds no objects.
                Assert.Equal(new[] { "9ec0f2a1-5f25-4662-9851-f5624f153daf" }, excluded);
            }
        }

        [Fact]
        public void ExclusionsNameAWholeUncheckedGroupOrTheUncheckedObjectsOfAMixedOne()
        {
            bool closingRaised = false;
            Action show = () =>
            {
                ObjectsSelectionForm form = new ObjectsSelectionForm();
                form.AddObjectsForSelection(new TestGroup());
                form.Closing += delegate { closingRaised = true; };
                form.ShowDialog();
            };
            int rootImage = -1, groupImage = -1;
            // Everything starts checked, so nothing is excluded; the captured image indices show
            // that the root and its group use different images.
            Assert.Empty(CloseAndReadExclusions(root => { rootImage = root.ImageIndex; groupImage = root.Nodes[0].ImageIndex; }, show));
            Assert.NotEqual(rootImage, groupImage);
            Assert.Equal(new[] { "11111111-2222-3333-4444-555555555555" },
                         CloseAndReadExclusions(root => { root.StateImageIndex = 1; root.Nodes[0].StateImageIndex = 1; }, show));
            // In a mixed group only the unchecked object is written, here 8 after the group
            // identifier.
            Assert.Equal(new[] { "11111111-2222-3333-4444-555555555555;8" },
                         CloseAndReadExclusions(root => { root.StateImageIndex = 2; root.Nodes[0].StateImageIndex = 2; root.Nodes[0].Nodes[1].StateImageIndex = 1; }, show));
            Assert.True(closingRaised);
            // Cancel leaves the file as it was seeded.
            Assert.Equal(new[] { "earlier" }, CloseAndReadExclusions(root => root.StateImageIndex = 1, show, DialogResult.Cancel));
        }

        [Fact]
        public void TrashDeletesQueuedFilesAtUnloadAndSkipsMissingOnes()
        {
            string list = Path.Combine(HostSession.UserProfile, "CADOnTrash.txt");
            using (HostSession session = new HostSession())
            {
                // Loading alone queues a key file as the last line of the list, and that file
                // exists while the plug-in is loaded.
                string key = File.ReadAllLines(list).Last();
                Assert.True(File.Exists(key));

                // A path that does not exist is queued to check that unloading skips it instead of
                // failing.
                File.AppendAllText(list, Path.Combine(Path.GetTempPath(), "cadon-gone.tmp") + Environment.NewLine);
                string kept = Path.GetTempFileName();
                File.AppendAllText(list, kept + Environment.NewLine);

                // Unloading deletes each queued file that exists and then the list itself.
                session.Stop();
                Assert.False(File.Exists(key));
                Assert.False(File.Exists(kept));
                Assert.False(File.Exists(list));
            }
            // The next load queues only its own key.
            using (HostSession session = new HostSession())
                Assert.Single(File.ReadAllLines(list));
        }
    }
}
