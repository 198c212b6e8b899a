using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Garlario.Utilities.Gui {
  /// <summary>
  /// Summary description for ValidationResultsForm.
  /// </summary>
  public class ValidationResultsForm : System.Windows.Forms.Form {
    private System.Windows.Forms.Button uiButtonClose;
    private Garlario.Utilities.Gui.FileMarkerControl fileMarkerControl1;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// InitializeComponent has to run first because it creates fileMarkerControl1; calling
    /// SetupComponent before it would hit a null field.
    /// </summary>
    public ValidationResultsForm(System.Collections.ArrayList textStrings, Hashtable lineToErrortextHash) {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      //set up the file content and error messages line index dependency (error messages pops up in tooltip when mouse hoovers a line in marker control)
      fileMarkerControl1.SetupComponent(textStrings, lineToErrortextHash);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      // Managed components are released only on an explicit Dispose, never from the finalizer
      // path.
      if(disposing) {
        if(components != null) {
          components.Dispose();
        }
      }
      // Called on both paths so the base form can release its own resources.
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.uiButtonClose = new System.Windows.Forms.Button();
      this.fileMarkerControl1 = new Garlario.Utilities.Gui.FileMarkerControl();
      this.SuspendLayout();
      // 
      // uiButtonClose
      // 
      this.uiButtonClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      this.uiButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.uiButtonClose.Location = new System.Drawing.Point(564, 332);
      this.uiButtonClose.Name = "uiButtonClose";
      this.uiButtonClose.Size = new System.Drawing.Size(104, 24);
      this.uiButtonClose.TabIndex = 0;
      this.uiButtonClose.Text = "Close";
      this.uiButtonClose.Click += new System.EventHandler(this.uiButtonClose_Click);
      // 
      // fileMarkerControl1
      // 
      this.fileMarkerControl1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right);
      this.fileMarkerControl1.Location = new System.Drawing.Point(8, 8);
      this.fileMarkerControl1.Name = "fileMarkerControl1";
      this.fileMarkerControl1.Size = new System.Drawing.Size(656, 316);
      this.fileMarkerControl1.TabIndex = 1;
      // 
      // ValidationResultsForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(672, 362);
      this.Controls.Add(this.fileMarkerControl1);
      this.Controls.Add(this.uiButtonClose);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.MinimumSize = new System.Drawing.Size(432, 388);
      this.Name = "ValidationResultsForm";
      this.Text = "ValidationResultsForm";
      this.ResumeLayout(false);

    }
    #endregion

    private void uiButtonClose_Click(object sender, System.EventArgs e) {
      Close();
    }

  }


}
