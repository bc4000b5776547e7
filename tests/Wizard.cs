using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FenriTra.Tests
{
    /// <summary>Drives a shown Form1 on a UI thread of its own, through its controls, against
    /// the test IMAP server that tests/imap-server starts.</summary>
    class Wizard
    {
        public const string Account = "tester@example.com";
        public readonly Form1 Form;

        private Wizard(Form1 form)
        {
            Form = form;
        }

        public static void Run(Action<Wizard> test)
        {
            ExceptionDispatchInfo failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (Form1 form = new Form1())
                    {
                        form.Show();
                        Wizard wizard = new Wizard(form);
                        try
                        {
                            test(wizard);
                        }
                        finally
                        {
                            // The form never stops its CPU timer; left running it would hold
                            // pool threads through the later tests.
                            wizard.Get<System.Threading.Timer>("cpuTimer")?.Dispose();
                        }
                    }
                }
                catch (Exception e)
                {
                    failure = ExceptionDispatchInfo.Capture(e);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                failure.Throw();
        }

        public T Get<T>(string field)
        {
            return (T)typeof(Form1).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        public void PumpUntil(Func<bool> done, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Clicks the button; returns the text of the message box it showed, or null.</summary>
        public string Click(string button)
        {
            return CloseMessageBoxes(Get<Button>(button).PerformClick);
        }

        /// <summary>Waits for the finish page; returns the text of the message box the end of the
        /// export showed, or null.</summary>
        public string Finish()
        {
            return CloseMessageBoxes(() => PumpUntil(() => OnPage("finishPage")));
        }

        private string CloseMessageBoxes(Action action)
        {
            string message = null;
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form != Form).ToList())
                {
                    message = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                    box.Close();
                }
            };
            closer.Start();
            action();
            closer.Stop();
            return message;
        }

        /// <summary>From the welcome page: Next, server, Next, account, Connect.</summary>
        public string Connect(string account, string password)
        {
            Click("nextButton");
            Get<TextBox>("serverTextBox").Text = "localhost";
            Click("nextButton");
            Get<TextBox>("usernameTextBox").Text = account;
            Get<TextBox>("passwordTextBox").Text = password;
            return Click("connectButton");
        }

        public bool OnPage(string page)
        {
            return Get<Control>(page).Visible;
        }

        /// <summary>Connects and exports into a new folder; returns that folder once the export
        /// has started.</summary>
        public string StartExport(int option, params string[] folders)
        {
            Xunit.Assert.Null(Connect(Account, "secret"));
            string output = NewFolder();
            Export(option, output, folders);
            return output;
        }

        public static string NewFolder()
        {
            string output = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fenritra-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(output);
            return output;
        }

        /// <summary>From the folder page: ticks the named folders, picks the export option and
        /// exports into output.</summary>
        public void Export(int option, string output, params string[] folders)
        {
            foreach (UserMailBoxFolder folder in Form.userMailBoxFolder)
                folder.FolderNode.Checked = folders.Contains(folder.FolderName);
            Click("nextButton");
            Get<Paravit.FastObjectListView>("exportOptionsList").SelectedIndex = option;
            Get<TextBox>("outputPathTextBox").Text = output;
            Xunit.Assert.Null(Click("exportButton"));
        }
    }
}
