/*
 * The crash dialog ErrorFeedbackAndRecovery shows after an unhandled exception: the report text,
 * a comments box, Send (raises SendReport; the handler mails the report while the dialog stays
 * open), Restart (closes with true) and Close (closes with false).
 */
using System;
using System.Windows;

namespace ErrorReporting
{
    public partial class CrashDialog : Window
    {
        public CrashDialog()
        {
            InitializeComponent();
        }

        public event EventHandler SendReport;

        public string ReportText
        {
            set { reportText.Text = value; }
        }

        public string ApplicationName
        {
            set { applicationName.Text = value; }
        }

        public string ReceiverName
        {
            set { receiverName.Text = value; }
        }

        public string UserComments
        {
            get { return userComments.Text; }
        }

        void Send_Click(object sender, RoutedEventArgs e)
        {
            sendButton.IsEnabled = false;
            SendReport?.Invoke(this, EventArgs.Empty);
        }

        void Restart_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        void Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
