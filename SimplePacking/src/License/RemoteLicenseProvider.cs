/*
 * Works with a license server over HTTP through one WebClient, whose base address comes from
 * settings. Enumerating downloads the license list afresh, using stored credentials or, if those
 * are empty, a login dialog shown on the parent form. The credentials set at that point stay on
 * the shared client for later Add, Bind and SignProject calls. SignProject sends hashes of the
 * data plus license and request-code pairs, then maps the returned signatures back to licenses by
 * request code. Failures surface as LicenseException, and web failures also carry the server's
 * response body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using SimplePacking.Exceptions;
using SimplePacking.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using System.Windows.Forms;

namespace SimplePacking.License
{
    public class RemoteLicenseProvider : ILicenseProvider
    {
        private const string KeyForSignature = "<RSAKeyValue>\r\n  <Modulus>tjs2heRNZUQe7YyppPAi88iz/fFkkz5LinuiTPAehbM95SLHiMQI8AstbEZCr1p2uIAeC9l12CNIuGkqR+LUQL/vltpcTSrRSqzeXkxoxp/0d9YJErrs1ct84biGVEK/aU4025MS1h6Hu7Pqu0BB7uiYY7+dNvLhDuIoMeCRC5QJKx714A8be+xvvgjOj569nvASBjBFb3a0JUtf1p3P2hmVMxAG5PSxCujUE/mFXiSL0UHR1Mih/Abq29iOPK4aLacWA0TKNDrnWf7ASktcsp/GppfAvNHVryfRBBaQs9swsgx1MSm+S7NVuDd/8r5QpnArpII6JVfC7eGA9bKLRw==</Modulus>\r\n  <Exponent>AQAB</Exponent>\r\n</RSAKeyValue>";

        private readonly WebClient m_webClient;
        private readonly List<Common.License> m_licenses = new List<Common.License>();
        private string m_login;
        private string m_password;
        private Form m_parentForm;

        public RemoteLicenseProvider()
        {
            // An empty LicenseServer setting falls back to a built-in default address.
            m_webClient = new WebClient() { BaseAddress = string.IsNullOrEmpty(Settings.Default.LicenseServer) ? "https://license-server.example" : Settings.Default.LicenseServer };
        }

        private void LoadLicenses()
        {
            m_licenses.Clear();
            // Refreshes the shared static credentials before they are read.
            SettingsDialog.Cred = SettingsDialog.GetCreds();
            
            m_login = SettingsDialog.Cred.Value.Login;
            // The stored password is kept encrypted and is decrypted here.
            m_password = ExtensionMethods.Decrypt(SettingsDialog.Cred.Value.Password);

            if (string.IsNullOrEmpty(m_login) || string.IsNullOrEmpty(m_password))
            {
                // Invoke runs the dialog on the parent form's UI thread and waits for it to close,
                // so SetParentForm must have been called first. If the user cancels, the empty
                // values are sent anyway.
                m_parentForm.Invoke(new Action(() =>
                {
                    using (var dlg = new RemoteLoginPassDlg())
                    {
                        if (dlg.ShowDialog(m_parentForm) == DialogResult.OK)
                        {
                            m_login = dlg.Login;
                            m_password = dlg.Password;
                        }
                    }
                }));
            }

            m_webClient.Credentials = new NetworkCredential(m_login, m_password);
            try
            {
                // The server is expected to return a JSON array of licenses. The list was cleared
                // above, so after a failed load it stays empty.
                var response = m_webClient.DownloadString("/lic.php");
                m_licenses.AddRange(JsonConvert.DeserializeObject<Common.License[]>(response));
            }
            catch (WebException eWebExp)
            {
                ProcessWebException(eWebExp, Resources.RemoteLicenseProvider_CantLoadData);
            }
            catch (Exception exp)
            {
                // The resource text comes first and the exception message follows it on the next
                // line.
                throw new LicenseException(string.Format("{1}\r\n{0}", exp.Message, Resources.RemoteLicenseProvider_CantLoadData), exp);
            }
        }

        public Dictionary<Common.License, byte[]> SignProject(Common.License[] licenses, byte[] data)
        {
            var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(data);
            var sha512 = new System.Security.Cryptography.SHA512CryptoServiceProvider().ComputeHash(data);
            JObject result = new JObject();
            result["md5_hash"] = Convert.ToBase64String(md5);
            result["sha512_hash"] = Convert.ToBase64String(sha512);
            // Each license becomes an object of the form {"lic": code, "req": request code}.
            JArray jLicenses = new JArray(licenses.Select(lic => new JObject { ["lic"] = lic.LicenseCode, ["req"] = lic.RequestCode }).ToArray());
            result["licenses"] = jLicenses;
            try
            {
                var rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
                rsa.FromXmlString(KeyForSignature);

                var response = m_webClient.UploadString("/sign.php", result.ToString());
                // If the response is not a JSON array, this cast throws and the general catch
                // turns the error into a LicenseException.
                var jResponce = (JArray) JsonConvert.DeserializeObject(response);

                var children = jResponce.Children();
                var signatures = children.Select(j =>
                {
                    // Replies are matched to licenses by request code, and entries with no match
                    // are dropped. With licenses A (r1) and B (r2), a reply holding r2 and an
                    // unknown code yields only {B: decoded signature}.
                    var license = licenses.FirstOrDefault(l => l.RequestCode == (string) j["req"]);
                    if (license == null)
                        return null;
                    return new { Key = license, Value = Convert.FromBase64String((string)j["sign"]) };
                });
                // Select runs lazily and is evaluated here, inside the try, so Base64 errors are
                // wrapped. A duplicate match on the same license also throws and is wrapped.
                return signatures.Where(arg => arg != null).ToDictionary(arg => arg.Key, arg => arg.Value);
            }
            catch (WebException eWebExp)
            {
                ProcessWebException(eWebExp, "Не удалось подписать проект.");
                // This line is never reached, because ProcessWebException always throws; it only
                // gives this path a return value.
                return null;
            }
            catch (Exception exp)
            {
                throw new LicenseException(string.Format("{1}\r\n{0}", exp.Message, "Не удалось подписать проект."), exp);
            }
        }

        public void Add(Common.License license)
        {
            JObject lic = new JObject();
            lic["lic"] = license.LicenseCode;
            try
            {
                m_webClient.UploadString("/add.php", lic.ToString());
                // Local state changes only after the server accepts the upload.
                license.BindsLeft = 3;
            }
            catch (WebException eWebExp)
            {
                ProcessWebException(eWebExp, Resources.RemoteLicenseProvider_CantBind);
            }
            catch (Exception exp)
            {
                throw new LicenseException(string.Format("{1}\r\n{0}", exp.Message, Resources.RemoteLicenseProvider_CantBind), exp);
            }
        }

        public void Remove(Common.License license)
        {
        }

        public void Bind(Common.License license, string requestCode)
        {
            JObject lic = new JObject();
            lic["lic"] = license.LicenseCode;
            lic["req"] = requestCode;
            try
            {
                m_webClient.UploadString("/bind.php", lic.ToString());
                // Both updates happen only after the upload succeeds, so a failed bind leaves the
                // license unchanged.
                license.RequestCode = requestCode;
                license.BindsLeft--;
                return;
            }
            catch (WebException eWebExp)
            {
                ProcessWebException(eWebExp, Resources.RemoteLicenseProvider_CantBind);
            }
            catch (Exception exp)
            {
                throw new LicenseException(string.Format("{1}\r\n{0}", exp.Message, Resources.RemoteLicenseProvider_CantBind), exp);
            }
        }

        public void SetParentForm(Form parentForm)
        {
            m_parentForm = parentForm;
        }

        public IEnumerator<Common.License> GetEnumerator()
        {
            // Each enumeration hits the server again and replaces any previously loaded list.
            LoadLicenses();
            return m_licenses.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            LoadLicenses();
            return m_licenses.GetEnumerator();
        }

        /// <summary>
        /// Always throws. The server's response body is read as UTF-8 and placed after the caller's
        /// message and the exception text, with an empty string when the exception carries no
        /// response.
        /// </summary>
        private static void ProcessWebException(WebException wExp, string message)
        {
            string responce = "";
            var resp = wExp.Response;
            if (resp != null)
            {
                var responceStream = resp.GetResponseStream();
                if (responceStream != null)
                {
                    using (var readStream = new StreamReader(responceStream, Encoding.UTF8))
                    {
                        responce = readStream.ReadToEnd();
                    }
                }
            }

            throw new LicenseException(string.Format("{2}\r\n{0}\r\n{1}", wExp.Message, responce, message), wExp);
        }
    }
}
