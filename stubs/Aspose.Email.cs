// Stand-in for Aspose.Email (a paid library that no registry serves here): only the members
// Form1 calls. IMAP goes to MailKit, message conversion to MimeKit and MsgKit. No served package
// writes Outlook PST, so the .pst file is plain text: per added message, a line naming its folder
// path, then the message's MIME text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using MailKit;
using MailKit.Search;
using MailKit.Security;
using MimeKit;

namespace Aspose.Email.Clients
{
    public enum SecurityOptions { Auto, SSLImplicit }
}

namespace Aspose.Email.Clients.Imap
{
    public class ImapClient
    {
        private readonly MailKit.Net.Imap.ImapClient client = new MailKit.Net.Imap.ImapClient();
        private IMailFolder listedFolder;

        public string Host { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public SecurityOptions SecurityOptions { get; set; }

        /// <summary>Connects and logs in on first use; the certificate check is ServicePointManager's.</summary>
        private MailKit.Net.Imap.ImapClient Session()
        {
            if (!client.IsConnected)
            {
                client.ServerCertificateValidationCallback = ServicePointManager.ServerCertificateValidationCallback;
                client.Connect(Host, Port, SecurityOptions == SecurityOptions.SSLImplicit ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.Auto);
            }
            if (!client.IsAuthenticated)
            {
                client.Authenticate(Username, Password);
            }
            return client;
        }

        /// <summary>The empty name is the root of the personal namespace.</summary>
        private IMailFolder Folder(string name)
        {
            return name == "" ? Session().GetFolder(client.PersonalNamespaces[0]) : Session().GetFolder(name);
        }

        public ImapFolderInfo GetFolderInfo(string name)
        {
            return new ImapFolderInfo(Folder(name));
        }

        public ImapFolderInfoCollection ListFolders(string name)
        {
            ImapFolderInfoCollection infos = new ImapFolderInfoCollection();
            infos.AddRange(Folder(name).GetSubfolders(false).Select(folder => new ImapFolderInfo(folder)));
            return infos;
        }

        /// <summary>Opens the folder; FetchMessage then reads from it.</summary>
        public ImapMessageInfoCollection ListMessages(string name)
        {
            listedFolder = Folder(name);
            listedFolder.Open(FolderAccess.ReadOnly);
            ImapMessageInfoCollection infos = new ImapMessageInfoCollection();
            infos.AddRange(listedFolder.Search(SearchQuery.All).Select(uid => new ImapMessageInfo { UniqueId = uid }));
            return infos;
        }

        public MailMessage FetchMessage(UniqueId uniqueId)
        {
            return new MailMessage(listedFolder.GetMessage(uniqueId));
        }
    }

    public class ImapFolderInfo
    {
        internal ImapFolderInfo(IMailFolder folder)
        {
            Name = folder.FullName;
            HasChildren = (folder.Attributes & FolderAttributes.HasChildren) != 0;
        }

        public string Name { get; private set; }
        public bool HasChildren { get; private set; }
    }

    public class ImapFolderInfoCollection : List<ImapFolderInfo> { }

    public class ImapMessageInfo
    {
        public UniqueId UniqueId { get; internal set; }
    }

    public class ImapMessageInfoCollection : List<ImapMessageInfo> { }
}

namespace Aspose.Email
{
    public class MailMessage
    {
        internal MailMessage(MimeMessage mime)
        {
            Mime = mime;
        }

        internal MimeMessage Mime { get; private set; }
    }

    public enum MailMessageSaveType { EmlxFormat, HtmlFormat, MHtmlFormat }

    public class SaveOptions
    {
        internal readonly string Format;

        private SaveOptions(string format)
        {
            Format = format;
        }

        public static readonly SaveOptions DefaultEml = new SaveOptions("eml");
        public static readonly SaveOptions DefaultMsg = new SaveOptions("msg");

        public static SaveOptions CreateSaveOptions(MailMessageSaveType type)
        {
            return new SaveOptions(type.ToString());
        }
    }
}

namespace Aspose.Email.Mapi
{
    public class MapiMessage
    {
        private MapiMessage(MimeMessage mime)
        {
            Mime = mime;
        }

        internal MimeMessage Mime { get; private set; }

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            return new MapiMessage(message.Mime);
        }

        public string Subject
        {
            get { return Mime.Subject; }
        }

        /// <summary>Taken from the content type of the message body.</summary>
        public string MessageClass
        {
            get
            {
                ContentType type = Mime.Body == null ? new ContentType("text", "plain") : Mime.Body.ContentType;
                if (type.IsMimeType("text", "calendar"))
                    return "IPM.Appointment";
                return type.MediaSubtype.ToLowerInvariant().Contains("vcard") ? "IPM.Contact" : "IPM.Note";
            }
        }

        public void Save(string path, SaveOptions options)
        {
            using (FileStream file = File.Create(path))
            {
                switch (options.Format)
                {
                    case "msg":
                        MsgKit.Converter.ConvertEmlToMsg(MimeText(), file);
                        break;
                    case "EmlxFormat":
                        // Byte count line, the MIME text, then an XML property list.
                        MemoryStream mimeText = MimeText();
                        Write(file, mimeText.Length + "\n");
                        mimeText.CopyTo(file);
                        Write(file, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\">\n<dict>\n\t<key>flags</key>\n\t<integer>0</integer>\n</dict>\n</plist>\n");
                        break;
                    case "HtmlFormat":
                        Write(file, HtmlPage());
                        break;
                    case "MHtmlFormat":
                        MimeMessage page = new MimeMessage();
                        page.From.AddRange(Mime.From);
                        page.To.AddRange(Mime.To);
                        page.Subject = Mime.Subject;
                        page.Date = Mime.Date;
                        page.Body = new Multipart("related") { new TextPart("html") { Text = HtmlPage() } };
                        page.WriteTo(file);
                        break;
                    default:
                        Mime.WriteTo(file);
                        break;
                }
            }
        }

        private MemoryStream MimeText()
        {
            MemoryStream mimeText = new MemoryStream();
            Mime.WriteTo(mimeText);
            mimeText.Position = 0;
            return mimeText;
        }

        /// <summary>The main headers, then the HTML body, or the text body as preformatted text.</summary>
        private string HtmlPage()
        {
            StringBuilder page = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(Mime.Subject) + "</title></head><body>\n");
            foreach (string header in new[] { "From", "To", "Cc", "Date", "Subject" })
            {
                if (Mime.Headers.Contains(header))
                    page.Append("<b>" + header + ":</b> " + WebUtility.HtmlEncode(Mime.Headers[header]) + "<br>\n");
            }
            page.Append("<hr>\n" + (Mime.HtmlBody ?? "<pre>" + WebUtility.HtmlEncode(Mime.TextBody) + "</pre>") + "\n</body></html>\n");
            return page.ToString();
        }

        private static void Write(Stream file, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            file.Write(bytes, 0, bytes.Length);
        }
    }
}

namespace Aspose.Email.Storage.Mbox
{
    /// <summary>Writes one mboxrd file: a From_ line per message, and "&gt;" before every
    /// line of the message that starts with any number of "&gt;" and "From ".</summary>
    public class MboxrdStorageWriter : IDisposable
    {
        private readonly FileStream file;

        public MboxrdStorageWriter(string path, bool create)
        {
            file = new FileStream(path, create ? FileMode.Create : FileMode.Append);
        }

        public void WriteMessage(MailMessage message)
        {
            FormatOptions options = FormatOptions.Default.Clone();
            options.NewLineFormat = NewLineFormat.Unix;
            MemoryStream mimeText = new MemoryStream();
            message.Mime.WriteTo(options, mimeText);
            Encoding latin1 = Encoding.GetEncoding(28591);
            string sender = message.Mime.From.Mailboxes.Select(mailbox => mailbox.Address).FirstOrDefault() ?? "MAILER-DAEMON";
            string text = "From " + sender + " " + message.Mime.Date.UtcDateTime.ToString("ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "\n"
                + Regex.Replace(latin1.GetString(mimeText.ToArray()), "^(>*From )", ">$1", RegexOptions.Multiline).TrimEnd('\n') + "\n\n";
            byte[] bytes = latin1.GetBytes(text);
            file.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            file.Dispose();
        }
    }
}

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion { Unicode }

    public class PersonalStorage : IDisposable
    {
        private readonly FileStream file;

        private PersonalStorage(string path)
        {
            file = File.Create(path);
            RootFolder = new FolderInfo(this, "");
        }

        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            // The version argument is ignored in this stub; in Aspose.Email it selects the PST
            // file format that gets written.
            return new PersonalStorage(path);
        }

        public FolderInfo RootFolder { get; private set; }

        internal void Add(string folderPath, MimeMessage message)
        {
            byte[] line = Encoding.UTF8.GetBytes(folderPath + "\n");
            file.Write(line, 0, line.Length);
            message.WriteTo(file);
            file.WriteByte((byte)'\n');
        }

        public void Dispose()
        {
            file.Dispose();
        }
    }

    public class FolderInfo
    {
        private readonly PersonalStorage store;
        private readonly string path;
        private readonly Dictionary<string, FolderInfo> subFolders = new Dictionary<string, FolderInfo>();

        internal FolderInfo(PersonalStorage store, string path)
        {
            this.store = store;
            this.path = path;
        }

        /// <summary>Null when there is no sub-folder of that name.</summary>
        public FolderInfo GetSubFolder(string name)
        {
            FolderInfo folder;
            subFolders.TryGetValue(name, out folder);
            return folder;
        }

        /// <summary>
        /// containerClass is ignored in this stub; in Aspose.Email it sets the class of the new PST
        /// folder.
        /// </summary>
        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            FolderInfo folder = new FolderInfo(store, path + "\\" + name);
            subFolders.Add(name, folder);
            return folder;
        }

        public void AddMessage(Mapi.MapiMessage message)
        {
            store.Add(path, message.Mime);
        }
    }
}
