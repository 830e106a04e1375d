/*
 * Implements a numeric text box whose value is either typed by the user (fixed, shown black) or
 * produced by a CalculateValue handler (calculated, shown blue), and passes changes on through a
 * graph of dependent fields. Each field keeps a list of the fields that depend on it. Typing into
 * a field clears every non-fixed field reachable through that list. Leaving the field or assigning
 * a value walks the same reachable set and asks each non-fixed field to recompute. The raw value
 * is kept as a string in _Value, while Text shows a trimmed form, and CalculationCompleted fires
 * on the field that started each pass.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PortfolioManager.WinForms.Common;
using System.ComponentModel;
using System.Collections.Generic;

using PortfolioUtils.Common;
using PortfolioUtils.Common.Utils;

namespace StockCalc
{
    class CalculatedFields : NumericTextBox
    {
        public delegate void CalculateValueDelegate(CalculatedFields Sender, EventArgs e);
        
        /// <summary>
        /// Holds direct dependents only; buildAffectedList follows them transitively, so a field
        /// added twice is still visited once.
        /// </summary>
        List<CalculatedFields> AffectedFields = new List<CalculatedFields>();
        public event CalculateValueDelegate CalculateValue;
        public event CalculateValueDelegate CalculationCompleted;
        public enum FieldType {ftFixed, ftCalculated, ftNone };

        /// <summary>
        /// An empty string means no value, and CalcValue raises CalculateValue only while this is
        /// empty.
        /// </summary>
        private string _Value = "";

        public bool _Calculated = true;

        public FieldType fieldType = FieldType.ftNone;

        public CalculatedFields(IContainer container)
        {
            container.Add(this);
            this.Leave += new System.EventHandler(this.tb_Leave);
            this.Enter += new System.EventHandler(this.tb_Enter);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(CalculatedField_KeyPress);
            this.TextAlign = HorizontalAlignment.Right;
        }
        public CalculatedFields()
        {
            this.Leave += new System.EventHandler(this.tb_Leave);
            this.Enter += new System.EventHandler(this.tb_Enter);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(CalculatedField_KeyPress);
            this.TextAlign = HorizontalAlignment.Right;
        }
        /// <summary>
        /// Any keystroke marks this field as user-fixed, so the clear that follows skips it but
        /// still clears its non-fixed dependents, removing stale results while the user types.
        /// </summary>
        void CalculatedField_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (fieldType != FieldType.ftFixed)
            {
                fieldType = FieldType.ftFixed;
                SetFontColor();
            }
            ClearAffectedCalculatedFields();
        }
        void tb_Enter(object sender, EventArgs e)
        {
        }
        public void RecalcDependencies()
        {
            ClearAffectedCalculatedFields();
            recalcDependencies();
        }
        /// <summary>
        /// An empty box is reset to unset and gets a chance to be refilled by its own handler
        /// before dependents recompute; non-empty text is stored raw through DisplayValue, which
        /// also triggers the recalculation.
        /// </summary>
        void tb_Leave(object sender, EventArgs e)
        {
            if (this.Text == "")
            {
                ClearAffectedCalculatedFields();
                ClearField( true);
                recalcDependencies();
            }
            else
            {
                DisplayValue = Text;
            }
        }
      
        void SetFontColor()
        {
            if (fieldType == FieldType.ftFixed)
            {
                this.ForeColor = Color.Black;
            }
            else
            {
                this.ForeColor = Color.Blue;
            }
        }

        public bool Calculated { 
            // True for both fixed and calculated fields, false only for ftNone.
            get { return (this.fieldType == FieldType.ftNone ? false : true); } 
            set { _Calculated = value; SetFontColor(); }
        }


        public double CalculatedValue
        {
            set
            {
                // Comparing string forms stops a cascade when a handler assigns the same value
                // again: assigning 2.5 twice recalculates only once.
                if (_Value != value.ToString())
                {
                    _Value = value.ToString();
                    this.Text = Utils.trimDecPlaces(DoubleValue);
                    fieldType = FieldType.ftCalculated;
                    recalcDependencies();
                }
            }
        }

        /// <summary>
        /// Parses the raw string, so an empty or non-numeric value reads as 0 instead of throwing.
        /// </summary>
        public override double DoubleValue
        {
            get
            {
                try
                {
                    return double.Parse(_Value);
                }
                catch
                {
                    return 0;
                }
                
            }
            // Marks the field fixed but does not recalculate dependents.
            set
            {
                base.DoubleValue = value;
                _Value = value.ToString();
                fieldType = FieldType.ftFixed;
                SetFontColor();
                this.Text = Utils.trimDecPlaces(DoubleValue);
            }
        }
        public void AddAffectedField(CalculatedFields field)
        {
            AffectedFields.Add(field);
        }
        /// <summary>
        /// Clearing first forces the handler to run. A FormatException from the handler leaves the
        /// field empty, and other exceptions propagate.
        /// </summary>
        private void CalcValue(bool Clear)
        {
            if (Clear)
            {
                _Value = "";
                fieldType = FieldType.ftNone;
            }
            if (_Value == "" && CalculateValue != null)
            {
                try
                {
                    CalculateValue(this, null);
                }
                catch (FormatException)
                {
                    _Value = "";
                }
                
            }
        }

        public string DisplayValue
        {
            get
            {
                // Calculated fields emptied by a clear are recomputed lazily on first read.
                if (_Value == "" && fieldType == FieldType.ftCalculated) CalcValue(false);
                return _Value;
            }
            set
            {
                _Value = value;
                recalcDependencies();
            }
        }
        public void ClearField( bool recalc)
        {
            fieldType = FieldType.ftNone;
            Text = "";
            _Value = "";
            SetFontColor();
            if (recalc)
            {
                CalcValue(true);
            }
        }

        /// <summary>
        /// Fixed fields keep their values, but the list is built from this field regardless, so
        /// non-fixed fields beyond a fixed one are still cleared.
        /// </summary>
        private void ClearAffectedCalculatedFields()
        {
            if (fieldType != FieldType.ftFixed)
            {
                ClearField(false);
            }

            List<CalculatedFields> clearList = new List<CalculatedFields>();
            buildAffectedList(clearList);
            foreach (CalculatedFields f in clearList)
            {
                if (f.fieldType != FieldType.ftFixed)
                {
                    f.ClearField(false);
                }
            }
        }

        /// <summary>
        /// clearList doubles as the visited set, so cycles terminate. If A affects B and C, and B
        /// affects C, A yields [B, C].
        /// </summary>
        private List<CalculatedFields> buildAffectedList(List<CalculatedFields> clearList)
        {
            foreach (CalculatedFields f in AffectedFields)
            {
                if (!clearList.Contains(f))
                {
                    clearList.Add(f);
                    f.buildAffectedList(clearList);
                }
            }
            return clearList;
        }
        /// <summary>
        /// CalcValue(false) calls a handler only for fields whose value is still empty, so fields
        /// that already hold a value are left alone.
        /// </summary>
        private void recalcDependencies()
        {
            List<CalculatedFields> recalcList = new List<CalculatedFields>();
            buildAffectedList(recalcList);

            foreach (CalculatedFields f in recalcList)
            {
                if (f.fieldType != FieldType.ftFixed)
                {
                    f.CalcValue(false);
                }
            }

            // Fires once per pass on the originating field, even when nothing was recomputed.
            if (CalculationCompleted != null)
            {
                CalculationCompleted(this, new EventArgs());
            }
        }

    }
}
