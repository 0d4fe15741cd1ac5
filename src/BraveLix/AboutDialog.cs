/*
 * Shows a fixed-size about dialog. The constructor first builds the controls through
 * InitializeComponent, then replaces their placeholder texts with assembly details and localized
 * templates read from PluginExtension.Instance. The logo spans all six rows of a two-column table,
 * and the text rows fill the right column.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Resources;

namespace BraveLix
{
    class AboutDialog : Form
    {
        private IContainer components;
        private TableLayoutPanel m_tableLayoutPanel;
        private PictureBox m_logoPictureBox;
        private Label m_labelProductName;
        private Label m_labelVersion;
        private Label m_labelCopyright;
        private Label m_labelBuildDate;
        private TextBox m_textBoxDescription;
        private Button m_okButton;

        public AboutDialog()
        {
            InitializeComponent();
            // Each resource template is a format string whose placeholder gets the assembly value;
            // for example, the title template is filled with AssemblyTitle. This replaces the
            // title set in InitializeComponent.
            this.Text = String.Format(PluginExtension.Instance.ResourceManager.GetString("AboutDialogTitle"), PluginExtension.Instance.AssemblyTitle);
            this.m_labelProductName.Text = PluginExtension.Instance.AssemblyProduct;
            this.m_labelVersion.Text = String.Format(PluginExtension.Instance.ResourceManager.GetString("VersionStringTemplate"), PluginExtension.Instance.AssemblyVersion);
            this.m_labelCopyright.Text = PluginExtension.Instance.AssemblyCopyright;
            this.m_labelBuildDate.Text = String.Format(PluginExtension.Instance.ResourceManager.GetString("BuildDateTemplate"), PluginExtension.Instance.AssemblyBuildDate);
            this.m_textBoxDescription.Text = PluginExtension.Instance.AssemblyDescription;
        }

        #region Event Handlers


        private void m_okButton_Click(object sender, EventArgs e)
        {
            // Pressing Enter also reaches this handler, because the button is the form's
            // AcceptButton.
            this.Close();
        }

        private void m_logoPictureBox_Click(object sender, EventArgs e)
        {
        }
      
        #endregion

        private void m_labelCopyright_Click(object sender, EventArgs e)
        {

        }

        private void m_labelProductName_Click(object sender, EventArgs e)
        {

        }

        private void m_labelVersion_Click(object sender, EventArgs e)
        {

        }

        private void m_labelBuildDate_Click(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so the null check keeps
            // disposal from failing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_tableLayoutPanel = new TableLayoutPanel();
            this.m_logoPictureBox = new PictureBox();
            this.m_labelProductName = new Label();
            this.m_labelVersion = new Label();
            this.m_labelCopyright = new Label();
            this.m_labelBuildDate = new Label();
            this.m_textBoxDescription = new TextBox();
            this.m_okButton = new Button();
            this.m_tableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)(this.m_logoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.ColumnCount = 2;
            this.m_tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 67F));
            this.m_tableLayoutPanel.Controls.Add(this.m_logoPictureBox, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_labelProductName, 1, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_labelVersion, 1, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_labelCopyright, 1, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_labelBuildDate, 1, 3);
            this.m_tableLayoutPanel.Controls.Add(this.m_textBoxDescription, 1, 4);
            this.m_tableLayoutPanel.Controls.Add(this.m_okButton, 1, 5);
            this.m_tableLayoutPanel.Dock = DockStyle.Fill;
            this.m_tableLayoutPanel.Location = new Point(9, 9);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 6;
            this.m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 15F));
            this.m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 15F));
            this.m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 15F));
            this.m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 15F));
            this.m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 30F));
            this.m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 10F));
            this.m_tableLayoutPanel.Size = new Size(417, 314);
            this.m_tableLayoutPanel.TabIndex = 0;
            // 
            // m_logoPictureBox
            // 
            this.m_logoPictureBox.Image = CADOnPlugin2011.resources.Resources.magnet_logo;
            this.m_logoPictureBox.Location = new Point(3, 3);
            this.m_logoPictureBox.Name = "m_logoPictureBox";
            this.m_tableLayoutPanel.SetRowSpan(this.m_logoPictureBox, 6);
            this.m_logoPictureBox.Size = new Size(131, 275);
            this.m_logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.m_logoPictureBox.TabIndex = 12;
            this.m_logoPictureBox.TabStop = false;
            // 
            // m_labelProductName
            // 
            this.m_labelProductName.Dock = DockStyle.Fill;
            this.m_labelProductName.Location = new Point(143, 0);
            this.m_labelProductName.Margin = new Padding(6, 0, 3, 0);
            this.m_labelProductName.MaximumSize = new Size(0, 17);
            this.m_labelProductName.Name = "m_labelProductName";
            this.m_labelProductName.Size = new Size(271, 17);
            this.m_labelProductName.TabIndex = 19;
            this.m_labelProductName.Text = "Product Name";
            this.m_labelProductName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // m_labelVersion
            // 
            this.m_labelVersion.Dock = DockStyle.Fill;
            this.m_labelVersion.Location = new Point(143, 47);
            this.m_labelVersion.Margin = new Padding(6, 0, 3, 0);
            this.m_labelVersion.MaximumSize = new Size(0, 17);
            this.m_labelVersion.Name = "m_labelVersion";
            this.m_labelVersion.Size = new Size(271, 17);
            this.m_labelVersion.TabIndex = 0;
            this.m_labelVersion.Text = "Version";
            this.m_labelVersion.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // m_labelCopyright
            // 
            this.m_labelCopyright.AutoSize = true;
            this.m_labelCopyright.Dock = DockStyle.Fill;
            this.m_labelCopyright.Location = new Point(143, 94);
            this.m_labelCopyright.Margin = new Padding(6, 0, 3, 0);
            this.m_labelCopyright.MaximumSize = new Size(0, 34);
            this.m_labelCopyright.Name = "m_labelCopyright";
            this.m_labelCopyright.Size = new Size(271, 34);
            this.m_labelCopyright.TabIndex = 21;
            this.m_labelCopyright.Text = "Copyright";
            // 
            // m_labelBuildDate
            // 
            this.m_labelBuildDate.Dock = DockStyle.Fill;
            this.m_labelBuildDate.Location = new Point(143, 141);
            this.m_labelBuildDate.Margin = new Padding(6, 0, 3, 0);
            this.m_labelBuildDate.MaximumSize = new Size(0, 17);
            this.m_labelBuildDate.Name = "m_labelBuildDate";
            this.m_labelBuildDate.Size = new Size(271, 17);
            this.m_labelBuildDate.TabIndex = 22;
            this.m_labelBuildDate.Text = "Build Date";
            this.m_labelBuildDate.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // m_textBoxDescription
            // 
            this.m_textBoxDescription.Dock = DockStyle.Fill;
            this.m_textBoxDescription.Location = new Point(143, 191);
            this.m_textBoxDescription.Margin = new Padding(6, 3, 3, 3);
            this.m_textBoxDescription.Multiline = true;
            this.m_textBoxDescription.Name = "m_textBoxDescription";
            this.m_textBoxDescription.ReadOnly = true;
            this.m_textBoxDescription.ScrollBars = ScrollBars.Both;
            this.m_textBoxDescription.Size = new Size(271, 88);
            this.m_textBoxDescription.TabIndex = 23;
            this.m_textBoxDescription.TabStop = false;
            this.m_textBoxDescription.Text = "Description";
            // 
            // m_okButton
            // 
            this.m_okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_okButton.DialogResult = DialogResult.Cancel;
            this.m_okButton.Location = new Point(339, 288);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new Size(75, 23);
            this.m_okButton.TabIndex = 24;
            this.m_okButton.Text = "&OK";
            this.m_okButton.Click += new EventHandler(this.m_okButton_Click);
            // 
            // AboutDialog
            // 
            this.AcceptButton = this.m_okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(435, 332);
            this.Controls.Add(this.m_tableLayoutPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            this.Padding = new Padding(9);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About MAGNET CAD-On";
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            ((ISupportInitialize)(this.m_logoPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
