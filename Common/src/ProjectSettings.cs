/*
 * Holds integer, nullable integer and boolean settings and reports each real change through
 * INotifyPropertyChanged. Every property setter follows the same sequence. It returns at once if
 * the new value equals the stored one, sets SettingsRefreshing to true, and runs
 * Utils.Utils.CheckRange where a check exists. It then stores the value, raises PropertyChanged
 * with the property's name and sets SettingsRefreshing back to false. Because the flag is still
 * true while the event is raised, a handler can read it to tell that the notification comes from
 * one of these setters. Only Dpi and the three repeat counts go through CheckRange.
 */
using System.ComponentModel;
using Common.Utils;

namespace Common {
    public class ProjectSettings : INotifyPropertyChanged {
        /// <summary>
        /// Starting values, kept until a setter replaces them; m_dpi starts at 203, one of the two
        /// single-value ranges the Dpi setter checks against.
        /// </summary>
        private int m_dpi = 203;
        private int m_width = 60;
        private int m_height = 80;
        private bool m_operatorEnabled = true;
        private bool m_boxEnabled = true;
        private bool m_fastBoxClosing = false;
        private bool m_fastPalletClosing = false;
        private bool m_containerEnabled = true;
        /// <summary>
        /// Repeat counts start at 1, and their setters check new values against the range 0 to 999.
        /// </summary>
        private int m_portionRepeats = 1;
        private int m_boxRepeats = 1;
        private int m_containerRepeats = 1;

        /// <summary>
        /// Null means no size has been set. The == comparison on int? treats two nulls as equal and
        /// null versus a number as different, so assigning null over null raises no event.
        /// </summary>
        private int? m_boxLabelWidth;
        private int? m_boxLabelHeight;
        private int? m_palletLabelWidth;
        private int? m_palletLabelHeight;
        
        /// <summary>
        /// True only while a setter stores its value and raises PropertyChanged. It is a plain
        /// auto-property, so writing it raises no notification, and outside code can set it too.
        /// </summary>
        public bool SettingsRefreshing { get; set; }
        
        public int Dpi {
            get { return m_dpi; }
            set {
                // Assigning the same value again returns here, before the flag changes and before
                // any event, so repeated assignments raise no PropertyChanged.
                if (m_dpi == value) {
                    return;
                }
                SettingsRefreshing = true;
                // Range(203, 203) and Range(300, 300) each span a single value. If CheckRange
                // throws, m_dpi and the listeners are untouched, because the store and the event
                // come after it.
                Utils.Utils.CheckRange(value, "Dpi", new Range(203, 203), new Range(300, 300));
                m_dpi = value;
                OnPropertyChanged(nameof(Dpi));
                SettingsRefreshing = false;
            }
        }

        public int Width {
            get { return m_width; }
            set {
                if (m_width == value) {
                    return;
                }
                // Width and Height accept any int; unlike Dpi they pass through no range check.
                SettingsRefreshing = true;
                m_width = value;
                OnPropertyChanged(nameof(Width));
                SettingsRefreshing = false;
            }
        }

        public int Height {
            get { return m_height; }
            set {
                if (m_height == value) {
                    return;
                }
                SettingsRefreshing = true;
                m_height = value;
                OnPropertyChanged(nameof(Height));
                SettingsRefreshing = false;
            }
        }

        public int? BoxLabelWidth {
            get => m_boxLabelWidth;
            set {
                if (m_boxLabelWidth == value) {
                    return;
                }
                SettingsRefreshing = true;
                m_boxLabelWidth = value;
                OnPropertyChanged(nameof(BoxLabelWidth));
                SettingsRefreshing = false;
            }
        }

        public int? BoxLabelHeight {
            get => m_boxLabelHeight;
            set {
                if (m_boxLabelHeight == value) {
                    return;
                }
                SettingsRefreshing = true;
                m_boxLabelHeight = value;
                OnPropertyChanged(nameof(BoxLabelHeight));
                SettingsRefreshing = false;
            }
        }

        public int? PalletLabelWidth {
            get => m_palletLabelWidth;
            set {
                if (m_palletLabelWidth == value) {
                    return;
                }
                SettingsRefreshing = true;
                m_palletLabelWidth = value;
                OnPropertyChanged(nameof(PalletLabelWidth));
                SettingsRefreshing = false;
            }
        }

        public int? PalletLabelHeight {
            get => m_palletLabelHeight;
            set {
                if (m_palletLabelHeight == value) {
                    return;
                }
                SettingsRefreshing = true;
                m_palletLabelHeight = value;
                OnPropertyChanged(nameof(PalletLabelHeight));
                SettingsRefreshing = false;
            }
        }

        /// <summary>
        /// The boolean switches follow the same pattern with no range check; all of them except the
        /// two fast-closing ones start as true.
        /// </summary>
        public bool OperatorEnabled {
            get {
                return m_operatorEnabled;
            }
            set {
                if (m_operatorEnabled == value) {
                    return;
                }
                SettingsRefreshing = true;
                m_operatorEnabled = value;
                OnPropertyChanged(nameof(OperatorEnabled));
                SettingsRefreshing = false;
            }
        }

        public bool BoxEnabled {
            get {
                return m_boxEnabled;
            }
            set {
                if (m_boxEnabled == value) {
                    return;
                }
                SettingsRefreshing = true;
                m_boxEnabled = value;
                OnPropertyChanged(nameof(BoxEnabled));
                SettingsRefreshing = false;
            }
        }

        public bool FastBoxClosing
        {
            get
            {
                return m_fastBoxClosing;
            }
            set
            {
                if (m_fastBoxClosing == value)
                {
                    return;
                }
                SettingsRefreshing = true;
                m_fastBoxClosing = value;
                OnPropertyChanged(nameof(FastBoxClosing));
                SettingsRefreshing = false;
            }
        }

        public bool FastPalletClosing
        {
            get
            {
                return m_fastPalletClosing;
            }
            set
            {
                if (m_fastPalletClosing == value)
                {
                    return;
                }
                SettingsRefreshing = true;
                m_fastPalletClosing = value;
                OnPropertyChanged(nameof(FastPalletClosing));
                SettingsRefreshing = false;
            }
        }

        public bool ContainerEnabled {
            get {
                return m_containerEnabled;
            }
            set {
                if (m_containerEnabled == value) {
                    return;
                }
                SettingsRefreshing = true;
                m_containerEnabled = value;
                OnPropertyChanged(nameof(ContainerEnabled));
                SettingsRefreshing = false;
            }
        }
        
        public int PortionRepeats {
            get { return m_portionRepeats; }
            set {
                if (m_portionRepeats == value) {
                    return;
                }
                SettingsRefreshing = true;

                // The check runs before the store, so if CheckRange throws for a value such as
                // 1000, m_portionRepeats keeps its old value; 0 lies inside the range.
                Utils.Utils.CheckRange(value, "PortionRepeats", new Range(0, 999));
                m_portionRepeats = value;
                OnPropertyChanged(nameof(PortionRepeats));

                SettingsRefreshing = false;
            }
        }

        public int BoxRepeats {
            get { return m_boxRepeats; }
            set {
                if (m_boxRepeats == value) {
                    return;
                }
                SettingsRefreshing = true;

                Utils.Utils.CheckRange(value, "BoxRepeats", new Range(0, 999));
                m_boxRepeats = value;
                OnPropertyChanged(nameof(BoxRepeats));

                SettingsRefreshing = false;
            }
        }

        public int ContainerRepeats {
            get { return m_containerRepeats; }
            set {
                if (m_containerRepeats == value) {
                    return;
                }
                SettingsRefreshing = true;

                Utils.Utils.CheckRange(value, "ContainerRepeats", new Range(0, 999));
                m_containerRepeats = value;
                OnPropertyChanged(nameof(ContainerRepeats));

                SettingsRefreshing = false;
            }
        }

        /// <summary>
        /// The null-conditional call means a change with no subscribers only stores the value and
        /// raises nothing.
        /// </summary>
        private void OnPropertyChanged(string name) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
