namespace cupd
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.label1 = new System.Windows.Forms.Label();
            this.iPanel = new System.Windows.Forms.Panel();
            this.iWorker = new System.ComponentModel.BackgroundWorker();
            this.iSplitContainer = new System.Windows.Forms.SplitContainer();
            this.iListBox = new System.Windows.Forms.ListBox();
            this.iMainPanel = new System.Windows.Forms.Panel();
            this.iExitButton = new System.Windows.Forms.Button();
            this.iPanel.SuspendLayout();
            this.iSplitContainer.Panel1.SuspendLayout();
            this.iSplitContainer.Panel2.SuspendLayout();
            this.iSplitContainer.SuspendLayout();
            this.iMainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(11, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(293, 25);
            this.label1.TabIndex = 0;
            this.label1.Text = "Performing update, please wait...";
            // 
            // iPanel
            // 
            this.iPanel.Controls.Add(this.label1);
            this.iPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.iPanel.Location = new System.Drawing.Point(0, 0);
            this.iPanel.Name = "iPanel";
            this.iPanel.Size = new System.Drawing.Size(311, 173);
            this.iPanel.TabIndex = 1;
            // 
            // iWorker
            // 
            this.iWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.iWorker_DoWork);
            this.iWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.iWorker_RunWorkerCompleted);
            // 
            // iSplitContainer
            // 
            this.iSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.iSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.iSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.iSplitContainer.Name = "iSplitContainer";
            this.iSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // iSplitContainer.Panel1
            // 
            this.iSplitContainer.Panel1.Controls.Add(this.iPanel);
            this.iSplitContainer.Panel1MinSize = 45;
            // 
            // iSplitContainer.Panel2
            // 
            this.iSplitContainer.Panel2.Controls.Add(this.iExitButton);
            this.iSplitContainer.Panel2.Controls.Add(this.iListBox);
            this.iSplitContainer.Panel2Collapsed = true;
            this.iSplitContainer.Size = new System.Drawing.Size(311, 43);
            this.iSplitContainer.SplitterDistance = 45;
            this.iSplitContainer.TabIndex = 2;
            // 
            // iListBox
            // 
            this.iListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.iListBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.iListBox.FormattingEnabled = true;
            this.iListBox.HorizontalScrollbar = true;
            this.iListBox.IntegralHeight = false;
            this.iListBox.Location = new System.Drawing.Point(0, 0);
            this.iListBox.Name = "iListBox";
            this.iListBox.Size = new System.Drawing.Size(311, 100);
            this.iListBox.TabIndex = 0;
            // 
            // iMainPanel
            // 
            this.iMainPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.iMainPanel.Controls.Add(this.iSplitContainer);
            this.iMainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.iMainPanel.Location = new System.Drawing.Point(0, 0);
            this.iMainPanel.Name = "iMainPanel";
            this.iMainPanel.Size = new System.Drawing.Size(313, 45);
            this.iMainPanel.TabIndex = 3;
            // 
            // iExitButton
            // 
            this.iExitButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.iExitButton.Location = new System.Drawing.Point(0, 101);
            this.iExitButton.Name = "iExitButton";
            this.iExitButton.Size = new System.Drawing.Size(311, 23);
            this.iExitButton.TabIndex = 1;
            this.iExitButton.Text = "Exit updater";
            this.iExitButton.UseVisualStyleBackColor = true;
            this.iExitButton.Click += new System.EventHandler(this.iExitButton_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(313, 45);
            this.Controls.Add(this.iMainPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Application updater";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.iPanel.ResumeLayout(false);
            this.iPanel.PerformLayout();
            this.iSplitContainer.Panel1.ResumeLayout(false);
            this.iSplitContainer.Panel2.ResumeLayout(false);
            this.iSplitContainer.ResumeLayout(false);
            this.iMainPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel iPanel;
        private System.ComponentModel.BackgroundWorker iWorker;
        private System.Windows.Forms.SplitContainer iSplitContainer;
        private System.Windows.Forms.ListBox iListBox;
        private System.Windows.Forms.Panel iMainPanel;
        private System.Windows.Forms.Button iExitButton;
    }
}
