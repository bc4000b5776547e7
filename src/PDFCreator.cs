using System.Diagnostics;
using System.IO;
using Aspose.Email;
using Aspose.Email.Mapi;

namespace FenriTra
{
 /// <summary>
 /// Saves the message as an HTML page under tempPath and converts it with wkhtmltopdf. The PDF is
 /// written under tempPath too and then moved, so the target path is resolved by this process.
 /// </summary>
 public class PDFCreator
 {
  public string tempPath;

  public void CreatePDFFromHTMLFile(MapiMessage message, string pdfPath)
  {
   string htmlPath = Path.Combine(tempPath, Path.GetRandomFileName() + ".html");
   string tempPdfPath = Path.ChangeExtension(htmlPath, ".pdf");
   message.Save(htmlPath, SaveOptions.CreateSaveOptions(MailMessageSaveType.HtmlFormat));
   try
   {
    ProcessStartInfo startInfo = new ProcessStartInfo("wkhtmltopdf", "-q \"" + htmlPath + "\" \"" + tempPdfPath + "\"");
    startInfo.UseShellExecute = false;
    using (Process converter = Process.Start(startInfo))
    {
     converter.WaitForExit();
    }
    File.Copy(tempPdfPath, pdfPath, true);
   }
   finally
   {
    File.Delete(htmlPath);
    File.Delete(tempPdfPath);
   }
  }
 }
}
