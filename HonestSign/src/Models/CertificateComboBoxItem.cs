/*
 * Wraps a certificate for a list control; ToString, and FriendlyName through it, show the issuer,
 * subject and validity dates separated by spaces.
 */
using System.Security.Cryptography.X509Certificates;

namespace HonestSign.Models
{
    public class CertificateComboBoxItem
    {
        public X509Certificate2 X509Certificate2 { get; private set; }

        public CertificateComboBoxItem(X509Certificate2 x509Certificate2)
        {
            this.X509Certificate2 = x509Certificate2;
        }

        public string FriendlyName { get => this.ToString(); }

        public override string ToString()
        {
            return $"{this.X509Certificate2.Issuer} {this.X509Certificate2.Subject} {this.X509Certificate2.NotBefore} {this.X509Certificate2.NotAfter}";
        }

        /// <summary>
        /// Equal only to an item of exactly the same runtime type whose certificate equals this
        /// one's, so a subclass instance never compares equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
                return false;
            return (obj as CertificateComboBoxItem).X509Certificate2.Equals(this.X509Certificate2);
        }
    }
}
