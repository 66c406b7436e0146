/*
 * Lets a user type a template, press Render and see the output for the connector's model in the
 * lower text box. The click handler passes the typed text through the caller's delegate to get a
 * template, renders it with RazorMethods against the stored model and trims the result.
 * InitializeComponent lays the three controls out top-down.
 */
using System;
using SeoTools.Razor;

namespace SeoTools.Connectors.UI
{
    public class UIRazorEditor : System.Windows.Forms.Form
    {
        public delegate string GetRazorTemplateDelegate(string razor);
        private ConnectorModel _model;
        private readonly GetRazorTemplateDelegate _getRazorTemplate;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.FlowLayoutPanel pnlMain;
        private System.Windows.Forms.TextBox txtRazor;
        private System.Windows.Forms.Button btnRender;
        private System.Windows.Forms.TextBox txtResult;

        public UIRazorEditor(ConnectorModel model, GetRazorTemplateDelegate getRazorTemplate)
        {
            InitializeComponent();
            // Applied after the layout is built, so the form does not stay above other windows and
            // appears in the taskbar.
            TopMost = false;
            ShowInTaskbar = true;
            _getRazorTemplate = getRazorTemplate;
            _model = model;
        }

        private void btnRender_Click(object sender, EventArgs e)
        {
            try
            {
                txtResult.Text = RazorMethods.Render(_getRazorTemplate(txtRazor.Text), _model).Trim();
            }
            catch (Exception ex)
            {
                // Render errors are reported, and the form stays open for another try.
                SeoToolsUtils.Error("Ouch!", ex: ex);
            }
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
            this.pnlMain = new System.Windows.Forms.FlowLayoutPanel();
            this.txtRazor = new System.Windows.Forms.TextBox();
            this.btnRender = new System.Windows.Forms.Button();
            this.txtResult = new System.Windows.Forms.TextBox();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.AutoSize = true;
            this.pnlMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlMain.Controls.Add(this.txtRazor);
            this.pnlMain.Controls.Add(this.btnRender);
            this.pnlMain.Controls.Add(this.txtResult);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Padding = new System.Windows.Forms.Padding(10);
            this.pnlMain.Size = new System.Drawing.Size(670, 690);
            this.pnlMain.TabIndex = 0;
            // 
            // txtRazor
            // 
            this.txtRazor.Location = new System.Drawing.Point(13, 13);
            this.txtRazor.Multiline = true;
            this.txtRazor.Name = "txtRazor";
            this.txtRazor.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtRazor.Size = new System.Drawing.Size(493, 178);
            this.txtRazor.TabIndex = 0;
            this.txtRazor.WordWrap = false;
            // 
            // btnRender
            // 
            this.btnRender.Location = new System.Drawing.Point(13, 197);
            this.btnRender.Name = "btnRender";
            this.btnRender.Size = new System.Drawing.Size(75, 30);
            this.btnRender.TabIndex = 1;
            this.btnRender.Text = "Render";
            this.btnRender.UseVisualStyleBackColor = true;
            this.btnRender.Click += new System.EventHandler(this.btnRender_Click);
            // 
            // txtResult
            // 
            this.txtResult.Location = new System.Drawing.Point(13, 233);
            this.txtResult.Multiline = true;
            this.txtResult.Name = "txtResult";
            this.txtResult.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtResult.Size = new System.Drawing.Size(493, 178);
            this.txtResult.TabIndex = 2;
            this.txtResult.WordWrap = false;
            // 
            // UIRazorEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(670, 690);
            this.Controls.Add(this.pnlMain);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UIRazorEditor";
            this.ShowIcon = false;
            this.Text = "Razor editor";
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
