/*
 * Drives the export wizard's form through xUnit tests. Each test passes a callback to Wizard.Run,
 * which uses the given handle to find controls by name, click buttons, connect to the IMAP account
 * and run exports. The tests check the start page, the folder tree built from the server, the
 * files written for each of the eight export options, failures reported when finishing, the trial
 * cap per folder, and the CPU label updating. One test also uses MailKit directly to create a
 * server folder and later delete it, so the wizard lists a folder that no longer exists.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MailKit;
using MailKit.Net.Imap;
using Xunit;

namespace FenriTra.Tests
{
    public class WizardTests
    {
        [Fact]
        public void StartsOnTheWelcomePageWithTheEightExportOptions()
        {
            Wizard.Run(wizard =>
            {
                Assert.True(wizard.OnPage("welcomePage"));
                Assert.False(wizard.OnPage("serverPage"));
                // The count matches the eight option indexes, 0 through 7, that the export theory
                // below passes in.
                Assert.Equal(8, wizard.Get<ListView>("exportOptionsList").Items.Count);
            });
        }

        [Fact]
        public void WithNoLicenceTheTitleTurnsToTheTrialTitle()
        {
            // The title is only checked while messages are pumped, so the check waits for the
            // change instead of asserting once.
            Wizard.Run(wizard => wizard.PumpUntil(() => wizard.Form.Text == StringTable.Strings.Get(2494), 20));
        }

        [Fact]
        public void ConnectListsTheFoldersUnderTheAccountToTickAndRefresh()
        {
            Wizard.Run(wizard =>
            {
                // Connect returns null on success and a message on refusal, as the theory below
                // relies on.
                Assert.Null(wizard.Connect(Wizard.Account, "secret"));
                Assert.True(wizard.OnPage("folderPage"));
                TreeNode root = wizard.Get<TreeView>("folderTreeView").Nodes.Cast<TreeNode>().Single();
                Assert.Equal(Wizard.Account, root.Text);
                // The folder names are sorted before joining, so the result does not depend on the
                // order the server lists them.
                Assert.Equal("Bulk INBOX Work", string.Join(" ", root.Nodes.Cast<TreeNode>().Select(node => node.Text).OrderBy(text => text)));
                Assert.Equal("Projects", root.Nodes["Work"].Nodes.Cast<TreeNode>().Single().Text);

                wizard.Click("selectAllButton");
                Assert.All(wizard.Form.userMailBoxFolder, folder => Assert.True(folder.FolderNode.Checked));
                wizard.Click("deselectAllButton");
                Assert.All(wizard.Form.userMailBoxFolder, folder => Assert.False(folder.FolderNode.Checked));
                wizard.Click("refreshFoldersButton");
                // Four entries and still a single root show that a refresh replaces the list
                // rather than appending to it.
                Assert.Equal(4, wizard.Form.userMailBoxFolder.Count);
                Assert.Single(wizard.Get<TreeView>("folderTreeView").Nodes);
            });
        }

        [Theory]
        [InlineData("tester", "secret")]
        [InlineData(Wizard.Account, "wrong")]
        public void ARefusedConnectShowsAMessageAndListsNothing(string account, string password)
        {
            Wizard.Run(wizard =>
            {
                Assert.NotNull(wizard.Connect(account, password));
                Assert.True(wizard.OnPage("loginPage"));
                Assert.Empty(wizard.Get<TreeView>("folderTreeView").Nodes);
            });
        }

        [Theory]
        [InlineData(0, "tester@example.com.pst", @"\A\\Work\\Projects\n[\s\S]*Subject: Project plan[\s\S]*\n\\Inbox\n[\s\S]*Subject: Welcome")]
        [InlineData(1, "Inbox/0.eml Inbox/1.eml Work/Projects/0.eml", @"(?m)^Subject: ")]
        [InlineData(2, "Inbox/0.msg Inbox/1.msg Work/Projects/0.msg", "\\A\u00D0\u00CF\u0011\u00E0")]
        [InlineData(3, "Inbox/0.emlx Inbox/1.emlx Work/Projects/0.emlx", @"\A\d+\n[\s\S]*Subject: [\s\S]*</plist>\n\z")]
        [InlineData(4, "Inbox/0.html Inbox/1.html Work/Projects/0.html", @"\A<html>[\s\S]*<b>Subject:</b>")]
        [InlineData(5, "Inbox/0.mht Inbox/1.mht Work/Projects/0.mht", @"(?m)^Content-Type: multipart/related")]
        [InlineData(6, "Inbox/0.pdf Inbox/1.pdf Work/Projects/0.pdf", @"\A%PDF-")]
        [InlineData(7, "Inbox/.mbox Work/Projects/Projects.mbox", @"\AFrom sender@example\.com ")]
        public void ExportWritesTheTickedFoldersInEachFormat(int option, string files, string content)
        {
            Wizard.Run(wizard =>
            {
                // StartExport ticks the named folders and returns the output directory, and Finish
                // returns null when nothing failed.
                string output = wizard.StartExport(option, "INBOX", "Projects");
                Assert.Null(wizard.Finish());
                string[] written = Directory.GetFiles(output, "*", SearchOption.AllDirectories).OrderBy(path => path).ToArray();
                Assert.Equal(files, string.Join(" ", written.Select(path => path.Substring(output.Length + 1))));
                // Code page 28591 maps each byte to one character, so the binary headers of the
                // msg and PDF files can be matched as text.
                Assert.All(written, path => Assert.Matches(content, File.ReadAllText(path, Encoding.GetEncoding(28591))));
            });
        }

        [Fact]
        public void AFolderThatCannotBeListedAndAMessageThatCannotBeSavedAreReportedAtTheEnd()
        {
            using (ImapClient client = new ImapClient())
            {
                client.Connect("localhost", 993, true);
                client.Authenticate(Wizard.Account, "secret");
                // The folder is created before the wizard connects so that it shows up in the
                // wizard's list.
                IMailFolder gone = client.GetFolder(client.PersonalNamespaces[0]).Create("Gone", true);
                Wizard.Run(wizard =>
                {
                    Assert.Null(wizard.Connect(Wizard.Account, "secret"));
                    // Deleting the folder after the list is built makes that folder fail during
                    // the export.
                    gone.Delete();
                    string output = Wizard.NewFolder();
                    // A directory at the path of the first Inbox message blocks that file.
                    // Together with the deleted folder, this gives the two failures expected
                    // below.
                    Directory.CreateDirectory(Path.Combine(output, "Inbox", "0.eml"));
                    wizard.Export(1, output, "Gone", "INBOX");
                    Assert.StartsWith("Folders or messages not saved: 2.", wizard.Finish());
                    // The second Inbox message must still be written, so one failed message does
                    // not stop the rest of the folder.
                    Assert.True(File.Exists(Path.Combine(output, "Inbox", "1.eml")));
                });
            }
        }

        [Fact]
        public void InTrialModeAtMost31MessagesAFolderAreWritten()
        {
            Wizard.Run(wizard =>
            {
                string output = wizard.StartExport(1, "Bulk");
                Assert.Null(wizard.Finish());
                Assert.Equal(31, Directory.GetFiles(Path.Combine(output, "Bulk")).Length);
            });
        }

        [Fact]
        public void DuringAnExportTheCpuDisplayUpdates()
        {
            Wizard.Run(wizard =>
            {
                Label cpuLabel = wizard.Get<Label>("cpuLabel");
                // The designer text is kept so the wait below needs a real update, not just a
                // starting text that might already match.
                string designerText = cpuLabel.Text;
                wizard.StartExport(1, "Bulk");
                wizard.PumpUntil(() => cpuLabel.Text != designerText && cpuLabel.Text.EndsWith(StringTable.Strings.Get(1820)), 20);
                // Finish lets the export run to completion after the label has updated.
                Assert.Null(wizard.Finish());
            });
        }
    }
}
