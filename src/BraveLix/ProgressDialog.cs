/*
 * A modeless AutoCAD dialog with a single progress bar. Its title is the last text set, or the bar
 * value as a percentage when no text is set. Start shows it, Progress and SetText update the bar
 * and title and bring the dialog forward, and Stop closes it. All of them rely on
 * InitializeComponent having created m_progressBar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;


namespace BraveLix
{
    public class ProgressDialog : Form
    {
        private System.Windows.Forms.ProgressBar m_progressBar;

        private string m_text = string.Empty;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ProgressDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        //operations
        public void Start()
        {
            Application.ShowModelessDialog(this);
            // The title rule used after every update: when m_text is empty the default is shown,
            // so a bar value of 40 gives "40%".
            Text = m_text == string.Empty ? GetDefaultText() : m_text;
        }

        public void Progress(int percent)
        {
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum to Maximum.
            // InitializeComponent leaves these at 0 and 100.
            m_progressBar.Value = percent;

            Text = m_text == string.Empty ? GetDefaultText() : m_text;

            // Keeps the modeless dialog above other windows each time it updates.
            BringToFront();
        }

        public void Stop()
        {
            Close();
        }

        public void SetText(string text)
        {
            // Passing an empty string switches the title back to the percentage display.
            m_text = text;

            Text = m_text == string.Empty ? GetDefaultText() : m_text;

            BringToFront();
        }

        public int GetMaxValue()
        {
            // Callers compare progress against this value to detect completion; it is 100 unless
            // it is changed elsewhere.
            return m_progressBar.Maximum;
        }

        //private operations
        private string GetDefaultText()
        {
            // Uses the current bar value, so the default title follows each Progress call.
            return  string.Format("{0}%", m_progressBar.Value);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // m_progressBar
            // 
            this.m_progressBar.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right);
            this.m_progressBar.Location = new Point(12, 12);
            this.m_progressBar.Name = "m_progressBar";
            this.m_progressBar.Size = new System.Drawing.Size(533, 23);
            this.m_progressBar.TabIndex = 0;
            // 
            // ProgressDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(556, 48);
            this.ControlBox = false;
            this.Controls.Add(this.m_progressBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Progress";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
