namespace Sage200_SDK_Orders
{
    partial class ImportWindow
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
            this.display = new System.Windows.Forms.RichTextBox();
            this.buttonOrders = new System.Windows.Forms.Button();
            this.buttonListCompanies = new System.Windows.Forms.Button();
            this.buttonQuotes = new System.Windows.Forms.Button();
            this.buttonCredits = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // display
            // 
            this.display.Location = new System.Drawing.Point(61, 179);
            this.display.Name = "display";
            this.display.Size = new System.Drawing.Size(676, 209);
            this.display.TabIndex = 1;
            this.display.Text = "";
            // 
            // buttonOrders
            // 
            this.buttonOrders.Location = new System.Drawing.Point(328, 41);
            this.buttonOrders.Name = "buttonOrders";
            this.buttonOrders.Size = new System.Drawing.Size(171, 60);
            this.buttonOrders.TabIndex = 2;
            this.buttonOrders.Text = "Import Orders";
            this.buttonOrders.UseVisualStyleBackColor = true;
            this.buttonOrders.Click += new System.EventHandler(this.ButtonPostSales_Click);
            // 
            // buttonListCompanies
            // 
            this.buttonListCompanies.Location = new System.Drawing.Point(61, 41);
            this.buttonListCompanies.Name = "buttonListCompanies";
            this.buttonListCompanies.Size = new System.Drawing.Size(171, 60);
            this.buttonListCompanies.TabIndex = 3;
            this.buttonListCompanies.Text = "List Companies";
            this.buttonListCompanies.UseVisualStyleBackColor = true;
            this.buttonListCompanies.Click += new System.EventHandler(this.ButtonListCompanies_Click);
            // 
            // buttonQuotes
            // 
            this.buttonQuotes.Location = new System.Drawing.Point(328, 107);
            this.buttonQuotes.Name = "buttonQuotes";
            this.buttonQuotes.Size = new System.Drawing.Size(171, 60);
            this.buttonQuotes.TabIndex = 3;
            this.buttonQuotes.Text = "Import Quotes";
            this.buttonQuotes.UseVisualStyleBackColor = true;
            this.buttonQuotes.Click += new System.EventHandler(this.ButtonPostQuotes_Click);
            // 
            // buttonCredits
            // 
            this.buttonCredits.Location = new System.Drawing.Point(566, 41);
            this.buttonCredits.Name = "buttonCredits";
            this.buttonCredits.Size = new System.Drawing.Size(171, 60);
            this.buttonCredits.TabIndex = 3;
            this.buttonCredits.Text = "Import Credits";
            this.buttonCredits.UseVisualStyleBackColor = true;
            this.buttonCredits.Click += new System.EventHandler(this.ButtonPostCredits_Click);
            // 
            // ImportWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.buttonOrders);
            this.Controls.Add(this.buttonListCompanies);
            this.Controls.Add(this.buttonQuotes);
            this.Controls.Add(this.buttonCredits);
            this.Controls.Add(this.display);
            this.Name = "ImportWindow";
            this.Text = "Telrenix Sage 200 UK Order importer";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RichTextBox display;
        private System.Windows.Forms.Button buttonOrders;
        private System.Windows.Forms.Button buttonQuotes;
        private System.Windows.Forms.Button buttonCredits;
        private System.Windows.Forms.Button buttonListCompanies;
    }
}
