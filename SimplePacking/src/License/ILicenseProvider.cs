/*
 * An enumerable licence store that can add, remove, bind a licence to a request code, and sign
 * project data, returning bytes per licence. SetParentForm gives it a parent form.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace SimplePacking.License
{
    using License = global::Common.License;

    internal interface ILicenseProvider : IEnumerable<License>
    {
        void SetParentForm(Form parentForm);
        
        Dictionary<License, byte[]> SignProject(License[] licenses, byte[] data);

        void Add(License license);
        void Remove(License license);

        void Bind(License license, string requestCode);
    }
}
