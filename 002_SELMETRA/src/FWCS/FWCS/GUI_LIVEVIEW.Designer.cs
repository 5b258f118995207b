namespace FWCS.FWCS
{
    partial class GUI_LIVEVIEW
    {
        private System.ComponentModel.IContainer components = null;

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
            this.btnDone = new System.Windows.Forms.Button();
            this.panelLiveView = new System.Windows.Forms.Panel();
            this.labCloseBtn = new System.Windows.Forms.Label();
            this.panelLiveView.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnDone
            // 
            this.btnDone.BackColor = System.Drawing.Color.LightGray;
            this.btnDone.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDone.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnDone.Location = new System.Drawing.Point(882, 552);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new System.Drawing.Size(88, 40);
            this.btnDone.TabIndex = 8;
            this.btnDone.Text = "Done";
            this.btnDone.UseVisualStyleBackColor = false;
            this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
            // 
            // panelLiveView
            // 
            this.panelLiveView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelLiveView.Controls.Add(this.labCloseBtn);
            this.panelLiveView.Controls.Add(this.btnDone);
            this.panelLiveView.Location = new System.Drawing.Point(12, 0);
            this.panelLiveView.Name = "panelLiveView";
            this.panelLiveView.Size = new System.Drawing.Size(982, 606);
            this.panelLiveView.TabIndex = 9;
            this.panelLiveView.Paint += new System.Windows.Forms.PaintEventHandler(this.panelLiveView_Paint);
            this.panelLiveView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelLiveView_MouseMove);
            this.panelLiveView.Resize += new System.EventHandler(this.panelLiveView_Resize);
            // 
            // labCloseBtn
            // 
            this.labCloseBtn.Image = global::SELMETRA.Cyretro.Properties.Resources.liveViewX;
            this.labCloseBtn.Location = new System.Drawing.Point(951, 5);
            this.labCloseBtn.Name = "labCloseBtn";
            this.labCloseBtn.Size = new System.Drawing.Size(25, 23);
            this.labCloseBtn.TabIndex = 0;
            this.labCloseBtn.Click += new System.EventHandler(this.labCloseBtn_Click);
            // 
            // GUI_LIVEVIEW
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(994, 618);
            this.ControlBox = false;
            this.Controls.Add(this.panelLiveView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GUI_LIVEVIEW";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.GUI_LIVEVIEW_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.GUI_LIVEVIEW_Paint);
            this.panelLiveView.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Timer timLiveTimer;
        private System.Windows.Forms.Button btnDone;
        private System.Windows.Forms.Panel panelLiveView;
        private System.Windows.Forms.Label labCloseBtn;
    }
}
