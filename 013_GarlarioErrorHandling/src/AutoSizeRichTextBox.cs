/*
 * Sizes itself and shows either RTF or plain text, preferring RTF, and can append more RTF on a
 * new line.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Garlario.ErrorHandling
{
	internal class AutoSizeRichTextBox : System.Windows.Forms.RichTextBox
	{
		public AutoSizeRichTextBox()
		{
            this.AutoSize = true;
		}

		public void SetTextOrRTF( string text, string rtf )
		{
			if( text == null && rtf == null )
			{
				return;
			}

			// Plain text is only a fallback; empty strings leave current content unchanged.
			if( rtf != null && rtf != string.Empty )
			{
				Rtf = rtf;
			}
			else
			{
				if( text != null && text != string.Empty )
				{
					this.Text = text;
				}
			}
		}



        public void AppendRTF( string rtf )
        {
            this.AppendText( Environment.NewLine );
            // An empty selection at the end makes SelectedRtf insert rather than replace.
            Select( TextLength, 0);
            this.SelectedRtf = rtf;
        }

		/// <summary>
		/// Without a base call, TextChanged is not raised.
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
		}
		
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // AutoSizeRichTextBox
            // 
            this.ResumeLayout(false);

		}
		#endregion
    }
}
