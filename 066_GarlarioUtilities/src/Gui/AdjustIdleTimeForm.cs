/*
 * Shows a dialog where the user picks an idle-time threshold in minutes with a slider. The
 * constructor validates the incoming value, sets up the slider and label, and fits the tick
 * spacing to the maximum. Moving the slider updates _currentValue and the label. Accept and Cancel
 * only hide the form, so the same instance can be shown again. The caller reads CurrentValue
 * afterwards: Accept keeps the slider value, and Cancel rolls back to the last accepted one.
 */
namespace Garlario.Utilities.Gui
{
	public class AdjustIdleTimeForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button uiButtonOk;
		private System.Windows.Forms.Button uiButtonCancel;
		private System.Windows.Forms.GroupBox uiGroupBoxTracker;
		private System.Windows.Forms.TrackBar uiTrackBarIdleTime;
		private System.Windows.Forms.Label uiLabelTrackValue;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Last accepted value; Cancel restores to it.
		/// </summary>
		private int _oldValue;
		private int _currentValue = 1;
		
		public int CurrentValue
		{
			get
			{
				return _currentValue;
			}
		}
		
		public AdjustIdleTimeForm(uint oldIdleTime, uint maxIdleTimeInMinutes)
		{
			if (oldIdleTime > maxIdleTimeInMinutes)
			{
				throw new System.ArgumentException("Parameter 'oldIdleTime' (" + oldIdleTime + ") must NOT be greater than parameter 'maxIdleTimeInMinutes' (" + maxIdleTimeInMinutes + ")");
			}

			this.InitializeComponent();
			
			_oldValue = (int) oldIdleTime;
			// Zero becomes 1 because the slider minimum is 1.
			if (_oldValue == 0)
			{
				_oldValue = 1;
			}

			_currentValue = _oldValue;
			if (_oldValue > 1)
			{
				uiLabelTrackValue.Text = "Idle time:  " + _oldValue + " minutes.";
			}
			else
			{
				uiLabelTrackValue.Text = "Idle time:  " + _oldValue + " minute.";
			}
			
			// Setting Value outside the designer range of 1–30 throws, so Maximum is raised first
			// when the old value exceeds 30.
			if (_oldValue > uiTrackBarIdleTime.Maximum)
			{
				uiTrackBarIdleTime.Maximum = _oldValue;
			}

			uiTrackBarIdleTime.Value = _oldValue;
			if (maxIdleTimeInMinutes <= 60)
			{
				uiTrackBarIdleTime.TickFrequency = 1;
			}
			else if (maxIdleTimeInMinutes <= 200)
			{
				uiTrackBarIdleTime.TickFrequency = 5;
			}
			else if (maxIdleTimeInMinutes <= 800)
			{
				uiTrackBarIdleTime.TickFrequency = 10;
			}
			else
			{
				// For example, a maximum of 1000 gives a tick every 1000 / 200 = 5 minutes.
				uiTrackBarIdleTime.TickFrequency = (int) maxIdleTimeInMinutes / 200;
			}

			uiTrackBarIdleTime.Maximum = (int) maxIdleTimeInMinutes;
		}
		
		
		protected override void Dispose(bool disposing)
		{
			// Clean up any resources being used.
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		
		#region Windows Form Designer generated code
		
		
		private void InitializeComponent()
		{
			uiButtonOk = new System.Windows.Forms.Button();
			uiButtonCancel = new System.Windows.Forms.Button();
			uiGroupBoxTracker = new System.Windows.Forms.GroupBox();
			uiLabelTrackValue = new System.Windows.Forms.Label();
			uiTrackBarIdleTime = new System.Windows.Forms.TrackBar();
			uiGroupBoxTracker.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)uiTrackBarIdleTime).BeginInit();
			SuspendLayout();
			//
			// buttonOk
			//
			this.uiButtonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.uiButtonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.uiButtonOk.Location = new System.Drawing.Point(103, 136);
			this.uiButtonOk.Name = "uiButtonOk";
			this.uiButtonOk.Size = new System.Drawing.Size(72, 24);
			this.uiButtonOk.TabIndex = 0;
			this.uiButtonOk.Text = "Accept";
			this.uiButtonOk.Click += new System.EventHandler(this.uiButtonOk_Click);
			//
			// buttonCancel
			//
			this.uiButtonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.uiButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.uiButtonCancel.Location = new System.Drawing.Point(263, 136);
			this.uiButtonCancel.Name = "uiButtonCancel";
			this.uiButtonCancel.Size = new System.Drawing.Size(72, 24);
			this.uiButtonCancel.TabIndex = 1;
			this.uiButtonCancel.Text = "Cancel";
			this.uiButtonCancel.Click += new System.EventHandler(this.uiButtonCancel_Click);
			//
			// groupBoxTracker
			//
			this.uiGroupBoxTracker.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right))));
			this.uiGroupBoxTracker.Controls.Add(this.uiLabelTrackValue);
			this.uiGroupBoxTracker.Controls.Add(this.uiTrackBarIdleTime);
			this.uiGroupBoxTracker.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.uiGroupBoxTracker.Location = new System.Drawing.Point(8, 8);
			this.uiGroupBoxTracker.Name = "uiGroupBoxTracker";
			this.uiGroupBoxTracker.Size = new System.Drawing.Size(416, 112);
			this.uiGroupBoxTracker.TabIndex = 3;
			this.uiGroupBoxTracker.TabStop = false;
			this.uiGroupBoxTracker.Text = "use track slider to adust idle time";
			//
			// labelTrackValue
			//
			this.uiLabelTrackValue.Location = new System.Drawing.Point(16, 80);
			this.uiLabelTrackValue.Name = "uiLabelTrackValue";
			this.uiLabelTrackValue.Size = new System.Drawing.Size(128, 16);
			this.uiLabelTrackValue.TabIndex = 4;
			this.uiLabelTrackValue.Text = "Idle time: 1 minutes";
			//
			// trackBarIdleTime
			//
			this.uiTrackBarIdleTime.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right))));
			this.uiTrackBarIdleTime.Location = new System.Drawing.Point(8, 24);
			this.uiTrackBarIdleTime.Maximum = 30;
			this.uiTrackBarIdleTime.Minimum = 1;
			this.uiTrackBarIdleTime.Name = "uiTrackBarIdleTime";
			this.uiTrackBarIdleTime.Size = new System.Drawing.Size(400, 45);
			this.uiTrackBarIdleTime.TabIndex = 3;
			this.uiTrackBarIdleTime.Value = 1;
			this.uiTrackBarIdleTime.Scroll += new System.EventHandler(this.uiTrackBarIdleTime_Scroll);
			//
			// AdjustIdleTimeForm
			//
			AcceptButton = this.uiButtonOk;
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(434, 168);
			this.Controls.Add(this.uiGroupBoxTracker);
			this.Controls.Add(this.uiButtonCancel);
			this.Controls.Add(this.uiButtonOk);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AdjustIdleTimeForm";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Adjust idle time threshold";
			uiGroupBoxTracker.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)uiTrackBarIdleTime).EndInit();
			ResumeLayout(false);
		}
		
		#endregion
		
		private void uiButtonOk_Click(object sender, System.EventArgs e)
		{
			this.Hide();
			// Records the accepted value so a later Cancel returns here rather than to the
			// constructor's value.
			_oldValue = _currentValue;
		}

		
		private void uiButtonCancel_Click(object sender, System.EventArgs e)
		{
			this.Hide();
			_currentValue = _oldValue;
			uiTrackBarIdleTime.Value = _oldValue;
			// Setting Value in code does not raise Scroll, so the handler is called directly to
			// refresh _currentValue and the label.
			uiTrackBarIdleTime_Scroll(sender, e);
		}

		
		private void uiTrackBarIdleTime_Scroll(object sender, System.EventArgs e)
		{
			_currentValue = uiTrackBarIdleTime.Value;
			if (_currentValue > 1)
			{
				uiLabelTrackValue.Text = "Idle time:  " + _currentValue + " minutes.";
			}
			else
			{
				uiLabelTrackValue.Text = "Idle time:  " + _currentValue + " minute.";
			}
		}
	}
}
