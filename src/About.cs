/*
 * A fixed-size window built entirely in InitializeComponent: a label holding the program name sits
 * above an OK button, and the button's Click handler closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace petrinetsimulator
{
    /// <summary>
    /// The dialog that Form1's About menu shows: the program's name and a button that closes it.
    /// </summary>
    public class About : Form
    {
        private IContainer components = null;
        private Label lblName;
        private Button btnOk;

        public About()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // A form shown with ShowDialog is hidden rather than disposed when it is closed, so
            // the caller can still read it afterwards.
            Close();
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
            this.lblName = new Label();
            this.btnOk = new Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new Point(12, 15);
            this.lblName.Name = "lblName";
            this.lblName.Size = new Size(105, 13);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "PetriNet Simulator";
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(12, 40);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // About
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(200, 75);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblName);
            this.Name = "About";
            this.Text = "About";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
