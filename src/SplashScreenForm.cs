/*
 * Shows a fixed-size splash window whose background image has transparent clickable picture boxes
 * laid over it. Clicking picStart swaps in a loading image, hides the other clickable areas, then
 * creates a c3DFilesBrowser and calls its Start. The other areas open web pages through
 * Process.Start. Escape exits the application.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

namespace prj3DFilesBrowser
{
	/// <summary>
	/// Summary description for SplashScreenForm.
	/// </summary>
	public class SplashScreenForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Every box but picLoading is a transparent hot spot over the form's background image;
		/// picLoading alone has an image, and it stays hidden until start is clicked.
		/// </summary>
		private System.Windows.Forms.PictureBox picStart;
		private System.Windows.Forms.PictureBox picLoading;
		private System.Windows.Forms.PictureBox picMiriTia;
		private System.Windows.Forms.PictureBox picHomePage;
		private System.Windows.Forms.PictureBox picDirectXLink;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// Designer components are released only when disposing is true; the base form is
			// disposed in both cases.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.picStart = new System.Windows.Forms.PictureBox();
			this.picLoading = new System.Windows.Forms.PictureBox();
			this.picMiriTia = new System.Windows.Forms.PictureBox();
			this.picHomePage = new System.Windows.Forms.PictureBox();
			this.picDirectXLink = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.picStart)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picLoading)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picMiriTia)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picHomePage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picDirectXLink)).BeginInit();
			this.SuspendLayout();
			// 
			// picStart
			// 
			this.picStart.BackColor = System.Drawing.Color.Transparent;
			this.picStart.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picStart.Location = new System.Drawing.Point(215, 270);
			this.picStart.Name = "picStart";
			this.picStart.Size = new System.Drawing.Size(184, 31);
			this.picStart.TabIndex = 0;
			this.picStart.TabStop = false;
			this.picStart.Click += new System.EventHandler(this.picStart_Click);
			// 
			// picLoading
			// 
			this.picLoading.BackColor = System.Drawing.Color.Transparent;
			this.picLoading.BackgroundImage = global::prj3DFilesBrowser.Properties.Resources.Loading;
			this.picLoading.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.picLoading.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.picLoading.Location = new System.Drawing.Point(175, 261);
			this.picLoading.Name = "picLoading";
			this.picLoading.Size = new System.Drawing.Size(257, 51);
			this.picLoading.TabIndex = 1;
			this.picLoading.TabStop = false;
			this.picLoading.Visible = false;
			// 
			// picMiriTia
			// 
			this.picMiriTia.BackColor = System.Drawing.Color.Transparent;
			this.picMiriTia.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picMiriTia.Location = new System.Drawing.Point(310, 342);
			this.picMiriTia.Name = "picMiriTia";
			this.picMiriTia.Size = new System.Drawing.Size(146, 24);
			this.picMiriTia.TabIndex = 2;
			this.picMiriTia.TabStop = false;
			this.picMiriTia.Click += new System.EventHandler(this.picMiriTia_Click);
			// 
			// picHomePage
			// 
			this.picHomePage.BackColor = System.Drawing.Color.Transparent;
			this.picHomePage.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picHomePage.Location = new System.Drawing.Point(32, 225);
			this.picHomePage.Name = "picHomePage";
			this.picHomePage.Size = new System.Drawing.Size(331, 24);
			this.picHomePage.TabIndex = 3;
			this.picHomePage.TabStop = false;
			this.picHomePage.Click += new System.EventHandler(this.picHomePage_Click);
			// 
			// picDirectXLink
			// 
			this.picDirectXLink.BackColor = System.Drawing.Color.Transparent;
			this.picDirectXLink.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picDirectXLink.Location = new System.Drawing.Point(500, 168);
			this.picDirectXLink.Name = "picDirectXLink";
			this.picDirectXLink.Size = new System.Drawing.Size(46, 24);
			this.picDirectXLink.TabIndex = 4;
			this.picDirectXLink.TabStop = false;
			this.picDirectXLink.Click += new System.EventHandler(this.picDirectXLink_Click);
			// 
			// SplashScreenForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.White;
			this.BackgroundImage = global::prj3DFilesBrowser.Properties.Resources.SplashScreen1;
			this.ClientSize = new System.Drawing.Size(599, 399);
			this.Controls.Add(this.picDirectXLink);
			this.Controls.Add(this.picHomePage);
			this.Controls.Add(this.picMiriTia);
			this.Controls.Add(this.picLoading);
			this.Controls.Add(this.picStart);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "SplashScreenForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "3D Picture Browser v1.0";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SplashScreenForm_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.picStart)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picLoading)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picMiriTia)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picHomePage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picDirectXLink)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public SplashScreenForm()
		{
			// Required by Designer
			InitializeComponent();
		}
	
		private void picStart_Click(object sender, System.EventArgs e)
		{
			// Under Mono the click's mouse capture would otherwise take every mouse move of the 3D
			// window, which is started before this handler returns.
			picStart.Capture = false;
			// picLoading covers the area of picStart, so hiding one and showing the other replaces
			// the start button with the loading image.
			picStart.Visible = false;
			picLoading.Visible = true;
			picDirectXLink.Visible = false;
			picMiriTia.Visible = false;
			picHomePage.Visible = false;

			// DoEvents lets the form repaint the new visibility and the wait cursor before the 3D
			// browser is created on this same thread.
			this.Cursor = Cursors.WaitCursor;
			Application.DoEvents();

			c3DFilesBrowser f3DFilesBrowser = new c3DFilesBrowser();
			f3DFilesBrowser.Start();
		}

		private void picMiriTia_Click(object sender, System.EventArgs e)
		{
			// Passing a URL to Process.Start hands it to the system's default handler, usually a
			// browser.
			Process.Start("http://www.vendor.example");				
		}

		private void picDirectXLink_Click(object sender, System.EventArgs e)
		{
			Process.Start("http://www.vendor.example/3dpicturebrowser/directx.htm");				
		}

		private void picHomePage_Click(object sender, System.EventArgs e)
		{
			Process.Start("http://www.vendor.example/3dpicturebrowser");				
		}

		private void SplashScreenForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Escape ends the whole application, not just this form.
			if (e.KeyCode==Keys.Escape)
                        {
				Application.Exit();
                        }
		}

	}
}
