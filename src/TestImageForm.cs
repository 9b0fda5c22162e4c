using System;
using System.Drawing;
using System.Windows.Forms;
using Neon.NeuroNet;

namespace TestConvNet {
    public class TestImageForm : Form {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds the current bitmap and predictions that both paint handlers read.
        /// </summary>
        private NeonForm.ImageSet iset = new NeonForm.ImageSet();

        public TestImageForm() {
            InitializeComponent();
        }


        // -------------------------------
        // On callback from MNISTparser proceed after record read.
        public void OnReadVolume(Volume v) {
            // The image panel is refreshed below so the new bitmap replaces the previous record at
            // once.
            iset.bmp.Dispose();
            iset.bmp = NeonForm.NNDrawer.MakeBitmap(v, 1);
            labelProgress.Text = "Read Volume";
            panelImage.Refresh();
        }


        // -------------------------------
        // On callback from MNISTparser proceed after MakeNet method in MNIST.NeuroNet
        public void OnMakeNet(Net net) {
            labelProgress.Text = "Make Net";
            panelImage.Refresh();
        }


        // -------------------------------
        // On callback from MNISTparser proceed after Forward of the Net
        public void OnForward(Volume vol) {
            labelProgress.Text = "Process Forward";
            panelImage.Refresh();
        }


        // -------------------------------
        // On callback from MNISTparser proceed after get prediction output of the Net and assign it to ImageSet
        public void OnPredictions(float[] predict) {
            iset.SetPrediction(predict);
            // The label is reset to -1 once predictions are stored, so the info panel shows this
            // record with no known label.
            iset.label = -1;
            labelProgress.Text = "Get Prediction";
            // Only the info panel is repainted here, since a prediction changes the text and not
            // the image.
            panelInfo.Refresh();
        }


        // -------------------------------
        // Resize Window and panels after release border.
        private void onResizeEndForm(object sender, EventArgs e)
        {
            panelInfo.Height = Height - panelInfo.Location.Y - 50;
            // The 28 px margin is 17 px of window border plus 11 px of scroll bar; the 50 px on
            // the heights keeps the panel bottoms inside the frame.
            panelImage.Width = Width - panelImage.Location.X - 28;        // ширина - 17 бордер, -11 полоса скролла
            panelImage.Height = Height - panelImage.Location.Y - 50;
        }


        // ---------------------
        // Paint panel with prediction infrmaion from ImageSet.
        private void onPaintInfo(object sender, PaintEventArgs e) {
            // Draws one entry per value in iset.predicts, so the count always follows the length
            // of the last prediction array.
            NeonForm.NNDrawer.DrawPredict(e.Graphics, 10, 10, iset, iset.predicts.Length);
        }


        // ---------------------
        // Paint the main panel current image bitmap and display it.
        private void onPaintImage(object sender, PaintEventArgs e) {
            // Paints nothing useful until OnReadVolume has set iset.bmp, since the first paint can
            // come before any record is read.
            e.Graphics.DrawImage(iset.bmp, Point.Empty);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.panelImage = new System.Windows.Forms.Panel();
            this.panelInfo = new System.Windows.Forms.Panel();
            this.labelProgress = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // panelImage
            // 
            this.panelImage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImage.Location = new System.Drawing.Point(151, 24);
            this.panelImage.Name = "panelImage";
            this.panelImage.Size = new System.Drawing.Size(471, 338);
            this.panelImage.TabIndex = 0;
            this.panelImage.Paint += new System.Windows.Forms.PaintEventHandler(this.onPaintImage);
            // 
            // panelInfo
            // 
            this.panelInfo.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelInfo.Location = new System.Drawing.Point(12, 24);
            this.panelInfo.Name = "panelInfo";
            this.panelInfo.Size = new System.Drawing.Size(133, 338);
            this.panelInfo.TabIndex = 1;
            this.panelInfo.Paint += new System.Windows.Forms.PaintEventHandler(this.onPaintInfo);
            // 
            // labelProgress
            // 
            this.labelProgress.AutoSize = true;
            this.labelProgress.Location = new System.Drawing.Point(12, 9);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(30, 12);
            this.labelProgress.TabIndex = 2;
            this.labelProgress.Text = "Start";
            // 
            // TestImageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.ClientSize = new System.Drawing.Size(634, 372);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.panelInfo);
            this.Controls.Add(this.panelImage);
            this.Name = "TestImageForm";
            this.Text = "TestImage";
            this.ResizeEnd += new System.EventHandler(this.onResizeEndForm);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel panelImage;
        private System.Windows.Forms.Panel panelInfo;
        private System.Windows.Forms.Label labelProgress;
    }
}
