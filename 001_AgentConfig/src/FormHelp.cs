/*
 * Shows help in a fixed tool window with a one-line read-only title, an image, and a read-only
 * detail box. Callers fill the detail box with alternating bold captions and regular text. The
 * title comes from the constructor argument, or stays at the designer default.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace AgentConfig
{
    public partial class FormHelp : Form
    {
        private System.ComponentModel.IContainer components;
        private RichTextBox RichTextBoxTitle;
        private RichTextBox RichTextBoxDetail;
        private PictureBox PictureBoxHelp;

        public FormHelp(string title)
        {
            InitializeComponent();
            // Replaces the designer title that InitializeComponent sets, so it must come after
            // that call.
            RichTextBoxTitle.Text = title;
        }

        public FormHelp()
        {
            InitializeComponent();
        }

        public void ClearDetail()
        {
            RichTextBoxDetail.Clear();
        }

        public void AppendCaption(string text)
        {
            RichTextBoxDetail.DeselectAll();
            // Blank lines before and after set the caption apart, and AppendNormal switches the
            // style back to regular for the text that follows.
            RichTextBoxDetail.SelectionFont = new Font(RichTextBoxDetail.SelectionFont, FontStyle.Bold);
            RichTextBoxDetail.AppendText(Environment.NewLine + text + Environment.NewLine);
        }

        public void AppendNormal(string text)
        {
            RichTextBoxDetail.DeselectAll();
            RichTextBoxDetail.SelectionFont = new Font(RichTextBoxDetail.SelectionFont, FontStyle.Regular);
            RichTextBoxDetail.AppendText(text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.RichTextBoxTitle = new System.Windows.Forms.RichTextBox();
            this.RichTextBoxDetail = new System.Windows.Forms.RichTextBox();
            this.PictureBoxHelp = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxHelp)).BeginInit();
            this.SuspendLayout();
            this.RichTextBoxTitle.BackColor = System.Drawing.SystemColors.Window;
            this.RichTextBoxTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.RichTextBoxTitle.Font = new System.Drawing.Font("Impact", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RichTextBoxTitle.Location = new System.Drawing.Point(12, 12);
            this.RichTextBoxTitle.Multiline = false;
            this.RichTextBoxTitle.Name = "RichTextBoxTitle";
            this.RichTextBoxTitle.ReadOnly = true;
            this.RichTextBoxTitle.Size = new System.Drawing.Size(406, 48);
            this.RichTextBoxTitle.TabIndex = 6;
            this.RichTextBoxTitle.Text = "General Help";
            this.RichTextBoxDetail.BackColor = System.Drawing.SystemColors.Window;
            this.RichTextBoxDetail.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.RichTextBoxDetail.Location = new System.Drawing.Point(12, 66);
            this.RichTextBoxDetail.Name = "RichTextBoxDetail";
            this.RichTextBoxDetail.ReadOnly = true;
            this.RichTextBoxDetail.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.RichTextBoxDetail.Size = new System.Drawing.Size(460, 338);
            this.RichTextBoxDetail.TabIndex = 7;
            this.RichTextBoxDetail.Text = "";
            this.PictureBoxHelp.BackgroundImage = AgentConfig.Properties.Resources.Help;
            this.PictureBoxHelp.Location = new System.Drawing.Point(424, 12);
            this.PictureBoxHelp.Name = "PictureBoxHelp";
            this.PictureBoxHelp.Size = new System.Drawing.Size(48, 48);
            this.PictureBoxHelp.TabIndex = 8;
            this.PictureBoxHelp.TabStop = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(484, 416);
            this.Controls.Add(this.PictureBoxHelp);
            this.Controls.Add(this.RichTextBoxDetail);
            this.Controls.Add(this.RichTextBoxTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FormHelp";
            this.Text = "Agent Config Tool Help";
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxHelp)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
