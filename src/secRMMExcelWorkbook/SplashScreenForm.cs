/*
 * A borderless splash window that shows a logo, a marquee progress bar and a status label. Its
 * public methods can be called from any thread: each one checks InvokeRequired and, off the UI
 * thread, posts itself back with BeginInvoke and returns at once. ShowSplashScreen either shows
 * the form modally over the owner window given to the constructor, or shows it and runs a message
 * loop for it. The FormClosing handler refuses every close until CloseSplashScreen sets the close
 * flag. That makes CloseSplashScreen, reached directly or through the Close link, the only path
 * that closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace secRMMExcelWorkbook
{
    public class SplashScreenForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.LinkLabel linkLabelClose;
        /// <summary>
        /// Set only by CloseSplashScreen, just before Close; the FormClosing handler cancels every
        /// close while it is false.
        /// </summary>
        private bool CloseSplashScreenFlag = false;
        /// <summary>
        /// Owner window for the modal display; when null, ShowSplashScreen runs its own message
        /// loop instead.
        /// </summary>
        private IWin32Window m_IWin32Window = null;
        private System.ComponentModel.IContainer components = null;

        private delegate void SplashShowCloseDelegate();
        private delegate void StringParameterDelegate(string Text);
        private delegate void StringParameterWithStatusDelegate(string Text, TypeOfMessage tom);

        #region Constructor and Initialize

        public SplashScreenForm(IWin32Window IWin32Window_in)
        {
            InitializeComponent();
            
            m_IWin32Window = IWin32Window_in;

            // CodeBase is a file URI, so it is turned into a local path through Uri.LocalPath
            // before the directory part is taken.
            var l_Assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var l_UriAssemblyLocation = new Uri(l_Assembly.CodeBase);
            var l_stringFullyQualifiedLocation = Path.GetDirectoryName(l_UriAssemblyLocation.LocalPath);

            String l_stringImageLocation = l_stringFullyQualifiedLocation + "\\secRMMLogo.PNG";

            // secRMMLogo.PNG beside the assembly wins and Logo.PNG is the fallback; if neither
            // exists the picture box stays empty.
            if(File.Exists(l_stringImageLocation))
            {
                pictureBox1.Image = Image.FromFile(l_stringImageLocation);
            }
            else
            {
                l_stringImageLocation = l_stringFullyQualifiedLocation + "\\Logo.PNG";
                if (File.Exists(l_stringImageLocation))
                {
                    pictureBox1.Image = Image.FromFile(l_stringImageLocation);
                }
            }            

            pictureBox1.BackColor = Color.White;

            progressBar1.Show();
        }

        private void SplashScreenForm_Load(object sender, EventArgs e)
        {
            AllowTransparency = false;
        }

        #endregion

        #region Public thread-safe methods

        public void ShowSplashScreen()
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new SplashShowCloseDelegate(ShowSplashScreen));
            else
            {
                // ShowDialog blocks this thread until the form closes.
                if (m_IWin32Window != null)
                {
                    this.ShowDialog(m_IWin32Window);
                }
                else
                {
                    // With no owner, Application.Run starts a message loop on the calling thread
                    // that lasts until this form closes.
                    this.Show();
                     System.Windows.Forms.Application.Run(this);
                }
            }          
        }

        public void CloseSplashScreen()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SplashShowCloseDelegate(CloseSplashScreen));
            }
            else
            {
                // The flag must be set before Close, or SplashForm_Formclosing cancels the close;
                // Dispose then also releases the logo file.
                this.CloseSplashScreenFlag = true;
                this.Close();
                this.Dispose();
            }
        }

        public void UdpateStatusText(String Text)
        {
            // Any exception from posting or setting the text is caught and dropped, so a failed
            // status update never reaches the caller.
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new StringParameterDelegate(UdpateStatusText), new object[] { Text });
                    return;
                }
                label1.Text = Text;
            }
            catch (Exception E)
            {
                String S = E.Message;
            }
        }

        public void UdpateStatusTextWithStatus(string Text,TypeOfMessage tom)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new StringParameterWithStatusDelegate(UdpateStatusTextWithStatus),
                    new object[] { Text,tom });
                return;
            }
            // Only the text is shown; the message type is carried across threads but not read
            // here.
            label1.Text = Text;
        }

        #endregion

        #region Private event methods
   
        private void SplashForm_FormClosing(object sender,FormClosingEventArgs e)
        {
            // This also blocks Alt+F4 and system close requests until CloseSplashScreen has set
            // the flag.
            if (CloseSplashScreenFlag == false) e.Cancel = true;
        }

        private void linkLabelClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Goes through CloseSplashScreen so the flag is set and the close is allowed.
            CloseSplashScreen();
        }
        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            // The logo image keeps its file open until it is disposed.
            if (disposing && (pictureBox1.Image != null))
            {
                pictureBox1.Image.Dispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 502x228, screen-centred window with no border and no taskbar entry, docks the
        /// marquee bar along the bottom, and wires the Close link, FormClosing and Load handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.linkLabelClose = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar1.Location = new System.Drawing.Point(0, 216);
            this.progressBar1.MarqueeAnimationSpeed = 50;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(502, 12);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(12, 140);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(107, 19);
            this.label1.TabIndex = 1;
            this.label1.Text = "Status Update";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.pictureBox1.Location = new System.Drawing.Point(125, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(208, 117);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // linkLabelClose
            // 
            this.linkLabelClose.AutoSize = true;
            this.linkLabelClose.Location = new System.Drawing.Point(435, 12);
            this.linkLabelClose.Name = "linkLabelClose";
            this.linkLabelClose.Size = new System.Drawing.Size(33, 13);
            this.linkLabelClose.TabIndex = 3;
            this.linkLabelClose.TabStop = true;
            this.linkLabelClose.Text = "&Close";
            this.linkLabelClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelClose_LinkClicked);
            // 
            // SplashScreenForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightYellow;
            this.ClientSize = new System.Drawing.Size(502, 228);
            this.Controls.Add(this.linkLabelClose);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SplashScreenForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SplashForm";
            this.TransparencyKey = System.Drawing.Color.White;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SplashForm_FormClosing);
            this.Load += new System.EventHandler(this.SplashScreenForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
