/*
 * Tests the Shares, Price and Total setup, built on a shown form with the same links and handlers
 * as the example. Each test drives the fields as a user would: TypeAndLeave focuses a field,
 * raises a key press through reflection, sets its text and moves focus to a plain text box. The
 * asserts check the worked-out text and its rounding to four decimal places. They also check
 * colour, which is blue for a worked-out value and black for a typed one or one set from code, and
 * which fields a key press clears.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace StockCalc
{
    /// <summary>
    /// Shares, Price and Total on a shown form, each worked out from the other two.
    /// </summary>
    public class CalculatedFieldsTests : IDisposable
    {
        /// <summary>
        /// OnKeyPress is protected on Control, so it is reached through reflection to raise a key
        /// press without a keyboard.
        /// </summary>
        static readonly MethodInfo OnKeyPress =
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);

        Form form = new Form();
        CalculatedFields shares = new CalculatedFields();
        CalculatedFields price = new CalculatedFields();
        CalculatedFields total = new CalculatedFields();
        /// <summary>
        /// This is not a calculated field; it only gives focus somewhere to go when a field is
        /// left.
        /// </summary>
        TextBox other = new TextBox();

        public CalculatedFieldsTests()
        {
            form.Controls.AddRange(new Control[] { shares, price, total, other });
            shares.AddAffectedField(price);
            shares.AddAffectedField(total);
            price.AddAffectedField(shares);
            price.AddAffectedField(total);
            total.AddAffectedField(shares);
            total.AddAffectedField(price);
            total.CalculateValue += delegate(CalculatedFields sender, EventArgs e)
            {
                sender.CalculatedValue = double.Parse(shares.DisplayValue) * double.Parse(price.DisplayValue);
            };
            price.CalculateValue += delegate(CalculatedFields sender, EventArgs e)
            {
                sender.CalculatedValue = double.Parse(total.DisplayValue) / double.Parse(shares.DisplayValue);
            };
            shares.CalculateValue += delegate(CalculatedFields sender, EventArgs e)
            {
                sender.CalculatedValue = double.Parse(total.DisplayValue) / double.Parse(price.DisplayValue);
            };
            // The form is shown so that Select moves focus between the controls.
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        static void PressKey(CalculatedFields field)
        {
            // Only the key press is raised here; the caller sets the text afterwards.
            OnKeyPress.Invoke(field, new object[] { new KeyPressEventArgs('1') });
        }

        /// <summary>Types text into the field as a user does, then leaves it.</summary>
        void TypeAndLeave(CalculatedFields field, string text)
        {
            field.Select();
            PressKey(field);
            field.Text = text;
            other.Select();
        }

        [Fact]
        public void TwoTypedFieldsWorkOutTheThird()
        {
            bool completed = false;
            shares.CalculationCompleted += delegate(CalculatedFields sender, EventArgs e) { completed = true; };

            TypeAndLeave(total, "1");
            TypeAndLeave(shares, "3");

            // Price is worked out as 1 / 3 and shown with four decimal places.
            Assert.Equal("0.3333", price.Text);
            Assert.Equal(Color.Blue, price.ForeColor);
            Assert.Equal(Color.Black, shares.ForeColor);
            Assert.Equal(Color.Black, total.ForeColor);
            Assert.True(completed);
        }

        [Fact]
        public void EmptiedFieldIsWorkedOutAgain()
        {
            TypeAndLeave(shares, "100");
            TypeAndLeave(price, "2.5");
            TypeAndLeave(total, "300");
            TypeAndLeave(price, "");

            // Price is worked out again as Total over Shares: 300 / 100 = 3.
            Assert.Equal("3", price.Text);
            Assert.Equal(Color.Blue, price.ForeColor);

            // A field that no link leads back to is worked out too.
            CalculatedFields doubled = new CalculatedFields();
            form.Controls.Add(doubled);
            total.AddAffectedField(doubled);
            doubled.CalculateValue += delegate(CalculatedFields sender, EventArgs e)
            {
                sender.CalculatedValue = double.Parse(total.DisplayValue) * 2;
            };
            TypeAndLeave(doubled, "");

            // Total 300 times 2 gives 600.
            Assert.Equal("600", doubled.Text);
        }

        [Fact]
        public void DoubleValueFromCodeIsFixedAndRecalcDependenciesWorksOutDownstreamAnew()
        {
            shares.DoubleValue = 100;
            price.DoubleValue = 2.5;
            // Total becomes 100 * 2.5 = 250.
            price.RecalcDependencies();
            Assert.Equal("250", total.Text);

            price.DoubleValue = 3.123456;
            Assert.Equal("3.1235", price.Text);
            // A value set from code stays black, like a typed value.
            Assert.Equal(Color.Black, price.ForeColor);

            price.RecalcDependencies();
            // Recalculating gives 100 * 3.123456 = 312.3456, shown in blue as a worked-out value.
            Assert.Equal("312.3456", total.Text);
            Assert.Equal(Color.Blue, total.ForeColor);
        }

        [Fact]
        public void KeyPressClearsCalculatedFieldsDownstreamAndKeepsFixedOnes()
        {
            TypeAndLeave(shares, "100");
            TypeAndLeave(price, "2.5");
            Assert.Equal("250", total.Text);

            // A key press in Shares clears the worked-out Total, while the typed Price stays.
            PressKey(shares);

            Assert.Equal("", total.Text);
            Assert.Equal("", total.DisplayValue);
            Assert.Equal("2.5", price.DisplayValue);
        }

        [Fact]
        public void BlankInputLeavesFieldBlank()
        {
            TypeAndLeave(shares, "100");

            Assert.Equal("", total.DisplayValue);
            // With only Shares given, Total and Price stay blank, and a blank field reads as 0
            // through DoubleValue.
            Assert.Equal(0, total.DoubleValue);
            Assert.Equal("", price.DisplayValue);
            Assert.Equal("", price.Text);
        }
    }
}
