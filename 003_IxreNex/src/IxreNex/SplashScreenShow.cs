/*
 * Shows a splash form that fades in from transparent on a WinForms timer. Any close request is
 * cancelled and turned into a fade-out instead. When opacity reaches zero, the whole application
 * exits. The tick handler and the closing handler share the timer, the fading flag and the opacity
 * level.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IxreNex
{
	public class SplashScreenShow : Form
	{
		private bool closeAllowed;

		private IContainer container = new Container();

		private double opacityLevel;

		private System.Windows.Forms.Timer timer1;

		private bool fadingIn;

		public static bool WillNavigate = true;

		private IContainer components;

		public PictureBox pictureBox1;

		public SplashScreenShow()
		{
			this.InitializeComponent();
			// Every close attempt, including the user's, goes through this handler and so through
			// the fade-out.
			base.FormClosing += this.SplashScreenShow_FormClosing;
			base.ResumeLayout(false);
			this.timer1 = new System.Windows.Forms.Timer(this.container);
			this.timer1.Enabled = true;
			this.timer1.Tick += this.timer1_Tick;
			this.fadingIn = true;
			// Starts fully transparent, and the first tick raises the level to 0.1.
			base.Opacity = 0.0;
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			if (this.fadingIn)
			{
				this.opacityLevel += 0.1;
				this.FadeInStep();
				return;
			}
			this.opacityLevel -= 0.1;
			this.FadeOutStep();
		}

		private void FadeOutStep()
		{
			// A level left above 1.1 by the fade-in is skipped, so visible fading starts once
			// decrements bring it into range.
			if (this.opacityLevel <= 1.1 && this.opacityLevel > 0.0)
			{
				base.Opacity = this.opacityLevel;
				base.Refresh();
				return;
			}
			if (this.opacityLevel <= 0.0)
			{
				// This is set before Application.Exit so that the FormClosing raised by Exit is
				// not cancelled again.
				this.closeAllowed = true;
				Application.Exit();
			}
		}

		private void FadeInStep()
		{
			if (this.opacityLevel <= 1.1)
			{
				base.Opacity = this.opacityLevel;
				base.Refresh();
				return;
			}
			// Once the level passes 1.1 the timer stops and the form stays opaque until a close
			// request restarts it.
			this.timer1.Enabled = false;
		}

		private void SplashScreenShow_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.closeAllowed)
			{
				return;
			}
			e.Cancel = true;
			// Switching the direction and re-enabling the timer makes the next tick begin lowering
			// the opacity.
			this.fadingIn = false;
			this.timer1.Enabled = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private static string LookupText(int id)
		{
			return StringResources.StringTable.Get(id);
		}

		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			base.SuspendLayout();
			this.pictureBox1.Dock = DockStyle.Fill;
			this.pictureBox1.Location = new Point(0, 0);
			this.pictureBox1.Name = LookupText(18534);
			this.pictureBox1.Size = new Size(282, 253);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			base.AutoScaleDimensions = new SizeF(8f, 16f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(282, 253);
			base.Controls.Add(this.pictureBox1);
			base.Name = LookupText(18560);
			this.Text = LookupText(18560);
			((ISupportInitialize)this.pictureBox1).EndInit();
			base.ResumeLayout(false);
		}
	}
}
