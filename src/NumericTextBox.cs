using System;
using System.Windows.Forms;

namespace PortfolioManager.WinForms.Common
{
    /// <summary>
    /// Text box that holds a number.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        public virtual double DoubleValue
        {
            get { return double.Parse(this.Text); }
            set { this.Text = value.ToString(); }
        }
    }
}
