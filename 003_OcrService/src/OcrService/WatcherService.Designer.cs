namespace OcrService
{
    partial class WatcherService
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.fsw = new System.IO.FileSystemWatcher();
            this.eventLog = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.fsw)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog)).BeginInit();
            // 
            // fsw
            // 
            this.fsw.EnableRaisingEvents = true;
            this.fsw.Filter = "output.pdf";
            this.fsw.IncludeSubdirectories = true;
            // 
            // eventLog
            // 
            this.eventLog.Log = "Application";
            this.eventLog.Source = "xpressScanOcr";
            // 
            // WatcherService
            // 
            this.ServiceName = "xpressScanOcr";
            ((System.ComponentModel.ISupportInitialize)(this.fsw)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog)).EndInit();

        }

        #endregion
    }
}
