/*
 * Checks the enterprise commands end to end inside a HostSession: signing in, opening each service
 * dialog, exporting to the service and saving the current drawing into it. Results are read from
 * the captured console text with regular expressions and compared with the service client's
 * storage folder and the files on disk. Each test opens its own session in a using block, so the
 * host is stopped and standard output restored even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BraveLix;
using Xunit;

namespace CADOnPlugin.Tests
{
    public class EnterpriseTests
    {
        /// <summary>Signs in with the logon command and sets the subscription with the stand-in's test call.</summary>
        static void SignInWithSubscription(HostSession session)
        {
            // Logon comes first, and Run pumps the message loop so its posted work finishes; the
            // subscription flag is set only afterwards.
            session.Run("SELVATRO_ENTERPRISE_LOGON");
            HostSession.Extension.EnterpriseServiceClient.BasicServiceControl.SetModuleAvailable(true);
        }

        /// <summary>The file the service reported, checked to lie in a new folder of its storage.</summary>
        static string UploadedFile(HostSession session)
        {
            // The dot does not match a newline, so the capture stops at the line end but keeps the
            // carriage return of a Windows line ending, which TrimEnd removes.
            string uploaded = Regex.Match(session.Output, "Uploaded (.*)").Groups[1].Value.TrimEnd('\r');
            string storage = HostSession.Extension.EnterpriseServiceClient.BasicServiceControl.StorageFolder;
            // Two GetDirectoryName steps climb from the file to the storage folder, so
            // storage\abc\Saved.mjfzip passes, while a file placed directly in storage or two
            // levels down fails.
            Assert.Equal(storage, Path.GetDirectoryName(Path.GetDirectoryName(uploaded)));
            return uploaded;
        }

        [Fact]
        public void LogonSignsInAndChecksTheLogonButton()
        {
            using (HostSession session = new HostSession())
            {
                session.Run("CUILOAD CADOnStandalone.cui.txt");
                Assert.Contains("button SELVATRO_ENTERPRISE_LOGON enabled=True checked=False", session.Ribbon());

                session.Run("SELVATRO_ENTERPRISE_LOGON");

                Assert.True(HostSession.Extension.Online);
                Assert.Matches(@"ShowLogonDialog \d+: signed in to .*EnterpriseStorage", session.Output);
                Assert.Contains("button SELVATRO_ENTERPRISE_LOGON enabled=True checked=True", session.Ribbon());
            }
        }

        [Fact]
        public void ServiceDialogsAreCalledWithTheHiddenOwnerFormAndReturn()
        {
            using (HostSession session = new HostSession())
            {
                SignInWithSubscription(session);
                string[,] methods =
                {
                    { "OPTIONS", "ShowOptionsDialog" }, { "CHAT", "ShowCreateChatDialog" },
                    { "PROJECT_MANAGER", "ShowProjectManagerDialog" }, { "UPLOAD", "ShowUploadDialog" },
                    { "DOWNLOAD", "ShowDownloadDialog" }
                };
                for (int i = 0; i < methods.GetLength(0); i++)
                {
                    // Execute returns only the text this command printed, so an earlier dialog's
                    // line cannot satisfy the next match.
                    string output = session.Execute("SELVATRO_ENTERPRISE_" + methods[i, 0]);
                    // The number after the method name must be positive with no leading zero:
                    // "ShowUploadDialog 4711" passes and "ShowUploadDialog 0" fails.
                    Assert.Matches(new Regex(methods[i, 1] + @" [1-9]\d*", RegexOptions.IgnoreCase), output);
                }
                Assert.Empty(System.Windows.Forms.Application.OpenForms.OfType<EnterpriseAuxiliaryForm>());
                Assert.DoesNotContain("Exception", session.Output);
            }
        }

        [Fact]
        public void ExportToEnterpriseWritesThePrivateFolderAndCopiesItToTheService()
        {
            using (HostSession session = new HostSession())
            {
                SignInWithSubscription(session);
                session.Run("SAVEAS " + Path.Combine(Path.GetTempPath(), "Saved.dwg"));
                session.Run("SELVATRO_EXPORT_TO_ENTERPRISE_MJF");
                // The export finishes through posted work, so the test pumps until the final
                // result line appears instead of reading the output at once.
                session.WaitFor(() => session.Output.Contains("SC command result"));

                string output = session.Output;
                // The capture is the path between "mode=,1," and the braced identifier on the
                // export line; if it is empty, the next two asserts fail.
                string exported = Regex.Match(output, @"mode=,1,(.*),\{C7631B61-D10F-4C19-BFA3-C7CCA0FFB497\}").Groups[1].Value;
                Assert.EndsWith("\\Saved.mjfzip", exported);
                Assert.True(File.Exists(exported));
                Assert.Equal("Saved.mjfzip", Path.GetFileName(UploadedFile(session)));
                Assert.True(output.IndexOf("Uploaded") < output.IndexOf("CloseProject"), output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void CurrentDrawingIsSavedIntoTheServiceFolder()
        {
            using (HostSession session = new HostSession())
            {
                SignInWithSubscription(session);
                session.Run("SELVATRO_EXPORT_TO_ENTERPRISE_CURRENT_DRAWING");
                session.WaitFor(() => session.Output.Contains("Uploaded"));

                string uploaded = UploadedFile(session);
                Assert.Equal("Drawing1.dwg", Path.GetFileName(uploaded));
                Assert.StartsWith("AC1024", File.ReadAllText(uploaded));
            }
        }
    }
}
