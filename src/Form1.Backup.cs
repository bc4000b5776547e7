/*
 * Copies the mail folders checked in the tree from the connected IMAP account into local files or
 * a single PST store, and also builds that tree from the server beforehand. LoadFolderTree walks
 * the server folders depth-first. For each folder it adds a tree node and appends a
 * UserMailBoxFolder to userMailBoxFolder, so the list follows the tree's pre-order. RunBackup
 * later reads that list, fetches each message of each checked folder and writes it in the format
 * named by ExportFormat, sending every control update to the form's thread. For PST output,
 * CreatePST opens the store before the folder loop, AddFolder sets the shared pstFolder for each
 * folder, and ReleaseStore runs once after the loop.
 */
using Aspose.Email.Storage.Pst;
using Aspose.Email;
using System;
using System.Windows.Forms;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Mapi;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Diagnostics;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Aspose.Email.Storage.Mbox;

namespace FenriTra
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Its signature matches BackgroundWorker.DoWork, so it runs off the UI thread. Each
        /// control update checks InvokeRequired and, when true, goes through Invoke, which waits
        /// until the UI thread has run the delegate. Folder-listing and per-message errors are
        /// collected in failures instead of ending the run, and they are summarised at the end.
        /// </summary>
        private void RunBackup(object sender, DoWorkEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
            {
                nextButton.Enabled = false;
                backButton.Enabled = false;
                // The two labels show the target path and the upper-cased format, e.g. ".pst" is
                // shown as ".PST".
                failedLabel.Text = OutputPath;
                formatLabel.Text = ExportFormat.ToUpper();
            }));
            }
            else
            {
                nextButton.Enabled = false;
                backButton.Enabled = false;
                failedLabel.Text = OutputPath;
                formatLabel.Text = ExportFormat.ToUpper();
            }

            // One PDF writer is made per run and reused for every message; its tempPath is set
            // before any message uses it.
            PDFCreator writePdf = new PDFCreator();
            writePdf.tempPath = Path.GetTempPath();
            // Cleared at the start so a stop from an earlier run does not end this one; it is
            // checked before each folder and again after each fetched message.
            cancelRequested = false;

            if (ExportFormat == ".pst")
            {
                // The store has to exist before the loop, because AddFolder below writes into it
                // and ReleaseStore closes it after the last folder.
                CreatePST(OutputPath, username);
            }

            var baseSaveFolder = OutputPath;
            // Holds the mbox writer for the folder being exported; in .mbox mode it is recreated
            // for each checked folder and disposed when that folder ends.
            MboxrdStorageWriter writer = null;
            // Each folder that cannot be listed and each message that cannot be saved; they are
            // reported when the run ends.
            List<string> failures = new List<string>();
            foreach (UserMailBoxFolder currentUserMailBoxFolder in userMailBoxFolder)
            {

                if (cancelRequested)
                {
                    break;
                }

                // Unchecked nodes are skipped entirely: no directory, no listing and no progress
                // update.
                if (currentUserMailBoxFolder.FolderNode.Checked)
                {
                    // FullPath joins the node texts from the root with the tree's separator. The
                    // steps below remove the account name, turn every slash into a backslash, drop
                    // the [IMAP] tag, rename INBOX to Inbox and strip leading dots. Example: with
                    // username "acct", the node path "acct\INBOX\Work" becomes "\Inbox\Work".
                    string folderPath = currentUserMailBoxFolder.FolderNode.FullPath;
                    folderPath = folderPath.Replace(username, "");
                    // Together with the next replacement, this leaves only backslashes whatever
                    // separators the name held, e.g. "a/b\c" ends as "a\b\c".
                    folderPath = folderPath.Replace("\\", "/");
                    folderPath = folderPath.Replace("/", "\\");
                    folderPath = folderPath.Replace("[IMAP]", "");
                    // Case-sensitive, and it matches INBOX anywhere in the text, not only as a
                    // whole segment.
                    folderPath = folderPath.Replace("INBOX", "Inbox");
                    // Only dots at the very start are removed: "..Archive" becomes "Archive", and
                    // dots further on stay.
                    Regex rgx = new Regex(@"^\.*");
                    folderPath = rgx.Replace(folderPath, "");
                    if (ExportFormat == ".pst")
                    {
                        // pstFolder is a shared field that the message loop writes into, so it has
                        // to be set before any message of this folder is added.
                        pstFolder = AddFolder(folderPath, "IPM.Note");
                    }
                    else if (ExportFormat == ".eml")
                    {
                        // Each file-based format starts again from OutputPath, so one folder's
                        // subpath never stacks on top of the previous folder's.
                        baseSaveFolder = OutputPath;
                        if (!string.IsNullOrEmpty(folderPath))
                        {
                            folderPath = folderPath.Replace("/", "\\");
                            folderPath = folderPath.Replace(@"\INBOX", "");
                            folderPath = folderPath.Replace(@"\_user", "");

                            // Splitting on backslash and skipping empty parts drops the leading
                            // separator: "\Inbox\Work" gives OutputPath\Inbox\Work, and an empty
                            // path leaves the files directly in OutputPath.
                            string[] folderPathNames = folderPath.Split('\\');
                            foreach (var folderPathName in folderPathNames)
                            {
                                if (!string.IsNullOrEmpty(folderPathName))
                                {
                                    baseSaveFolder = Path.Combine(baseSaveFolder, folderPathName);
                                }
                            }
                        }
                        // CreateDirectory also makes any missing parent directories; an exception
                        // from it is not caught in this method.
                        if (!Directory.Exists(baseSaveFolder))
                        {
                            Directory.CreateDirectory(baseSaveFolder);
                        }
                    }
                    else if (ExportFormat == ".msg")
                    {
                        // Same directory mapping as the .eml case, used here for .msg files.
                        baseSaveFolder = OutputPath;
                        if (!string.IsNullOrEmpty(folderPath))
                        {
                            folderPath = folderPath.Replace("/", "\\");
                            folderPath = folderPath.Replace(@"\INBOX", "");
                            folderPath = folderPath.Replace(@"\_user", "");
                            string[] folderPathNames = folderPath.Split('\\');
                            foreach (var folderPathName in folderPathNames)
                            {
                                if (!string.IsNullOrEmpty(folderPathName))
                                {
                                    baseSaveFolder = Path.Combine(baseSaveFolder, folderPathName);
                                }
                            }
                        }
                        if (!Directory.Exists(baseSaveFolder))
                        {
                            Directory.CreateDirectory(baseSaveFolder);
                        }

                    }
                    else if (ExportFormat == ".emlx")
                    {
                        // Same directory mapping again, for .emlx files.
                        baseSaveFolder = OutputPath;
                        if (!string.IsNullOrEmpty(folderPath))
                        {
                            folderPath = folderPath.Replace("/", "\\");
                            folderPath = folderPath.Replace(@"\INBOX", "");
                            folderPath = folderPath.Replace(@"\_user", "");
                            string[] folderPathNames = folderPath.Split('\\');
                            foreach (var folderPathName in folderPathNames)
                            {
                                if (!string.IsNullOrEmpty(folderPathName))
                                {
                                    baseSaveFolder = Path.Combine(baseSaveFolder, folderPathName);
                                }
                            }
                        }
                        if (!Directory.Exists(baseSaveFolder))
                        {
                            Directory.CreateDirectory(baseSaveFolder);
                        }
                    }
                    else if (ExportFormat == "OTHER_FORMAT")
                    {
                        baseSaveFolder = OutputPath;
                        if (!string.IsNullOrEmpty(folderPath))
                        {
                            folderPath = folderPath.Replace("/", "\\");
                            folderPath = folderPath.Replace(@"\INBOX", "");
                            folderPath = folderPath.Replace(@"\_user", "");
                            string[] folderPathNames = folderPath.Split('\\');
                            foreach (var folderPathName in folderPathNames)
                            {
                                if (!string.IsNullOrEmpty(folderPathName))
                                {
                                    baseSaveFolder = Path.Combine(baseSaveFolder, folderPathName);
                                }
                            }
                        }
                        if (!Directory.Exists(baseSaveFolder))
                        {
                            Directory.CreateDirectory(baseSaveFolder);
                        }
                    }
                    else if (ExportFormat == ".htm")
                    {
                        baseSaveFolder = OutputPath;
                        if (!string.IsNullOrEmpty(folderPath))
                        {
                            folderPath = folderPath.Replace("/", "\\");
                            folderPath = folderPath.Replace(@"\INBOX", "");
                            folderPath = folderPath.Replace(@"\_user", "");

                            string[] folderPathNames = folderPath.Split('\\');
                            foreach (var folderPathName in folderPathNames)
                            {
                                if (!string.IsNullOrEmpty(folderPathName))
                                {
                                    baseSaveFolder = Path.Combine(baseSaveFolder, folderPathName);
                                }
                            }
                        }
                        if (!Directory.Exists(baseSaveFolder))
                        {
                            Directory.CreateDirectory(baseSaveFolder);
                        }
                    }
                    else if (ExportFormat == ".mht")
                    {
                        baseSaveFolder = OutputPath;
                        if (!string.IsNullOrEmpty(folderPath))
                        {
                            folderPath = folderPath.Replace("/", "\\");
                            folderPath = folderPath.Replace(@"\INBOX", "");
                            folderPath = folderPath.Replace(@"\_user", "");

                            string[] folderPathNames = folderPath.Split('\\');
                            foreach (var folderPathName in folderPathNames)
                            {
                                if (!string.IsNullOrEmpty(folderPathName))
                                {
                                    baseSaveFolder = Path.Combine(baseSaveFolder, folderPathName);
                                }
                            }
                        }
                        if (!Directory.Exists(baseSaveFolder))
                        {
                            Directory.CreateDirectory(baseSaveFolder);
                        }

                    }
                    else if (ExportFormat == ".pdf")
                    {
                        baseSaveFolder = OutputPath;
                        if (!string.IsNullOrEmpty(folderPath))
                        {
                            folderPath = folderPath.Replace("/", "\\");
                            folderPath = folderPath.Replace(@"\INBOX", "");
                            folderPath = folderPath.Replace(@"\_user", "");

                            string[] folderPathNames = folderPath.Split('\\');
                            foreach (var folderPathName in folderPathNames)
                            {
                                if (!string.IsNullOrEmpty(folderPathName))
                                {
                                    baseSaveFolder = Path.Combine(baseSaveFolder, folderPathName);
                                }
                            }
                        }
                        if (!Directory.Exists(baseSaveFolder))
                        {
                            Directory.CreateDirectory(baseSaveFolder);
                        }
                    }
                    else if (ExportFormat == ".mbox")
                    {
                        // The mbox file is placed inside the folder's own mapped directory, which
                        // is built the same way as for the per-message formats.
                        baseSaveFolder = OutputPath;
                        if (!string.IsNullOrEmpty(folderPath))
                        {
                            folderPath = folderPath.Replace("/", "\\");
                            folderPath = folderPath.Replace(@"\INBOX", "");
                            folderPath = folderPath.Replace(@"\_user", "");

                            string[] folderPathNames = folderPath.Split('\\');
                            foreach (var folderPathName in folderPathNames)
                            {
                                if (!string.IsNullOrEmpty(folderPathName))
                                {
                                    baseSaveFolder = Path.Combine(baseSaveFolder, folderPathName);
                                }
                            }
                        }
                        if (!Directory.Exists(baseSaveFolder))
                        {
                            Directory.CreateDirectory(baseSaveFolder);
                        }

                        // The file name is the display name with the listed bracket tags, INBOX,
                        // _user and all slashes removed. For example, FolderName "Work" gives
                        // ...\Work\Work.mbox, and "INBOX" reduces to an empty name, so the file is
                        // called ".mbox".
                        var fName = currentUserMailBoxFolder.FolderName;
                        if (fName != null)
                        {
                            fName = fName.Replace("[Superprof]", "");
                            fName = fName.Replace("[Site]", "");
                            fName = fName.Replace(@"\INBOX", "");
                            fName = fName.Replace("/", "");
                            fName = fName.Replace("\\", "");
                            fName = fName.Replace("_user", "");
                            fName = fName.Replace("[IMAP]", "");
                            fName = fName.Replace("INBOX", "");
                            fName = fName.Replace("[Gmail]", "");
                            var filename = baseSaveFolder + @"\" + fName + @".mbox";
                            writer = new MboxrdStorageWriter(filename, true);
                        }
                    }

                    // Shows which folder is being listed before the server call is made.
                    if (messageLabel.InvokeRequired)
                    {
                        messageLabel.Invoke(new MethodInvoker(delegate
                       {
                           elapsedLabel.Text = folderPath;
                           messageLabel.Text = "Scanning " + folderPath;
                       }));
                    }
                    else
                    {
                        elapsedLabel.Text = folderPath;
                        messageLabel.Text = "Scanning " + folderPath;
                    }
                    ImapMessageInfoCollection messages = null;
                    try
                    {
                        // If listing fails, messages stays null and the folder is skipped, but the
                        // folder loop carries on.
                        messages = imapClient.ListMessages(currentUserMailBoxFolder.folder.Name);
                    }
                    catch (Exception ex)
                    {
                        failures.Add(folderPath + ": " + ex.Message);
                    }

                    if (messages != null)
                    {
                        // Maximum is one above the count, so the highest value set below, count
                        // minus one, always fits: 10 messages give Maximum 11 and values 0 to 9.
                        int totalItemfolder = messages.Count;
                        int i = 0;

                        if (messageLabel.InvokeRequired)
                        {
                            messageLabel.Invoke(new MethodInvoker(delegate
                            {
                                exportProgressBar.Maximum = totalItemfolder + 1;
                            }));
                        }
                        else
                        {
                            exportProgressBar.Maximum = totalItemfolder + 1;
                        }

                        foreach (ImapMessageInfo messageInfo in messages)
                        {
                            MailMessage msg;
                            MapiMessage message;
                            try
                            {
                                // Fetching by UniqueId pulls the full message.
                                // MapiMessage.FromMailMessage converts it for the save calls,
                                // while mbox output writes the fetched MailMessage itself. A
                                // failure in either step is recorded with the folder and index,
                                // and the message is skipped.
                                msg = imapClient.FetchMessage(messageInfo.UniqueId);
                                message = MapiMessage.FromMailMessage(msg);
                            }
                            catch (Exception ex)
                            {
                                // The run goes on, so the writer and the store are still released.
                                failures.Add(folderPath + @"\" + i.ToString() + ": " + ex.Message);
                                // i still advances after a failed fetch, so later file names keep
                                // their listing positions.
                                i = i + 1;
                                continue;
                            }

                            // The check comes after the fetch, so a stop drops the message just
                            // fetched. When ImportLimitMode equals the string-table entry read
                            // here, the folder ends once i reaches 31, so at most indexes 0 to 30
                            // are handled per folder.
                            if (cancelRequested || (ImportLimitMode == StringTable.Strings.Get(1730) && i > 30))
                            {
                                // For the limit, only this folder ends, and the next checked
                                // folder starts again at 0. For a stop, the outer loop ends at its
                                // next check; the mbox dispose and ReleaseStore below still run.
                                break;
                            }

                            // Stays empty for skipped item classes and for failed saves, so the
                            // progress line then shows a blank subject.
                            string subject = "";

                            // Appointments and contacts get no file and no failure entry, yet they
                            // still count in i and in the progress.
                            if (message.MessageClass != "IPM.Appointment" && message.MessageClass != "IPM.Contact")
                            {
                                try
                                {
                                    if (ExportFormat == ".pst")
                                    {
                                        pstFolder.AddMessage(message);
                                    }
                                    else if (ExportFormat == ".eml")
                                    {
                                        // Files are named by their position in the listing, so
                                        // each folder holds 0.eml, 1.eml and so on.
                                        message.Save(baseSaveFolder + @"\" + i.ToString() + ".eml", SaveOptions.DefaultEml);

                                    }
                                    else if (ExportFormat == ".emlx")
                                    {
                                        message.Save(baseSaveFolder + @"\" + i.ToString() + ".emlx", SaveOptions.CreateSaveOptions(MailMessageSaveType.EmlxFormat));

                                    }
                                    else if (ExportFormat == ".htm")
                                    {
                                        // The .htm choice writes files that end in .html.
                                        message.Save(baseSaveFolder + @"\" + i.ToString() + ".html", SaveOptions.CreateSaveOptions(MailMessageSaveType.HtmlFormat));

                                    }
                                    else if (ExportFormat == ".mht")
                                    {
                                        message.Save(baseSaveFolder + @"\" + i.ToString() + ".mht", SaveOptions.CreateSaveOptions(MailMessageSaveType.MHtmlFormat));
                                    }
                                    else if (ExportFormat == ".pdf")
                                    {
                                        // Hands the message to the per-run PDF writer under the
                                        // same position-based name.
                                        writePdf.CreatePDFFromHTMLFile(message, baseSaveFolder + @"\" + i.ToString() + ".pdf");
                                    }
                                    else if (ExportFormat == ".mbox")
                                    {
                                        // A write failure is logged by this inner catch, so it
                                        // does not also reach the outer catch and get counted
                                        // twice.
                                        try
                                        {
                                            if (writer != null)
                                            {
                                                writer.WriteMessage(msg);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            failures.Add(folderPath + @"\" + i.ToString() + ": " + ex.Message);
                                        }
                                    }
                                    else if (ExportFormat == ".msg")
                                    {
                                        message.Save(baseSaveFolder + @"\" + i.ToString() + ".msg", SaveOptions.DefaultMsg);
                                    }
                                    // Only reached after a successful save, so a save that throws
                                    // leaves subject empty.
                                    subject = message.Subject;
                                    message = null;
                                }
                                catch (Exception ex)
                                {
                                    failures.Add(folderPath + @"\" + i.ToString() + ": " + ex.Message);
                                }
                            }

                            // Invoke blocks until the UI thread runs the delegate, so the captured
                            // i and subject still hold this message's values when the label is
                            // built. Any error while setting the label or the bar is ignored.
                            if (messageLabel.InvokeRequired)
                            {
                                messageLabel.Invoke(new MethodInvoker(delegate
                            {
                                try
                                {
                                    // i is zero-based, so the first of 10 messages reads "Saving:
                                    // 0 of 10 - Subject: ..." followed by its subject.
                                    messageLabel.Text = "Saving: " + i.ToString() + " of " + totalItemfolder.ToString() + " - Subject: " + subject + ".";
                                    exportProgressBar.Value = i;
                                }
                                catch
                                {
                                }
                            }));

                            }
                            else
                            {
                                try
                                {
                                    messageLabel.Text = "Saving: " + i.ToString() + " of " + totalItemfolder.ToString() + " - Subject: " + subject + ".";
                                    exportProgressBar.Value = i;
                                }
                                catch
                                {
                                }
                            }
                            // Advanced for every message handled, including skipped classes and
                            // failed saves, which keeps file names aligned with listing positions.
                            i = i + 1;
                        }
                    }
                    // Disposing once the folder's messages are done, or after the loop breaks,
                    // finishes this folder's mbox file before the next folder creates its own
                    // writer. Errors from Dispose are ignored.
                    if (ExportFormat == ".mbox")
                    {
                        try
                        {
                            if (writer != null)
                            {
                                writer.Dispose();
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            if (ExportFormat == ".pst")
            {
                // Runs once after the folder loop, also after a stop, so the store is released
                // after its last AddMessage.
                ReleaseStore();
            }

            // Example: with three failures, the first being message 4 of the Inbox folder, it
            // reads "Folders or messages not saved: 3. The first: \Inbox\4: " followed by that
            // error's text.
            string report = failures.Count == 0 ? "All Folders are downloaded. " : "Folders or messages not saved: " + failures.Count + ". The first: " + failures[0];

            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
            {
                // Opens the output folder and moves the wizard on before showing the summary. The
                // message box appears only when something failed, and because Invoke waits, the
                // worker stays here until the box is closed.
                OpenOutputFolder();
                wizard.ClickNext();
                nextButton.Text = "Convert";
                messageLabel.Text = report;
                nextButton.Enabled = true;
                backButton.Enabled = false;
                if (failures.Count > 0)
                {
                    MessageBox.Show(report);
                }
            }));
            }
            else
            {
                OpenOutputFolder();
                wizard.ClickNext();
                nextButton.Text = "Convert";
                messageLabel.Text = report;
                nextButton.Enabled = true;
                backButton.Enabled = false;
                if (failures.Count > 0)
                {
                    MessageBox.Show(report);
                }
            }
        }

        /// <summary>
        /// Accepts the server certificate only when TLS reports no policy errors; any name mismatch
        /// or chain problem makes it return false and rejects the connection.
        /// </summary>
        private static bool ValidateServerCertificate(object sender, X509Certificate certificate,
           X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                var address = new System.Net.Mail.MailAddress(email);
                return address.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Exact, case-sensitive ordinal match against the fixed literal; a null text throws
        /// instead of returning false.
        /// </summary>
        private static bool IsMicrosoftEdge(string text)
        {
            return text.Equals(@"Microsoft Edge");
        }

        /// <summary>
        /// Builds the delegate once and keeps it in certificateCallback, so repeated calls install
        /// the same instance. ServicePointManager's callback is process-wide, so it applies to
        /// connections anywhere in the program that go through ServicePointManager.
        /// </summary>
        private void InstallCertificateCallback()
        {
            if (certificateCallback == null)
            {
                certificateCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
            }
            ServicePointManager.ServerCertificateValidationCallback = certificateCallback;
        }

        /// <summary>
        /// Recursive. For each child of folderInfo it adds a tree node under parentNode and a
        /// matching UserMailBoxFolder, then descends when the server reports children, so
        /// userMailBoxFolder ends in depth-first pre-order. userState is only passed down.
        /// </summary>
        private void LoadFolderTree(TreeNode parentNode, ImapFolderInfo folderInfo, object userState)
        {
            try
            {
                // A failure here drops this whole level and everything below it; the error is shown.
                ImapFolderInfoCollection infos = imapClient.ListFolders(folderInfo.Name);

                foreach (ImapFolderInfo childFolderInfo in infos)
                {

                    // A child that throws is skipped without any message; a node already added for
                    // it stays in the tree.
                    try
                    {
                        UserMailBoxFolder currentUserMailBoxFolder = new UserMailBoxFolder();
                        var name = childFolderInfo.Name;
                        // The display name is the last part after splitting on both '/' and '.'.
                        // "INBOX.Work" and "INBOX/Work" both give "Work", while a name with its
                        // own dot, such as "v1.2", gives "2". The full server name is kept in
                        // folder, and RunBackup lists messages by that name.
                        string[] nameParts = name.Split('/', '.');
                        if (nameParts.Count() > 1)
                        {
                            name = nameParts[nameParts.Count() - 1];
                        }

                        var iconIndex = GetFolderImageIndex(name, "Folder");
                        // The name serves as both node key and text, so siblings ending in the
                        // same last part get equal keys.
                        var node = parentNode.Nodes.Add(name, name, iconIndex, iconIndex);
                        currentUserMailBoxFolder.FolderNode = node;
                        currentUserMailBoxFolder.FolderName = name;
                        currentUserMailBoxFolder.folder = childFolderInfo;
                        userMailBoxFolder.Add(currentUserMailBoxFolder);
                        if (childFolderInfo.HasChildren)
                        {
                            // The status label shows the full server name of the folder whose
                            // children are being loaded next.
                            statusStripLabel.Text = "Getting Folder... " + childFolderInfo.Name;
                            LoadFolderTree(node, childFolderInfo, userState);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports the parent folder's server name together with the error.
                MessageBox.Show(folderInfo.Name + ": " + ex.Message);
            }
        }
    }
}
