/*
 * Builds a form with three calculated fields, Shares, Price and Total, and wires each one to the
 * other two. Every field lists the other two as affected fields. Each also gets a CalculateValue
 * handler that parses the other two fields' DisplayValue and writes its result to
 * sender.CalculatedValue: Total is Shares times Price, Price is Total over Shares, and Shares is
 * Total over Price.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace StockCalc
{
    /// <summary>
    /// Example form: Shares, Price and Total, where any two give the third.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form();
            form.Text = "StockCalc";

            CalculatedFields shares = AddField(form, "Shares", 0);
            CalculatedFields price = AddField(form, "Price", 1);
            CalculatedFields total = AddField(form, "Total", 2);

            // Each field names both of the others, so the links run both ways among all three.
            shares.AddAffectedField(price);
            shares.AddAffectedField(total);
            price.AddAffectedField(shares);
            price.AddAffectedField(total);
            total.AddAffectedField(shares);
            total.AddAffectedField(price);

            total.CalculateValue += delegate(CalculatedFields sender, EventArgs e)
            {
                // With Shares at 100 and Price at 2.5, this sets Total to 250.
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

            Application.Run(form);
        }

        static CalculatedFields AddField(Form form, string name, int row)
        {
            Label label = new Label();
            label.Text = name;
            // Rows are 30 pixels apart, and each label sits three pixels below its field: row 1
            // puts the label at y 43 and the field at y 40.
            label.Location = new Point(10, 13 + row * 30);
            label.AutoSize = true;
            form.Controls.Add(label);

            CalculatedFields field = new CalculatedFields();
            field.Location = new Point(80, 10 + row * 30);
            form.Controls.Add(field);
            return field;
        }
    }
}
