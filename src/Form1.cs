/*
 * A Windows Forms wizard that signs in to an IMAP mailbox over implicit SSL on port 993, shows its
 * folders as a checkable tree, and exports them in the format the user picks, with RunBackup doing
 * the export on a BackgroundWorker. While the export runs, a thread-pool timer samples CPU usage
 * every second. Worker and timer threads update labels and progress bars only through
 * controlUpdater, which marshals each call to the UI thread. On load, a licence check reads
 * product and licence data from the current user's registry, or downloads the product data on
 * first run. It verifies the licence's MD5 signature and sets ImportLimitMode and the window title
 * from the result. PST helpers create a store, add nested folders to it and dispose of it;
 * AddFolder needs CreatePST to have run first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using MRG.Controls.UI;
using System.Diagnostics;
using System.Management;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Win32;

namespace FenriTra
{
 public partial class Form1 : System.Windows.Forms.Form
 {
  private string pendingStatusMessage;
  private string OutputPath;
  /// <summary>
  /// Overwritten in exportButton_Click with the extension picked from the export options list.
  /// </summary>
  private string ExportFormat = StringTable.Strings.Get(1708);
  private string licenseFileName = StringTable.Strings.Get(1718);
  /// <summary>
  /// Starts with the same value that CheckActivationWorker sets when activation fails, so it keeps
  /// that value until the check proves the licence valid.
  /// </summary>
  private string ImportLimitMode = StringTable.Strings.Get(1730);
  /// <summary>
  /// Base64 text of DPAPI-protected licence XML, read from the registry value named by Get(98) in
  /// software_activation.
  /// </summary>
  private string storedLicenseData = "";
  /// <summary>
  /// Filled field by field from the decrypted licence XML in software_activation; its STATUS and
  /// signature decide activation.
  /// </summary>
  public Lisense license = new Lisense();
  /// <summary>
  /// Filled from the product XML; pd_version is appended to the window title whichever way
  /// activation goes.
  /// </summary>
  private Product productInfo = new Product();
  private string remoteLicenseFile = StringTable.Strings.Get(0);
  /// <summary>
  /// Subkey under HKEY_CURRENT_USER that software_activation reads and SaveLicenseToRegistry
  /// creates or writes.
  /// </summary>
  private string registryKeyPath = StringTable.Strings.Get(40);
  private string cachedSignature = "";
  private string lastUsedPath = "";
  private string statusMessage = "";
  public System.Collections.Generic.List<UserMailBoxFolder> userMailBoxFolder = new System.Collections.Generic.List<UserMailBoxFolder>();
  public System.Collections.Generic.List<UserMailBox> userMailBox = new System.Collections.Generic.List<UserMailBox>();
  private System.Collections.Generic.List<char> typedCharacters = new System.Collections.Generic.List<char>();
  private bool isLoading;
  private bool isBusy;
  public String usertype = string.Empty;
  private bool isConnected;
  private bool isLoggedIn;
  private bool isCancelRequested;
  private bool isPaused;
  private bool isExportComplete;
  private bool isFolderLoaded;
  private int progressPercent;
  public String username = string.Empty;
  public String exchange_version = string.Empty;
  public String domain_name = string.Empty;
  public String foldername = string.Empty;
  public String errormessage = string.Empty;
  public System.Collections.Generic.List<string> MailBoxList = new System.Collections.Generic.List<string>();
  private Aspose.Email.Clients.Imap.ImapClient imapClient = new Aspose.Email.Clients.Imap.ImapClient();
  private Microsoft.Exchange.WebServices.Data.ExchangeService exchangeService;
  private string selectedServerType = StringTable.Strings.Get(1742);
  private string exchangeUrl = StringTable.Strings.Get(1754);
  private string serverAddress = StringTable.Strings.Get(1796);
  private Aspose.Email.Clients.Imap.ImapFolderInfoCollection imapFolders;
  private string outputFolderPath = StringTable.Strings.Get(1806);
  private Aspose.Email.Clients.Imap.ImapFolderInfo rootImapFolder;
  /// <summary>
  /// Assigned in the constructor; UpdateCpuDisplay and UpdateControlCall call it, so it must exist
  /// before the CPU timer starts.
  /// </summary>
  private UpdateControlDelegate controlUpdater;
  /// <summary>
  /// Created in StartCpuTimer when an export starts; its callback runs on a thread-pool thread, not
  /// the UI thread.
  /// </summary>
  private System.Threading.Timer cpuTimer;
  private DateTime startTime;
  private TimeSpan elapsedTime;
  private double progressFraction;
  private int exportedCount;
  private int totalItemCount;
  private int processedItemCount;
  private int failedItemCount;
  private double averageSpeed;
  private bool isCancelled;
  private string outputFilePath = "";
  private string pstFilePath = "";
  private bool isPstCreated;
  private Aspose.Email.Storage.Pst.PersonalStorage personalStorage;
  private Aspose.Email.Storage.Pst.FolderInfo pstFolder;
  private System.ComponentModel.BackgroundWorker exportWorker;
  private AdvancedWizardControl.EventArguments.WizardEventArgs lastWizardEvent;
  private object selectedItem;
  private string exportLocation = "";
  private bool cancelRequested;
  /// <summary>
  /// Holds eight entries, added in OnFormLoad in the same order as the extension array in
  /// exportButton_Click.
  /// </summary>
  private System.Collections.Generic.List<ExportDataOption> exportOptions = new System.Collections.Generic.List<ExportDataOption>();

  private System.ComponentModel.IContainer components;
  private AdvancedWizardControl.WizardPages.AdvancedWizardPage welcomePage;
  private PictureBox logoPictureBox;
  private Panel headerPanel;
  private Panel footerPanel;
  private AdvancedWizardControl.Wizard.AdvancedWizard wizard;
  private Button nextButton;
  private Button backButton;
  private Panel buttonPanel;
  private Panel contentPanel;
  private PictureBox bannerPictureBox;
  private AdvancedWizardControl.WizardPages.AdvancedWizardPage loginPage;
  private AdvancedWizardControl.WizardPages.AdvancedWizardPage serverPage;
  private AdvancedWizardControl.WizardPages.AdvancedWizardPage folderPage;
  private AdvancedWizardControl.WizardPages.AdvancedWizardPage exportOptionsPage;
  private AdvancedWizardControl.WizardPages.AdvancedWizardPage progressPage;
  private Label cpuTitleLabel;
  private Label cpuLabel;
  private ProgressBar cpuProgressBar;
  private Label descriptionLabel;
  private ImageList folderImageList;
  private TreeView folderTreeView;
  private Label accountLabel;
  private Label serverLabel;
  private Button browseButton;
  private TextBox outputPathTextBox;
  private Label outputPathLabel;
  private Label exportProgressLabel;
  private ProgressBar exportProgressBar;
  private Label itemsLabel;
  private Label percentLabel;
  private Label exportedLabel;
  private Label failedLabel;
  private Label formatLabel;
  private Label elapsedLabel;
  private Label messageLabel;
  private Label currentItemLabel;
  private Label summaryLabel;
  private AdvancedWizardControl.WizardPages.AdvancedWizardPage finishPage;
  private Label finishLabel;
  private Label hintLabel;
  private GroupBox serverGroupBox;
  private TextBox serverTextBox;
  private Label portLabel;
  private Label versionLabel;
  private ComboBox versionComboBox;
  private TextBox domainTextBox;
  private Label domainLabel;
  private TextBox usernameTextBox;
  private TextBox passwordTextBox;
  private Label usernameLabel;
  private Label passwordLabel;
  private Button connectButton;
  private GroupBox credentialsGroupBox;
  private Label folderCountLabel;
  private Label selectedFolderLabel;
  private Label folderFilterLabel;
  private Label folderHintLabel;
  private Label folderStatusLabel;
  private GroupBox folderGroupBox;
  private Button refreshFoldersButton;
  private LoadingCircle loadingCircle;
  private Button selectAllButton;
  private Button deselectAllButton;
  private Button exportButton;
  private Button cancelButton;
  private Paravit.FastObjectListView exportOptionsList;
  private Paravit.OLVColumn optionColumn;
  private Paravit.OLVColumn descriptionColumn;
  private GroupBox optionsGroupBox;
  private GroupBox logGroupBox;
  private System.Windows.Forms.Panel logPanel;
  private System.Windows.Forms.PictureBox iconPictureBox;
  private StatusStrip statusStrip;
  private System.Windows.Forms.ToolStripStatusLabel statusStripLabel;
  private Panel separatorPanel;
  private bool connectingThreadActive;
  private System.Net.Security.RemoteCertificateValidationCallback certificateCallback;

  public bool connecting_thread
  {
   get { return connectingThreadActive; }
   set { connectingThreadActive = value; }
  }

  public Form1()
  {
   // Controls must exist before anything touches them, so InitializeComponent comes before the
   // delegate is built.
   InitializeComponent();
   controlUpdater = new UpdateControlDelegate(UpdateControlCall);
  }

  private void StartCpuTimer()
  {
   try
   {
    // A due time of 0 fires the first callback at once, then every 1000 ms; if construction
    // throws, the exception is swallowed and no CPU display runs.
    cpuTimer = new System.Threading.Timer(UpdateCpuDisplay, null, 0, 1000);
   }
   catch (Exception) { }
  }

  private void UpdateCpuDisplay(Object o)
  {
   int cpu_percentage = GetCpuUsage();

   // The progress bar gets the bare number, which UpdateControlCall parses back to an int; the
   // label gets the same number with a suffix appended.
   controlUpdater(cpuProgressBar, cpu_percentage.ToString());
   controlUpdater(cpuLabel, cpu_percentage.ToString() + StringTable.Strings.Get(1820));

  }

  public int GetCpuUsage()
  {
   using (PerformanceCounter PC = new PerformanceCounter(StringTable.Strings.Get(1826), StringTable.Strings.Get(1848), StringTable.Strings.Get(1884)))
   {
    // A calculated counter has no earlier sample on its first read, so this call only primes it;
    // the value after the one-second wait covers that interval.
    PC.NextValue();
    System.Threading.Thread.Sleep(1000);
    // The cast truncates, so a reading of 37.8 is shown as 37; the whole method blocks its calling
    // thread for about one second.
    int cpu_per = (int)PC.NextValue();

    return cpu_per;
   }
  }

  public void UpdateControlCall(Control targetControl, string targetValue)
  {
   // On a non-UI thread, the call re-enters this method through the delegate with Invoke, which
   // waits until the UI thread has run it; exceptions from Invoke are swallowed.
   if (targetControl.InvokeRequired)
   {
    try
    {
     targetControl.Invoke(controlUpdater, new object[] { targetControl, targetValue });
    }
    catch (Exception) { }
   }
   else
   {
    // The exact type is compared, so a control derived from Label or ProgressBar is not updated by
    // either branch.
    if (targetControl.GetType() == typeof(Label))
     targetControl.Text = targetValue;
    if (targetControl.GetType() == typeof(ProgressBar))
    {
     ProgressBar progressBar = (ProgressBar)targetControl;
     // A value outside Minimum..Maximum is ignored: with Maximum 100, "120" leaves the bar
     // unchanged; a non-numeric string makes Convert.ToInt32 throw.
     int progressValue = Convert.ToInt32(targetValue);
     if (progressValue >= progressBar.Minimum && progressValue <= progressBar.Maximum)
      progressBar.Value = progressValue;
    }
   }
  }

  private void OnFormLoad(object sender, System.EventArgs e)
  {
   this.Size = new System.Drawing.Size(742, 686);
   this.StartPosition = FormStartPosition.CenterScreen;
   // The licence check starts before the option list is built; its result arrives later on the UI
   // thread through Invoke.
   StartSoftwareCheck();
   backButton.Enabled = false;
   nextButton.Enabled = true;
   LoadServerTypes();
   // LoadServerTypes adds only selectedServerType, so FindString matches index 0.
   versionComboBox.SelectedIndex = versionComboBox.FindString(selectedServerType);

   ExportDataOption exportOption = new ExportDataOption();
   // Only the first option starts checked.
   exportOption.exportcheck = true;
   exportOption.ExportOption = StringTable.Strings.Get(1900);
   exportOption.ExportDesc = StringTable.Strings.Get(1910);
   exportOptions.Add(exportOption);

   exportOption = new ExportDataOption();
   exportOption.ExportOption = StringTable.Strings.Get(1956);
   exportOption.ExportDesc = StringTable.Strings.Get(1966);
   exportOptions.Add(exportOption);

   exportOption = new ExportDataOption();
   exportOption.ExportOption = StringTable.Strings.Get(2030);
   exportOption.ExportDesc = StringTable.Strings.Get(2042);
   exportOptions.Add(exportOption);

   exportOption = new ExportDataOption();
   exportOption.ExportOption = StringTable.Strings.Get(2098);
   exportOption.ExportDesc = StringTable.Strings.Get(2108);
   exportOptions.Add(exportOption);

   exportOption = new ExportDataOption();
   exportOption.ExportOption = StringTable.Strings.Get(2162);
   exportOption.ExportDesc = StringTable.Strings.Get(2174);
   exportOptions.Add(exportOption);

   exportOption = new ExportDataOption();
   exportOption.ExportOption = StringTable.Strings.Get(2222);
   exportOption.ExportDesc = StringTable.Strings.Get(2236);
   exportOptions.Add(exportOption);

   exportOption = new ExportDataOption();
   exportOption.ExportOption = StringTable.Strings.Get(2286);
   exportOption.ExportDesc = StringTable.Strings.Get(2296);
   exportOptions.Add(exportOption);

   exportOption = new ExportDataOption();
   exportOption.ExportOption = StringTable.Strings.Get(2342);
   exportOption.ExportDesc = StringTable.Strings.Get(2354);
   exportOptions.Add(exportOption);


   // Selecting index 0 lets exportButton_Click pass its format check unless the user clears the
   // selection.
   this.exportOptionsList.AddObjects(exportOptions);
   this.exportOptionsList.SelectedIndex = 0;
  }

  private void StartSoftwareCheck()
  {
   // The worker is not stored anywhere and has only a DoWork handler, so nothing reports its
   // completion.
   BackgroundWorker backgroundLisenceCheckWorker = new BackgroundWorker();
   backgroundLisenceCheckWorker.DoWork += new DoWorkEventHandler(CheckActivationWorker);
   backgroundLisenceCheckWorker.RunWorkerAsync();
  }

  private void CheckActivationWorker(object sender, DoWorkEventArgs e)
  {
   // On the worker thread this is true, so the method hands itself to the UI thread through
   // view_startup_menu and returns; the second call does the actual check, including any download,
   // on the UI thread while the worker waits in Invoke.
   if (this.InvokeRequired)
   {
    this.Invoke(new System.Windows.Forms.MethodInvoker(view_startup_menu));
    return;
   }

   if (software_activation() == true)
   {
    try
    {
     ImportLimitMode = StringTable.Strings.Get(2386);
     // The title is one of two prefixes followed by the product version, so the title shows
     // whether activation succeeded.
     this.Text = StringTable.Strings.Get(2398) + productInfo.pd_version;
    }
    catch (Exception ex)
    {
     MessageBox.Show(ex.Message);
    }
   }
   else
   {
    try
    {
     ImportLimitMode = StringTable.Strings.Get(1730);
     this.Text = StringTable.Strings.Get(2494) + productInfo.pd_version;
    }
    catch (Exception ex)
    {
     MessageBox.Show(ex.Message);
    }
   }
  }

  public Boolean software_activation()
  {

   string lisencekey_temp = "";
   string licensekey_str = "";

   ManagementObjectSearcher searchProcedure = new ManagementObjectSearcher(StringTable.Strings.Get(122));
   foreach (ManagementObject mo in searchProcedure.Get())
   {
    string serial = mo[StringTable.Strings.Get(184)].ToString();
   }

   string ugt = registryKeyPath;
   // OpenSubKey returns null when the key does not exist, which this branch treats as a first run.
   Microsoft.Win32.RegistryKey registryCU = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ugt);
   if (registryCU == null)
   {
    if (licensekey_str == "")
    {
     String licenseXMLPath = StringTable.Strings.Get(2590) + remoteLicenseFile;
     byte[] xml = null;
     try
     {
      using (System.Net.WebClient wbc = new System.Net.WebClient())
      {
       // Any download failure is swallowed and leaves xml null, so nothing is saved and the
       // fallback below applies.
       xml = wbc.DownloadData(licenseXMLPath);
      }
     }
     catch
     {
     }
     if (xml != null)
     {
      licensekey_str = System.Text.Encoding.GetEncoding(StringTable.Strings.Get(398)).GetString(xml);
      // Writes the downloaded text, so later runs find the key and take the registry branch
      // instead of downloading again.
      SaveLicenseToRegistry(licensekey_str);
     }
    }
   }
   else
   {
    String[] registryValues;
    registryValues = registryCU.GetValueNames();
    // Only two value names matter here; other values under the key are ignored, and a missing
    // value leaves its variable unchanged.
    foreach (String valueName in registryValues)
    {
     Object registryValue = registryCU.GetValue(valueName);
     if (valueName == StringTable.Strings.Get(98))
      storedLicenseData = registryValue.ToString();
     if (valueName == StringTable.Strings.Get(2718))
      licensekey_str = registryValue.ToString();
    }
   }
   // Reached when neither the download nor the registry gave product data; the built-in string is
   // stored so later runs read it back from the registry.
   if (String.IsNullOrEmpty(licensekey_str))
   {
    licensekey_str = StringTable.Strings.Get(2744);
    SaveLicenseToRegistry(licensekey_str);
   }

   try
   {
    lisencekey_temp = storedLicenseData;
    // Reverses the storage format: Base64 decode, then DPAPI unprotect for the current user. If
    // either step throws, lisencekey_temp keeps the raw stored text, which is then parsed as XML
    // below.
    lisencekey_temp = DecryptLicenseData(DecodeLicenseData(lisencekey_temp));
   }
   catch
   {
   }

   if (!string.IsNullOrEmpty(licensekey_str))
   {
    try
    {
     // Any parse error or missing child element throws into the empty catch, leaving productInfo
     // with whatever fields were set before the failure.
     XDocument xmlDoc = XDocument.Parse(licensekey_str);
     if (xmlDoc != null)
     {
      // Elements on the document selects the top-level element only when it has this name, so the
      // loop runs at most once.
      foreach (var xe in xmlDoc.Elements(StringTable.Strings.Get(4574)))
      {
       productInfo.pd_title = xe.Element(StringTable.Strings.Get(4592)).Value.ToString();
       productInfo.pd_version = xe.Element(StringTable.Strings.Get(4612)).Value.ToString();
       productInfo.pd_buyurl = xe.Element(StringTable.Strings.Get(4636)).Value.ToString();
       productInfo.pd_sales = xe.Element(StringTable.Strings.Get(4658)).Value.ToString();
       productInfo.pd_support = xe.Element(StringTable.Strings.Get(4678)).Value.ToString();
       productInfo.pd_helpurl = xe.Element(StringTable.Strings.Get(4702)).Value.ToString();
       productInfo.pd_support_url = xe.Element(StringTable.Strings.Get(4726)).Value.ToString();
       productInfo.pd_about_url = xe.Element(StringTable.Strings.Get(4758)).Value.ToString();
       productInfo.pd_contact_url = xe.Element(StringTable.Strings.Get(4786)).Value.ToString();
       productInfo.pd_demo_url = xe.Element(StringTable.Strings.Get(4818)).Value.ToString();
      }
     }
    }
    catch (Exception)
    {
    }
   }

   if (!string.IsNullOrEmpty(lisencekey_temp))
   {
    bool signatureMatches = false;
    try
    {
     XDocument xmlDoc_lc = XDocument.Parse(lisencekey_temp);
     String checksumstr = "";
     if (xmlDoc_lc != null)
     {
      {
       // If several licence elements exist, each overwrites the license fields and
       // signatureMatches, so the last one decides.
       foreach (var xe_lc in xmlDoc_lc.Root.Elements(StringTable.Strings.Get(506)))
       {
        license.Product = xe_lc.Element(StringTable.Strings.Get(524)).Value.ToString();
        license.Plan = xe_lc.Element(StringTable.Strings.Get(542)).Value.ToString();
        license.email_id = xe_lc.Element(StringTable.Strings.Get(554)).Value.ToString();
        license.machine_id = xe_lc.Element(StringTable.Strings.Get(574)).Value.ToString();
        license.serial_no = xe_lc.Element(StringTable.Strings.Get(598)).Value.ToString();
        license.start_date = xe_lc.Element(StringTable.Strings.Get(620)).Value.ToString();
        license.expire_date = xe_lc.Element(StringTable.Strings.Get(644)).Value.ToString();
        license.STATUS = xe_lc.Element(StringTable.Strings.Get(698)).Value.ToString();
        license.signature = xe_lc.Element(StringTable.Strings.Get(670)).Value.ToString();
        // The same marker string wraps the fields on both ends; for Product "P", serial "S", start
        // "A" and expiry "B" the hashed text is marker+"PSAB"+marker, lowercased.
        checksumstr = StringTable.Strings.Get(692) + license.Product + license.serial_no + license.start_date + license.expire_date + StringTable.Strings.Get(692);
        checksumstr = checksumstr.ToLower();
        checksumstr = ComputeMd5Hash(checksumstr);
        checksumstr = checksumstr.ToUpper();
        // The dates are only parsed, never compared, but an unparseable date throws into the
        // catch, which makes the check fail.
        DateTime startdate = DateTime.Parse(license.start_date);
        DateTime expiredate = DateTime.Parse(license.expire_date);
        DateTime datetime = DateTime.Now;

        signatureMatches = false;
        // The signature is compared only when STATUS has the expected value; otherwise
        // signatureMatches stays false.
        if (license.STATUS == StringTable.Strings.Get(714))
        {
         bool compare_int = (license.signature == checksumstr);
         signatureMatches = compare_int;
        }
       }
      }
     }
    }
    catch
    {
     signatureMatches = false;
    }
    // True only when the last licence element had the expected STATUS and a signature equal to the
    // uppercased MD5 text; empty licence data returns false below.
    if (license.STATUS == StringTable.Strings.Get(714) && signatureMatches)
     return true;
    else
     return false;
   }
   else
    return false;
  }

  private void SaveLicenseToRegistry(string licensekey_str)
  {
   String textbox_content = licensekey_str;
   String ugt = registryKeyPath;

   // CreateSubKey opens the key if it exists or creates it, so this works both on first run and
   // when the value is being replaced.
   Microsoft.Win32.RegistryKey registryCU = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(ugt);
   // Uses the same value name that software_activation reads product data from.
   registryCU.SetValue(StringTable.Strings.Get(2718), textbox_content, RegistryValueKind.String);
  }

  /// <summary>
  ///  Calculate MD5 Hash from the string
  /// </summary>
  /// <param name="input"></param>
  /// <returns></returns>
  private string ComputeMd5Hash(string input)
  {
   // Encoding.Default follows the system code page, so text with non-ASCII characters can hash
   // differently on machines with different code pages.
   System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create();

   // Convert the input string to a byte array and compute the hash.
   byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(input));

   // Create a new Stringbuilder to collect the bytes
   // and create a string.
   var sBuilder = new System.Text.StringBuilder();

   // Loop through each byte of the hashed data 
   // and format each one as a hexadecimal string.
   for (int i = 0; i < data.Length; i++)
   {
    // MD5 gives 16 bytes; each byte is formatted with the format string from Get(114) and appended
    // in order.
    sBuilder.Append(data[i].ToString(StringTable.Strings.Get(114)));
   }

   // Return the hexadecimal string.
   return sBuilder.ToString();
  }

  private void LoadServerTypes()
  {
   versionComboBox.Items.Add(selectedServerType);
  }

  /// <summary>
  /// Invoked from the licence worker so that the check runs on the UI thread.
  /// </summary>
  private void view_startup_menu()
  {
   // The null DoWorkEventArgs is harmless because CheckActivationWorker never reads its e
   // argument.
   CheckActivationWorker(this, null);
  }

  private byte[] DecodeLicenseData(string licenseData)
  {
   // Text that is not valid Base64 throws FormatException, which software_activation catches.
   return Convert.FromBase64String(licenseData);
  }

  private string DecryptLicenseData(byte[] licenseData)
  {
   // Uses CurrentUser scope with no extra entropy, so only the Windows account that protected the
   // data can unprotect it.
   return Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(licenseData, null, System.Security.Cryptography.DataProtectionScope.CurrentUser));
  }

  private int GetFolderImageIndex(string name, string type)
  {
   // Looks up the specific name first and falls back to the type key; e.g. a folder with no image
   // of its own but a known type gets the type's image, and -1 comes back when neither key exists.
   int imageIndex = folderImageList.Images.IndexOfKey(name);
   return imageIndex >= 0 ? imageIndex : folderImageList.Images.IndexOfKey(type);
  }

  private void CreatePST(string path, string name)
  {
   pstFilePath = System.IO.Path.Combine(path, name + ".pst");
   personalStorage = Aspose.Email.Storage.Pst.PersonalStorage.Create(pstFilePath, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
   isPstCreated = true;
  }

  /// <summary>
  /// Walks the backslash-separated path under the store's root folder, creating what is missing.
  /// </summary>
  private Aspose.Email.Storage.Pst.FolderInfo AddFolder(string folderPath, string containerClass)
  {
   Aspose.Email.Storage.Pst.FolderInfo folder = personalStorage.RootFolder;
   foreach (string folderName in folderPath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
   {
    // containerClass applies only to folders created here; an existing folder is reused as it is.
    // For "Inbox\Work", Inbox is found or added under the root, then Work under Inbox; an empty
    // path returns the root.
    folder = folder.GetSubFolder(folderName) ?? folder.AddSubFolder(folderName, containerClass);
   }
   return folder;
  }

  private void ReleaseStore()
  {
   if (personalStorage != null)
   {
    personalStorage.Dispose();
    // Setting the field to null makes a second call do nothing, and AddFolder cannot reach a
    // disposed store through it.
    personalStorage = null;
   }
  }

  private void connectButton_Click(object sender, EventArgs e)
  {
   username = usernameTextBox.Text;
   if (!IsValidEmail(username))
   {
    MessageBox.Show("Enter the account as an e-mail address.");
    return;
   }
   // The certificate callback is installed before any connection is made, so it is in place for
   // the SSL handshake in ReloadFolderTree.
   InstallCertificateCallback();
   imapClient.Host = serverTextBox.Text;
   imapClient.Port = 993;
   imapClient.SecurityOptions = Aspose.Email.Clients.SecurityOptions.SSLImplicit;
   imapClient.Username = username;
   imapClient.Password = passwordTextBox.Text;
   // The wizard advances only when the folder list loads; on failure ReloadFolderTree has already
   // shown the error and the user stays on this page.
   if (ReloadFolderTree())
    wizard.ClickNext();
  }

  private void refreshFoldersButton_Click(object sender, EventArgs e)
  {
   ReloadFolderTree();
  }

  /// <summary>
  /// Lists the mailbox again under a root node named after the account; shows the error and
  /// returns false when the server cannot be reached or refuses the login.
  /// </summary>
  private bool ReloadFolderTree()
  {
   loadingCircle.Active = true;
   try
   {
    // This is the first server call; if it throws, the tree and userMailBoxFolder are left as they
    // were because the clears come after it.
    rootImapFolder = imapClient.GetFolderInfo("");
    folderTreeView.Nodes.Clear();
    userMailBoxFolder.Clear();
    TreeNode rootNode = folderTreeView.Nodes.Add(username, username);
    LoadFolderTree(rootNode, rootImapFolder, null);
    rootNode.ExpandAll();
    return true;
   }
   catch (Exception ex)
   {
    MessageBox.Show(ex.Message);
    return false;
   }
   finally
   {
    loadingCircle.Active = false;
   }
  }

  private void checkAllFoldersButton_Click(object sender, EventArgs e)
  {
   foreach (UserMailBoxFolder mailBoxFolder in userMailBoxFolder)
   {
    // One handler serves both buttons: every folder node is checked when the sender is
    // selectAllButton and unchecked for any other sender.
    mailBoxFolder.FolderNode.Checked = sender == selectAllButton;
   }
  }

  private void browseButton_Click(object sender, EventArgs e)
  {
   using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
   {
    if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
     outputPathTextBox.Text = folderBrowserDialog.SelectedPath;
   }
  }

  /// <summary>
  /// The export options are listed in RunBackup's order of formats.
  /// </summary>
  private void exportButton_Click(object sender, EventArgs e)
  {
   if (exportOptionsList.SelectedIndex < 0 || outputPathTextBox.Text == "")
   {
    MessageBox.Show("Choose an export format and an output folder.");
    return;
   }
   OutputPath = outputPathTextBox.Text;
   // The index maps straight to an extension: 0 gives ".pst" and 7 gives ".mbox"; the list has
   // exactly eight options, so index 8 cannot be selected.
   ExportFormat = new string[] { ".pst", ".eml", ".msg", ".emlx", ".htm", ".mht", ".pdf", ".mbox" }[exportOptionsList.SelectedIndex];
   // The wizard moves to the progress page before the CPU timer and the export worker start.
   wizard.ClickNext();
   StartCpuTimer();
   exportWorker = new BackgroundWorker();
   exportWorker.DoWork += new DoWorkEventHandler(RunBackup);
   exportWorker.RunWorkerAsync();
  }

  /// <summary>
  /// Opens the output folder. Mono's shell execute never hands a folder on to xdg-open, so there
  /// xdg-open is started directly.
  /// </summary>
  private void OpenOutputFolder()
  {
   try
   {
    // Needs OutputPath, which is set only in exportButton_Click.
    Process.Start(OutputPath);
   }
   catch (Win32Exception)
   {
    Process.Start("xdg-open", OutputPath);
   }
  }

  private void cancelButton_Click(object sender, EventArgs e)
  {
   // Only sets the flag; this handler does not stop the worker itself.
   cancelRequested = true;
  }

  private void nextButton_Click(object sender, EventArgs e)
  {
   // The wizard control decides which page comes next; this button only forwards the click.
   wizard.ClickNext();
  }

  private void backButton_Click(object sender, EventArgs e)
  {
   wizard.ClickBack();
  }
 }
}
