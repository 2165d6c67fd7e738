/*
 * A masked text box for license codes that uppercases and filters each typed character and
 * rechecks the whole code on every text change, raising PropertyChanged only when validity flips.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Common.Utils;

namespace SimplePacking.License
{
    public class CodeTextBox : MaskedTextBox, INotifyPropertyChanged
    {
        public bool CodeValid
        {
			get => m_isValid;
			private set
            {
                // Skipping equal values means listeners hear only real transitions, not every
                // keystroke.
                if (m_isValid == value)
                    return;
                m_isValid = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CodeValid)));
            }
		}

        private bool m_isValid;

        private IContainer components;

        public CodeTextBox()
        {
            InitializeComponent();
            // Each C accepts any character or none, so OnKeyPress does the actual filtering.
            Mask = "CCCCC-CCCCC-CCCCC-CCCCC-CCCCC";
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Control keys such as backspace go straight to the base class.
            if (!Char.IsControl(e.KeyChar))
            {
                e.KeyChar = Char.ToUpper(e.KeyChar);
                e.Handled = !Common.Utils.Utils.IsValidChar(e.KeyChar);
                // Returning before the base call drops the rejected character.
                if (e.Handled)
                    return;
            }
            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            CodeValid = Common.Utils.Utils.CheckLicenseCode(Text);
            base.OnTextChanged(e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            ResumeLayout(false);
        }
    }
}
