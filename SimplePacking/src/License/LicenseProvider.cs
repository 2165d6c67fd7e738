/*
 * Wraps whichever ILicenseProvider implementation the LicenseProvider setting names, forwarding
 * every call to it. The inner provider is built once in the constructor and rebuilt each time that
 * setting changes, so callers keep one object while the backing implementation can be swapped at
 * run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SimplePacking.Exceptions;
using SimplePacking.Properties;

namespace SimplePacking.License
{
    class LicenseProvider : ILicenseProvider
    {
        public LicenseProvider()
        {
            // The inner provider is built before subscribing, so every forwarded call has a target
            // from the start.
            UpdateProvider();
            Settings.Default.PropertyChanged += SettingsOnPropertyChanged;
        }

        private void SettingsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only this setting triggers a rebuild; changes to any other setting leave the current
            // inner provider in place.
            if (propertyChangedEventArgs.PropertyName == "LicenseProvider")
            {
                UpdateProvider();
            }
        }

        private void UpdateProvider()
        {
            // Takes the first type in this assembly whose name contains the setting text. For
            // example, "Remote" selects RemoteLicenseProvider as long as no type listed earlier
            // also contains "Remote". First throws InvalidOperationException if nothing matches.
            var providerType = Assembly.GetExecutingAssembly().GetTypes().First(type =>
            {
                return type.Name.Contains(Settings.Default.LicenseProvider);
            });
            // The as cast leaves the field null if the chosen type does not implement
            // ILicenseProvider.
            m_licenseProvider = Activator.CreateInstance(providerType) as ILicenseProvider;
        }

        public Dictionary<Common.License, byte[]> SignProject(Common.License[] licenses, byte[] data)
        {
            return m_licenseProvider.SignProject(licenses, data);
        }

        public void Add(Common.License license)
        {
            m_licenseProvider.Add(license);
        }

        public void Remove(Common.License license)
        {
            m_licenseProvider.Remove(license);
        }

        public void Bind(Common.License license, string requestCode)
        {
            m_licenseProvider.Bind(license, requestCode);
        }

        public void SetParentForm(System.Windows.Forms.Form parentForm)
        {
            m_licenseProvider.SetParentForm(parentForm);
        }

        public IEnumerator<Common.License> GetEnumerator()
        {
            return m_licenseProvider.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_licenseProvider.GetEnumerator();
        }

        private ILicenseProvider m_licenseProvider;
    }
}
