/*
 * List entry for a product, shown as its name and GTIN joined by a dash.
 */
namespace HonestSign.Models
{
    public class GtinComboBoxItem
    {
        public string Name { get; private set; }
        public string GTIN { get; private set; }

        public GtinComboBoxItem(string name, string gtin)
        {
            this.Name = name;
            this.GTIN = gtin;
        }

        public override string ToString()
        {
            // ("Milk", "04600000000000") displays as "Milk - 04600000000000".
            return $"{Name} - {GTIN}";
        }
    }
}
