/*
 * Shows a fixed-size results window with a tab strip, a description box and buttons to send an
 * error report, rerun or close. Callers clear and add tab pages and set the description text. Run
 * Again sets a flag and closes the form, so callers read getRunAgain after the form has closed to
 * decide whether to repeat the checks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Ixledor;
using Ixledor.GenerateLogs;
using Ixledor.ui;

namespace Troubleshooter
{
    public class TShootReport : Form
    {
        private const string DEFAULTTEXT = "Still having problems? Try the Ixledor support page for other common issues: http://www.support.example/links/common";

        /// <summary>
        /// Shared colors for warning, error and success states.
        /// </summary>
        public static System.Drawing.Color WARNING_COLOR = System.Drawing.Color.Goldenrod;
        public static System.Drawing.Color ERROR_COLOR = System.Drawing.Color.Red;
        public static System.Drawing.Color SUCCESS_COLOR = System.Drawing.Color.Green;

        /// <summary>
        /// Set to true only by the Run Again button and false otherwise, so closing by any other
        /// means reads as no rerun.
        /// </summary>
        private bool runAgain;
        private IContainer components;
        private TabControl tabPane;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private Button rerunButton;
        private Button closeButton;
        private RichTextBox descriptionBox;
        private Button reportButton;


        /// <summary>
        /// Starts as an unstarted Process so the first link click has an object to dispose.
        /// </summary>
        public Process linkProcess = new Process();

        public TShootReport()
        {
            this.InitializeComponent();
            this.descriptionBox.DetectUrls = true;
            this.descriptionBox.LinkClicked += this.descriptionBox_LinkClicked;
            this.updateDescription("default");
        }

        /// <summary>
        /// Also removes the two designer placeholder tabs; Update repaints at once.
        /// </summary>
        public void clearTabs()
        {
            this.tabPane.TabPages.Clear();
            this.Update();
        }

        public void addTab(TabPage t)
        {
            this.tabPane.TabPages.Add(t);
            this.Update();
        }

        /// <summary>
        /// Creates a titled page, appends it through addTab, and returns it so the caller can fill
        /// it.
        /// </summary>
        public TabPage addTab(string name)
        {
            TabPage page = new TabPage(name);
            this.addTab(page);
            return page;
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        public void updateDescription(string text)
        {
            // Both "default" and "" restore DEFAULTTEXT; any other string is shown as given.
            if (text == "default" || text == "")
                this.descriptionBox.Text = TShootReport.DEFAULTTEXT;
            else
                this.descriptionBox.Text = text;
        }

        private void rerunButton_Click(object sender, EventArgs e)
        {
            // The flag is set before Close so it is already true when the caller reads it.
            this.runAgain = true;
            this.Close();
        }

        public bool getRunAgain()
        {
            return this.runAgain;
        }

        private void descriptionBox_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // Opens the link in its default handler. Start can return null when no new process is
            // started. The previous process object is disposed before it is replaced.
            this.linkProcess?.Dispose();
            this.linkProcess = System.Diagnostics.Process.Start(e.LinkText);
        }

        private void reportButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Any failure while constructing or showing the reporter is passed to
                // ShowErrorForException together with the Troubleshooter log.
                ErrorReport errorReport = new ErrorReport(Exceptions.getInstallDirectory());
                errorReport.Show();
            }
            catch (Exception ex)
            {
                Ixledor.GenerateLogs.Program.ShowErrorForException(new Errors()
                {
                    errorText = "Could not launch error reporter",
                    errorCode = 0xCD101004
                }, "Error Reporter", Troubleshooter.log, ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the tabs on top, the description box below them, and a bottom row of buttons.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TShootReport));
            this.tabPane = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.rerunButton = new Button();
            this.closeButton = new Button();
            this.descriptionBox = new RichTextBox();
            this.reportButton = new Button();
            this.tabPane.SuspendLayout();
            this.SuspendLayout();
            this.tabPane.Controls.Add(this.tabPage1);
            this.tabPane.Controls.Add(this.tabPage2);
            this.tabPane.Location = new Point(-1, 0);
            this.tabPane.Name = "tabPane";
            this.tabPane.SelectedIndex = 0;
            this.tabPane.Size = new Size(389, 207);
            this.tabPane.TabIndex = 0;
            this.tabPage1.Location = new Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(381, 181);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            this.tabPage2.Location = new Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(381, 181);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.rerunButton.Location = new Point(212, 293);
            this.rerunButton.Name = "rerunButton";
            this.rerunButton.Size = new Size(83, 29);
            this.rerunButton.TabIndex = 1;
            this.rerunButton.Text = "Run Again";
            this.rerunButton.UseVisualStyleBackColor = true;
            this.rerunButton.Click += new EventHandler(this.rerunButton_Click);
            this.closeButton.Location = new Point(301, 293);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(83, 29);
            this.closeButton.TabIndex = 2;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new EventHandler(this.closeButton_Click);
            this.descriptionBox.Location = new Point(3, 209);
            this.descriptionBox.Name = "descriptionBox";
            this.descriptionBox.Size = new Size(381, 78);
            this.descriptionBox.TabIndex = 3;
            this.descriptionBox.Text = "";
            this.reportButton.AutoSize = true;
            this.reportButton.Location = new Point(103, 293);
            this.reportButton.Name = "reportButton";
            this.reportButton.Size = new Size(103, 29);
            this.reportButton.TabIndex = 4;
            this.reportButton.Text = "Send Error Report";
            this.reportButton.UseVisualStyleBackColor = true;
            this.reportButton.Click += new EventHandler(this.reportButton_Click);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(389, 328);
            this.Controls.Add(this.reportButton);
            this.Controls.Add(this.descriptionBox);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.rerunButton);
            this.Controls.Add(this.tabPane);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.Name = "TShootReport";
            this.Text = "Troubleshooting Report";
            this.tabPane.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
