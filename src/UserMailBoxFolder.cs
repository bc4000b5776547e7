/*
 * Plain data holders: a tree node paired with its IMAP folder, an empty mailbox class, and
 * export-option rows whose ExportOption and ExportDesc properties the format list's columns
 * display.
 */
using System.Windows.Forms;

namespace FenriTra
{
 public delegate void UpdateControlDelegate(Control targetControl, string targetValue);

 public class UserMailBoxFolder
 {
  public TreeNode FolderNode;
  public string FolderName;
  public Aspose.Email.Clients.Imap.ImapFolderInfo folder;
 }

 public class UserMailBox
 {
 }

 public class ExportDataOption
 {
  public bool exportcheck { get; set; }
  public string ExportOption { get; set; }
  public string ExportDesc { get; set; }
 }
}
