using System.Drawing;
using System.Windows.Forms;

namespace FenriTra
{
 partial class Form1
 {
  private void InitializeComponent()
  {
   this.components = new System.ComponentModel.Container();
   this.headerPanel = new Panel();
   this.logoPictureBox = new PictureBox();
   this.bannerPictureBox = new PictureBox();
   this.contentPanel = new Panel();
   this.wizard = new AdvancedWizardControl.Wizard.AdvancedWizard();
   this.welcomePage = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
   this.serverPage = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
   this.loginPage = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
   this.folderPage = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
   this.exportOptionsPage = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
   this.progressPage = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
   this.finishPage = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
   this.iconPictureBox = new PictureBox();
   this.descriptionLabel = new Label();
   this.hintLabel = new Label();
   this.serverGroupBox = new GroupBox();
   this.serverLabel = new Label();
   this.serverTextBox = new TextBox();
   this.portLabel = new Label();
   this.versionLabel = new Label();
   this.versionComboBox = new ComboBox();
   this.domainLabel = new Label();
   this.domainTextBox = new TextBox();
   this.accountLabel = new Label();
   this.credentialsGroupBox = new GroupBox();
   this.usernameLabel = new Label();
   this.usernameTextBox = new TextBox();
   this.passwordLabel = new Label();
   this.passwordTextBox = new TextBox();
   this.connectButton = new Button();
   this.loadingCircle = new MRG.Controls.UI.LoadingCircle();
   this.folderGroupBox = new GroupBox();
   this.folderTreeView = new TreeView();
   this.folderImageList = new ImageList(this.components);
   this.selectAllButton = new Button();
   this.deselectAllButton = new Button();
   this.refreshFoldersButton = new Button();
   this.folderHintLabel = new Label();
   this.folderCountLabel = new Label();
   this.selectedFolderLabel = new Label();
   this.folderFilterLabel = new Label();
   this.folderStatusLabel = new Label();
   this.optionsGroupBox = new GroupBox();
   this.exportOptionsList = new Paravit.FastObjectListView();
   this.optionColumn = new Paravit.OLVColumn();
   this.descriptionColumn = new Paravit.OLVColumn();
   this.outputPathLabel = new Label();
   this.outputPathTextBox = new TextBox();
   this.browseButton = new Button();
   this.exportButton = new Button();
   this.logGroupBox = new GroupBox();
   this.exportedLabel = new Label();
   this.formatLabel = new Label();
   this.itemsLabel = new Label();
   this.failedLabel = new Label();
   this.currentItemLabel = new Label();
   this.elapsedLabel = new Label();
   this.messageLabel = new Label();
   this.exportProgressLabel = new Label();
   this.exportProgressBar = new ProgressBar();
   this.percentLabel = new Label();
   this.logPanel = new Panel();
   this.cpuTitleLabel = new Label();
   this.cpuLabel = new Label();
   this.cpuProgressBar = new ProgressBar();
   this.cancelButton = new Button();
   this.finishLabel = new Label();
   this.summaryLabel = new Label();
   this.footerPanel = new Panel();
   this.separatorPanel = new Panel();
   this.buttonPanel = new Panel();
   this.backButton = new Button();
   this.nextButton = new Button();
   this.statusStrip = new StatusStrip();
   this.statusStripLabel = new ToolStripStatusLabel();
   this.SuspendLayout();
   //
   // headerPanel
   //
   this.headerPanel.Dock = DockStyle.Top;
   this.headerPanel.Height = 64;
   this.headerPanel.BackColor = Color.White;
   this.headerPanel.Controls.Add(this.logoPictureBox);
   this.headerPanel.Controls.Add(this.bannerPictureBox);
   this.logoPictureBox.SetBounds(12, 8, 48, 48);
   this.bannerPictureBox.SetBounds(70, 8, 640, 48);
   //
   // welcomePage
   //
   this.iconPictureBox.SetBounds(20, 20, 48, 48);
   this.descriptionLabel.SetBounds(80, 20, 600, 60);
   this.descriptionLabel.Text = "This wizard backs up the folders of an IMAP mailbox to PST, EML, MSG, EMLX, HTML, MHT, PDF or MBOX files.";
   this.hintLabel.SetBounds(80, 90, 600, 24);
   this.hintLabel.Text = "Click Next to begin.";
   this.welcomePage.Controls.AddRange(new Control[] { this.iconPictureBox, this.descriptionLabel, this.hintLabel });
   //
   // serverPage
   //
   this.serverGroupBox.SetBounds(20, 20, 660, 160);
   this.serverGroupBox.Text = "IMAP server";
   this.serverLabel.SetBounds(20, 35, 110, 20);
   this.serverLabel.Text = "Server:";
   this.serverTextBox.SetBounds(140, 32, 300, 24);
   this.portLabel.SetBounds(450, 35, 200, 20);
   this.portLabel.Text = "Port 993, SSL/TLS";
   this.versionLabel.SetBounds(20, 75, 110, 20);
   this.versionLabel.Text = "Server type:";
   this.versionComboBox.SetBounds(140, 72, 300, 24);
   this.versionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
   this.domainLabel.SetBounds(20, 115, 110, 20);
   this.domainLabel.Text = "Domain:";
   this.domainTextBox.SetBounds(140, 112, 300, 24);
   this.serverGroupBox.Controls.AddRange(new Control[] { this.serverLabel, this.serverTextBox, this.portLabel, this.versionLabel, this.versionComboBox, this.domainLabel, this.domainTextBox });
   this.serverPage.Controls.Add(this.serverGroupBox);
   //
   // loginPage
   //
   this.accountLabel.SetBounds(20, 10, 600, 24);
   this.accountLabel.Text = "Sign in to the mailbox.";
   this.credentialsGroupBox.SetBounds(20, 40, 660, 160);
   this.credentialsGroupBox.Text = "Account";
   this.usernameLabel.SetBounds(20, 35, 110, 20);
   this.usernameLabel.Text = "E-mail address:";
   this.usernameTextBox.SetBounds(140, 32, 300, 24);
   this.passwordLabel.SetBounds(20, 75, 110, 20);
   this.passwordLabel.Text = "Password:";
   this.passwordTextBox.SetBounds(140, 72, 300, 24);
   this.passwordTextBox.UseSystemPasswordChar = true;
   this.connectButton.SetBounds(140, 112, 100, 28);
   this.connectButton.Text = "Connect";
   this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
   this.loadingCircle.SetBounds(250, 110, 32, 32);
   this.loadingCircle.Active = false;
   this.credentialsGroupBox.Controls.AddRange(new Control[] { this.usernameLabel, this.usernameTextBox, this.passwordLabel, this.passwordTextBox, this.connectButton, this.loadingCircle });
   this.loginPage.Controls.AddRange(new Control[] { this.accountLabel, this.credentialsGroupBox });
   //
   // folderPage
   //
   this.folderGroupBox.SetBounds(20, 10, 660, 440);
   this.folderGroupBox.Text = "Folders";
   this.folderImageList.Images.Add("Folder", new Bitmap(16, 16));
   this.folderTreeView.SetBounds(15, 25, 450, 400);
   this.folderTreeView.CheckBoxes = true;
   this.folderTreeView.ImageList = this.folderImageList;
   this.selectAllButton.SetBounds(480, 25, 160, 28);
   this.selectAllButton.Text = "Select all";
   this.selectAllButton.Click += new System.EventHandler(this.checkAllFoldersButton_Click);
   this.deselectAllButton.SetBounds(480, 60, 160, 28);
   this.deselectAllButton.Text = "Deselect all";
   this.deselectAllButton.Click += new System.EventHandler(this.checkAllFoldersButton_Click);
   this.refreshFoldersButton.SetBounds(480, 95, 160, 28);
   this.refreshFoldersButton.Text = "Refresh";
   this.refreshFoldersButton.Click += new System.EventHandler(this.refreshFoldersButton_Click);
   this.folderHintLabel.SetBounds(480, 140, 160, 40);
   this.folderHintLabel.Text = "Tick the folders to back up.";
   this.folderCountLabel.SetBounds(480, 190, 160, 20);
   this.selectedFolderLabel.SetBounds(480, 215, 160, 20);
   this.folderFilterLabel.SetBounds(480, 240, 160, 20);
   this.folderStatusLabel.SetBounds(480, 265, 160, 20);
   this.folderGroupBox.Controls.AddRange(new Control[] { this.folderTreeView, this.selectAllButton, this.deselectAllButton, this.refreshFoldersButton, this.folderHintLabel, this.folderCountLabel, this.selectedFolderLabel, this.folderFilterLabel, this.folderStatusLabel });
   this.folderPage.Controls.Add(this.folderGroupBox);
   //
   // exportOptionsPage
   //
   this.optionsGroupBox.SetBounds(20, 10, 660, 300);
   this.optionsGroupBox.Text = "Export format";
   this.optionColumn.AspectName = "ExportOption";
   this.optionColumn.Text = "Format";
   this.optionColumn.Width = 200;
   this.descriptionColumn.AspectName = "ExportDesc";
   this.descriptionColumn.Text = "Description";
   this.descriptionColumn.Width = 400;
   this.exportOptionsList.SetBounds(15, 25, 630, 260);
   this.exportOptionsList.View = View.Details;
   this.exportOptionsList.FullRowSelect = true;
   this.exportOptionsList.HideSelection = false;
   this.exportOptionsList.MultiSelect = false;
   this.exportOptionsList.Columns.AddRange(new ColumnHeader[] { this.optionColumn, this.descriptionColumn });
   this.optionsGroupBox.Controls.Add(this.exportOptionsList);
   this.outputPathLabel.SetBounds(20, 330, 110, 20);
   this.outputPathLabel.Text = "Output folder:";
   this.outputPathTextBox.SetBounds(130, 327, 440, 24);
   this.browseButton.SetBounds(580, 325, 100, 28);
   this.browseButton.Text = "Browse...";
   this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
   this.exportButton.SetBounds(580, 370, 100, 30);
   this.exportButton.Text = "Export";
   this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
   this.exportOptionsPage.Controls.AddRange(new Control[] { this.optionsGroupBox, this.outputPathLabel, this.outputPathTextBox, this.browseButton, this.exportButton });
   //
   // progressPage
   //
   this.logGroupBox.SetBounds(20, 10, 660, 300);
   this.logGroupBox.Text = "Export";
   this.exportedLabel.SetBounds(20, 30, 110, 20);
   this.exportedLabel.Text = "Format:";
   this.formatLabel.SetBounds(140, 30, 500, 20);
   this.itemsLabel.SetBounds(20, 60, 110, 20);
   this.itemsLabel.Text = "Output folder:";
   this.failedLabel.SetBounds(140, 60, 500, 20);
   this.currentItemLabel.SetBounds(20, 90, 110, 20);
   this.currentItemLabel.Text = "Folder:";
   this.elapsedLabel.SetBounds(140, 90, 500, 20);
   this.messageLabel.SetBounds(20, 130, 620, 40);
   this.exportProgressLabel.SetBounds(20, 180, 110, 20);
   this.exportProgressLabel.Text = "Progress:";
   this.exportProgressBar.SetBounds(140, 178, 500, 20);
   this.percentLabel.SetBounds(140, 205, 500, 20);
   this.logGroupBox.Controls.AddRange(new Control[] { this.exportedLabel, this.formatLabel, this.itemsLabel, this.failedLabel, this.currentItemLabel, this.elapsedLabel, this.messageLabel, this.exportProgressLabel, this.exportProgressBar, this.percentLabel });
   this.logPanel.SetBounds(20, 320, 660, 40);
   this.cpuTitleLabel.SetBounds(20, 10, 110, 20);
   this.cpuTitleLabel.Text = "CPU:";
   this.cpuLabel.SetBounds(140, 10, 80, 20);
   this.cpuLabel.Text = "-";
   this.cpuProgressBar.SetBounds(230, 8, 300, 20);
   this.logPanel.Controls.AddRange(new Control[] { this.cpuTitleLabel, this.cpuLabel, this.cpuProgressBar });
   this.cancelButton.SetBounds(580, 380, 100, 30);
   this.cancelButton.Text = "Cancel";
   this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
   this.progressPage.Controls.AddRange(new Control[] { this.logGroupBox, this.logPanel, this.cancelButton });
   //
   // finishPage
   //
   this.finishLabel.SetBounds(20, 20, 600, 30);
   this.finishLabel.Text = "The backup is finished.";
   this.summaryLabel.SetBounds(20, 60, 600, 30);
   this.summaryLabel.Text = "The output folder has been opened.";
   this.finishPage.Controls.AddRange(new Control[] { this.finishLabel, this.summaryLabel });
   //
   // wizard
   //
   this.wizard.Dock = DockStyle.Fill;
   foreach (AdvancedWizardControl.WizardPages.AdvancedWizardPage page in new[] { this.welcomePage, this.serverPage, this.loginPage, this.folderPage, this.exportOptionsPage, this.progressPage, this.finishPage })
   {
    page.Dock = DockStyle.Fill;
    this.wizard.Controls.Add(page);
   }
   this.contentPanel.Dock = DockStyle.Fill;
   this.contentPanel.Controls.Add(this.wizard);
   //
   // footerPanel
   //
   this.footerPanel.Dock = DockStyle.Bottom;
   this.footerPanel.Height = 50;
   this.separatorPanel.Dock = DockStyle.Top;
   this.separatorPanel.Height = 1;
   this.separatorPanel.BackColor = Color.Gray;
   this.buttonPanel.Dock = DockStyle.Right;
   this.buttonPanel.Width = 230;
   this.backButton.SetBounds(10, 10, 100, 30);
   this.backButton.Text = "< Back";
   this.backButton.Click += new System.EventHandler(this.backButton_Click);
   this.nextButton.SetBounds(120, 10, 100, 30);
   this.nextButton.Text = "Next >";
   this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
   this.buttonPanel.Controls.AddRange(new Control[] { this.backButton, this.nextButton });
   this.footerPanel.Controls.AddRange(new Control[] { this.buttonPanel, this.separatorPanel });
   this.statusStrip.Items.Add(this.statusStripLabel);
   //
   // Form1
   //
   this.ClientSize = new Size(726, 647);
   this.Controls.AddRange(new Control[] { this.contentPanel, this.footerPanel, this.statusStrip, this.headerPanel });
   this.Text = "Mailbox Backup";
   this.Load += new System.EventHandler(this.OnFormLoad);
   this.ResumeLayout(false);
  }
 }
}
