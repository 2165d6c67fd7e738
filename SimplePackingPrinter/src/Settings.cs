/*
 * Keeps application settings as string key/value pairs in one shared instance, loaded from an XML
 * file on first access and written back after every change. Each typed property reads its text
 * through the private indexer and parses it with a fallback default. Each setter stores the text
 * form, which immediately rewrites the whole file, then raises PropertyChanged so that listeners
 * such as PropertyBinding can react. The string constants are the keys and also the element names
 * in the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using BusinessSolutions.Intermec.Gui.Forms;
using BSLogs;
using BSScaleLib;

namespace SimplePackingPrinter
{
	public class Settings:INotifyPropertyChanged
	{
		#region static
		
		private static Settings mS_Settings;

		/// <summary>
		/// Creating the instance runs the constructor, so the file is read once, on first access.
		/// </summary>
		public static Settings Instance => mS_Settings ?? (mS_Settings = new Settings());
		#endregion

		#region notify

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The event carries only the name; listeners read the new value from the property itself.
		/// </summary>
		private void OnPropertyChanged(string propertyName, object newValue)
		{
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
		#region Fields


		/// <summary>
		/// These values are element names in the settings file; changing one means values already
		/// saved under the old name are no longer found and the getter returns its default.
		/// </summary>
		public const string ScaleIdName = "ScaleId";
		public const string PrintByStableName = "PrintByStable";
		public const string MinStableWeightName = "MinStableWeight";
		public const string PrintOnScannerName = "PrintOnScanner";
		public const string WeightProcessorName = "WeightProcessor";
		public const string IPAddressName = "IPAddress";
		public const string ProjectByFTPName = "ProjectByFTP";
		public const string ReportByFTPName = "ReportByFTP";
		public const string LogByFTPName = "LogByFTP";

		#endregion
		#region Properties

		public string ScannerId
		{
			get { return this[ScannerIdName]; }
			set
			{
				this[ScannerIdName] = value;
				OnPropertyChanged(ScannerIdName, value);
			}
		}

		public string KeyboardId
		{
			get { return this[KeyboardIdName]; }
			set
			{
				this[KeyboardIdName] = value;
				OnPropertyChanged(KeyboardIdName, value);
			}
		}

		public bool SaveCounters
		{
			get
			{
				bool result;
				// A missing key falls back to "False" and any text TryParse rejects also gives
				// false; TryParse ignores case, while the setter always writes "True" or "False".
				// The other bool properties follow the same rule.
				if (!Boolean.TryParse(Instance["SaveCounters"] ?? "False", out result)) result = false;

				return result;
			}
			set
			{
				this["SaveCounters"] = value.ToString();
				OnPropertyChanged("SaveCounters", value);
			}
		}

		public bool AskNumberOfCopies
		{
			get
			{
				bool result;
				if (!Boolean.TryParse(Instance[AskNumberOfCopiesName] ?? "False", out result)) result = false;

				return result;
			}
			set
			{
				this[AskNumberOfCopiesName] = value.ToString();
				OnPropertyChanged(AskNumberOfCopiesName, value);
			}
		}

		public bool FastBoxClosing
		{
			get
			{
				bool result;
				if (!Boolean.TryParse(Instance[FastBoxClosingName] ?? "False", out result)) result = false;

				return result;
			}
			set
			{
				this[FastBoxClosingName] = value.ToString();
				OnPropertyChanged(FastBoxClosingName, value);
			}
		}

		public bool FastPalletClosing
		{
			get
			{
				bool result;
				if (!Boolean.TryParse(Instance[FastPalletClosingName] ?? "False", out result)) result = false;

				return result;
			}
			set
			{
				this[FastPalletClosingName] = value.ToString();
				OnPropertyChanged(FastPalletClosingName, value);
			}
		}

		public decimal MinStableWeight
		{
			get
			{
				decimal result;
				// Only a leading sign and a decimal point are accepted, using the separators of
				// NumericInputForm.FormatInfo; group separators, spaces or an exponent make
				// parsing fail and give 0. The setter writes with the same FormatInfo so a stored
				// value reads back.
				if (!Decimal.TryParse(Instance[MinStableWeightName] ?? "0.0",
				                      NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
				                      NumericInputForm.FormatInfo, out result)) result = 0.0m;
				return result;
			}
			set
			{
				this[MinStableWeightName] = value.ToString(NumericInputForm.FormatInfo);
				OnPropertyChanged(MinStableWeightName, value);
			}
		}

		public bool PrintOnScanner
		{
			get
			{
				bool result;
				if (!Boolean.TryParse(Instance[PrintOnScannerName] ?? "False", out result)) result = false;

				return result;
			}
			set
			{
				this[PrintOnScannerName] = value.ToString();
				OnPropertyChanged(PrintOnScannerName, value);
			}
		}

		public bool PrintByStable
		{
			get
			{
				bool result;
				if (!Boolean.TryParse(Instance[PrintByStableName] ?? "False", out result)) result = false;

				return result;
			}
			set
			{
				this[PrintByStableName] = value.ToString();
				OnPropertyChanged(PrintByStableName, value);
			}
		}
		public string ScaleId
		{
			get { return this[ScaleIdName]; }
			set
			{
				this[ScaleIdName] = value;
				OnPropertyChanged(ScaleIdName, value);
			}
		}

		public WeightProcessors WeightProcessor
		{
			get
			{
				try
				{
					// Enum.Parse throws for a missing key (null) and for a name that is not a
					// member, both caught below; a numeric string such as "1" parses as the member
					// with that value.
					return ((WeightProcessors) Enum.Parse(typeof (WeightProcessors), this[WeightProcessorName]));
				}
				catch (Exception)
				{
					Logger.Trace("Can't parse value " + (this[WeightProcessorName] ?? "null") + " as WeightProcessors. Return WeightProcessors.Bizerba");
					return WeightProcessors.Bizerba;
				}
				
			}
			set
			{
				// Stored as the member name, so renaming a WeightProcessors member makes values
				// saved under the old name read back as Bizerba.
				this[WeightProcessorName] = Enum.GetName(typeof (WeightProcessors), value);
				OnPropertyChanged(WeightProcessorName, value);
			}
		}

		public bool AutoLoad
		{
			get
			{
				bool result;
				if (!Boolean.TryParse(Instance[AutoLoadName] ?? "False", out result)) result = false;

				return result;
			}
			set
			{
				this[AutoLoadName] = value.ToString();
				OnPropertyChanged(AutoLoadName, value);
			}
		}

		public string IPAddress
		{
			get { return this[IPAddressName]; }
			set
			{
				this[IPAddressName] = value;
				OnPropertyChanged(IPAddressName, value);
			}
		}

		public bool ProjectByFTP
		{
			get
			{
				bool result;
				if (!Boolean.TryParse(Instance[ProjectByFTPName] ?? "False", out result)) result = false;

				return result;
			}
			set
			{
				this[ProjectByFTPName] = value.ToString();
				OnPropertyChanged(ProjectByFTPName, value);
			}
		}

		public bool ReportByFTP
		{
			get
			{
				bool result;
				if (!Boolean.TryParse(Instance[ReportByFTPName] ?? "False", out result)) result = false;

				return result;
			}
			set
			{
				this[ReportByFTPName] = value.ToString();
				OnPropertyChanged(ReportByFTPName, value);
			}
		}

		public bool LogByFTP
		{
			get
			{
				bool result;
				if (!Boolean.TryParse(Instance[LogByFTPName] ?? "False", out result)) result = false;

				return result;
			}
			set
			{
				this[LogByFTPName] = value.ToString();
				OnPropertyChanged(LogByFTPName, value);
			}
		}

		public int Port
		{
			get
			{
				int result;
				// A missing key reads as 21, but text that is present and not an integer reads as
				// 0.
				if (!Int32.TryParse(Instance[PortName] ?? "21", out result)) result = 0;

				return result;
			}
			set
			{
				this[PortName] = value.ToString();
				// Raised with the property name "Port" rather than the key "PortName";
				// PropertyBinding compares event names against property names.
				OnPropertyChanged("Port", value);
			}
		}

		public bool Beeper
		{
			get
			{
				bool result;
				if (!Boolean.TryParse(Instance[EnableBeeper] ?? "false", out result)) result = false;

				return result;
			}
			set
			{
				this[EnableBeeper] = value.ToString();
				OnPropertyChanged("Beeper", value);
			}
		}

		/// <summary>
		/// The password of the printer's admin account, which TimeServer switches to; it is kept in
		/// the settings file only.
		/// </summary>
		public string AdminPassword
		{
			get { return this[AdminPasswordName]; }
			set
			{
				this[AdminPasswordName] = value;
				OnPropertyChanged(AdminPasswordName, value);
			}
		}

		public const string PortName = "PortName";
		public const string EnableBeeper = "EnableBeeper";
		public const string AdminPasswordName = "AdminPassword";

		public const string AskNumberOfCopiesName = "QueryCopyCount";
		public const string FastBoxClosingName = "FastBoxClosing";
		public const string FastPalletClosingName = "FastPalletClosing";
		public const string ScannerIdName = "ScannerId";
		public const string KeyboardIdName = "KeyboardId";
		public const string AutoLoadName = "AutoLoad";

		#endregion
		#region Methods
		private Settings()
		{
			// Without a file the dictionary stays empty and every getter returns its default. The
			// field initializers for m_settings and the path run before this body, so both are
			// ready here.
			if (!File.Exists(m_fileSettingsPath)) return;

			XDocument doc;
			using (StreamReader streamReader = File.OpenText(m_fileSettingsPath))
				doc = XDocument.Load(XmlReader.Create(streamReader));

			foreach (
				KeyValuePair<string, string> pair in
					(from x in doc.Root.Elements() select new KeyValuePair<string, string>(x.Name.LocalName, x.Value)))
			{
				// Each direct child element of the root becomes one entry, keyed by its local name
				// with its text content; Add throws if the file repeats an element name, which
				// fails construction.
				m_settings.Add(pair.Key, pair.Value);
			}
		}

		private string this[string key]
		{
			// A missing key yields null, which the typed getters replace with their defaults.
			get { return m_settings.ContainsKey(key) ? m_settings[key] : null; }
			set
			{
				if (m_settings.ContainsKey(key))
					m_settings[key] = value;
				else
					m_settings.Add(key, value);

				// Every assignment rewrites the whole file, so setting several properties writes
				// the file once per property.
				Save();
			}
		}

		public void Save()
		{
			XDocument settingsDocument = new XDocument();
			XElement settingsNode = new XElement("Settings");
			foreach (KeyValuePair<string, string> pair in m_settings)
			{
				
				// Правильный формат xml:
				// <Settings>
				//  <Name>value</Name>
				// </Settings>
				XElement element = new XElement(pair.Key, pair.Value) ;
				settingsNode.Add(element);
			}
			settingsDocument.Add(settingsNode);

			try
			{
				DirectoryInfo info = new DirectoryInfo(Path.GetDirectoryName(m_fileSettingsPath));
				// Creates the parent directory first so the write does not fail when it is
				// missing.
				if (!info.Exists) info.Create();

				settingsDocument.Save(m_fileSettingsPath);
			}
			catch (Exception ex)
			{
				// Write failures are logged and swallowed; the in-memory value keeps the change
				// even though the file does not.
				Logger.Error(ex);
			}
		}
		#endregion
		#region Data
		private readonly Dictionary<string, string> m_settings = new Dictionary<string, string>();
		private readonly string m_fileSettingsPath = "/home/user/.sp_settings.xml";
		
		/// <summary>
		/// Values are saved by name; Bizerba is also what the getter returns when the stored text
		/// cannot be parsed.
		/// </summary>
		public enum WeightProcessors
		{
			Bizerba,
			ZeroRequeired,
			LessThanMinimum
		}
		#endregion
	}
}
