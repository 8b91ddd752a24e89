/*
 * Reads and changes the state of one Windows service through ServiceController. Every action
 * builds a fresh controller, and Start and Stop always end by calling showstatus, so the label is
 * re-read whether the action succeeded or not.
 */
using System;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;

namespace WindowsFormsApplication2
{
    /// <summary>
    /// Service Control: shows the state of the service "newPDUservice" and starts or stops it the
    /// way login_Load does (ServiceController, then WaitForStatus with a 10 s timeout). Errors
    /// are shown, not thrown. The caller re-reads the poll period when this form closes.
    /// </summary>
    public class servicecontrol : System.Windows.Forms.Form
    {
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.ComponentModel.IContainer components = null;

        public servicecontrol()
        {
            InitializeComponent();
        }

        private void servicecontrol_Load(object sender, EventArgs e)
        {
            showstatus();
        }

        /// <summary>
        /// Puts the service's current status in labelStatus ("Unknown" if it cannot be read).
        /// </summary>
        private void showstatus()
        {
            try
            {
                // A new controller plus Refresh reads the status as it is right now. Reading
                // Status for a service that does not exist throws, which lands in the catch.
                ServiceController service = new ServiceController("newPDUservice");
                service.Refresh();
                labelStatus.Text = service.Status.ToString();
            }
            catch (Exception ex)
            {
                labelStatus.Text = "Unknown";
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Start: starts the service and waits up to 10 s for Running.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                ServiceController service = new ServiceController("newPDUservice");
                TimeSpan timeout = TimeSpan.FromMilliseconds(10000);
                // Start throws if the service is already running or cannot be started.
                // WaitForStatus throws once 10 s pass without reaching Running, and both end in
                // the catch.
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // Runs after a failure too, so the label shows the state actually reached, such as
            // StartPending after a timeout.
            showstatus();
        }

        /// <summary>
        /// Stop: stops the service and waits up to 10 s for Stopped.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                ServiceController service = new ServiceController("newPDUservice");
                TimeSpan timeout = TimeSpan.FromMilliseconds(10000);
                // Stop throws if the service is not running; a stop that does not reach Stopped
                // within 10 s throws from WaitForStatus.
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // The status is re-read here even when the stop failed.
            showstatus();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Label1 = new System.Windows.Forms.Label();
            this.labelStatus = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(14, 25);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(150, 15);
            this.Label1.TabIndex = 0;
            this.Label1.Text = "PDU Service (newPDUservice):";
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Location = new System.Drawing.Point(200, 25);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(0, 15);
            this.labelStatus.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(14, 65);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(87, 29);
            this.button1.TabIndex = 2;
            this.button1.Text = "Start";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(121, 65);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(87, 29);
            this.button2.TabIndex = 3;
            this.button2.Text = "Stop";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(228, 65);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(87, 29);
            this.button3.TabIndex = 4;
            this.button3.Text = "close";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // servicecontrol
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(330, 110);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button3);
            this.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "servicecontrol";
            this.Text = "Service Control";
            this.Load += new System.EventHandler(this.servicecontrol_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
