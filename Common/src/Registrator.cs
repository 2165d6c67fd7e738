/*
 * Records weighing events against a Project and keeps enough state to undo each one. Every
 * registration first snapshots the totals and each counter value into a RegistrationItem. The
 * totals are portion count, box weight and count, and container count and weight; the counters
 * come from the product, box, container, operator and user sets. The item is appended to an
 * internal list, and only then are the totals changed. Cancel writes a snapshot back, restoring
 * the state from just before that registration. Closing a box or pallet is split into a Begin
 * step, which adds counts and tare weight, and a Commit step, which zeroes totals and resets
 * counters.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using BSLogs;

namespace Common {
    public class Registrator {
        private readonly Project m_project;

        /// <summary>
        /// The running totals live on the Project and are cast to decimal here. The setters are
        /// private, so only the registration methods below change them.
        /// </summary>
        public decimal BoxWeight {
            get {
                return (decimal)m_project.BoxWeight.Value;
            }
            private set {
                m_project.BoxWeight.Value = value;
            }
        }

        public decimal BoxCount {
            get {
                return (decimal) m_project.BoxCount.Value;
            }
            private set {
                m_project.BoxCount.Value = value;
            }
        }

        public decimal PortionCount {
            get {
                return (decimal) m_project.PortionCount.Value;
            }
            private set {
                m_project.PortionCount.Value = value;
            }
        }

        public decimal ContainerCount {
            get {
                return (decimal) m_project.ContainerCount.Value;
            }
            private set {
                m_project.ContainerCount.Value = value;
            }
        }

        public decimal ContainerWeight {
            get {
                return (decimal) m_project.ContainerWeight.Value;
            }
            private set {
                m_project.ContainerWeight.Value = value;
            }
        }

        public class RegistrationItem {
            /// <summary>
            /// Counter values as they were before the registration, keyed by the Counter object;
            /// Cancel writes these back.
            /// </summary>
            public Dictionary<Counter, decimal> Counters;
            public decimal PortionCount;
            public decimal BoxWeight;
            public decimal BoxCount;
            /// <summary>
            /// PalletCount and PalletWeight hold the snapshot of ContainerCount and
            /// ContainerWeight.
            /// </summary>
            public decimal PalletCount;
            public decimal PalletWeight;
            
            
            /// <summary>
            /// Flags marking which kind of registration made the item; ToString leaves them and
            /// Counters out.
            /// </summary>
            public bool Portion;
            public bool Box;
            public bool Pallet;

            public override string ToString() {
                var sb = new StringBuilder();

                sb.AppendLine("RegistationItem: [");
                sb.AppendLine($"  PortionCount = {PortionCount}");
                sb.AppendLine($"  BoxWeight = {BoxWeight}");
                sb.AppendLine($"  BoxCount = {BoxCount}");
                sb.AppendLine($"  PalletCount = {PalletCount}");
                sb.AppendLine($"  PalletWeight = {PalletWeight}");
                sb.AppendLine("]");

                return sb.ToString();
            }
        }

        private readonly List<RegistrationItem> m_registrations = new List<RegistrationItem>();

        public Registrator(Project project) {
            m_project = project;
            m_project.SelectedOperatorChanged += ProjectOnSelectedOperatorChanged;
        }

        /// <summary>
        /// Changing the operator restores each operator counter's StartValue from PrevStartValue
        /// and then calls Reset, the same two steps used for box and container counters on commit.
        /// </summary>
        private void ProjectOnSelectedOperatorChanged(object sender, System.EventArgs eventArgs) {
            m_project.OperatorCounters.ToList().ForEach(x => {
                x.StartValue = x.PrevStartValue;
                x.Reset();
            });
        }

        public int RegistationsCount => m_registrations.Count;

        private RegistrationItem MakeRegistrationItem() {
            
            // If Id does not parse, TryParse leaves prodId at 0, and the counters for product 0
            // are used.
            int.TryParse(m_project.SelectedProduct["Id"].ToString(), out var prodId);
            
            // ToDictionary throws ArgumentException if the same Counter object appears in two of
            // the concatenated sets, and in that case no item is recorded.
            var counters = m_project.GetOrCreateCountersForProduct(prodId)
                .Concat(m_project.BoxCounters)
                .Concat(m_project.ContainterCounters)
                .Concat(m_project.OperatorCounters)
                .Concat(m_project.UserCounters)
                .Select(x => new {x.Value, Counter = x})
                .ToDictionary(x => x.Counter, x=>x.Value);

            var item = new RegistrationItem { 
                Counters = counters,
                BoxWeight = BoxWeight,
                BoxCount = BoxCount,
                PortionCount = PortionCount,
                PalletCount = ContainerCount,
                PalletWeight = ContainerWeight
            };
            
            // The item is added before any total changes, so a later failure can still find and
            // remove it through Cancel.
            m_registrations.Add(item);
            return item;
        }

        public RegistrationItem RegisterPortion(decimal portionWeight) {
            var result = MakeRegistrationItem();
            result.Portion = true;
            
            // Example: with 4 portions and a box weight of 2.5, RegisterPortion(0.5) snapshots 4
            // and 2.5, then sets 5 and 3.0; Cancel on the result puts back 4 and 2.5.
            PortionCount += 1.0m;
            BoxWeight += portionWeight;
            ContainerWeight += portionWeight;

            int.TryParse(m_project.SelectedProduct["Id"].ToString(), out var prodId);
            try {
                // Counters are incremented after the totals, so if any Increment throws, Cancel
                // undoes both. Counters already incremented get their snapshot value back as well.
                m_project.GetOrCreateCountersForProduct(prodId)
                    .Concat(m_project.BoxCounters)
                    .Concat(m_project.ContainterCounters)
                    .Concat(m_project.OperatorCounters)
                    .Concat(m_project.UserCounters)
                    .ToList().ForEach(x => x.Increment());
            }
            catch {
                // A counter whose formula fails registers nothing: totals and counters go back.
                Cancel(result);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Accepts any recorded item, not only the last. It removes the item from the list and
        /// overwrites the current totals and counter values with its snapshot, so changes made by
        /// later registrations are overwritten too.
        /// </summary>
        public void Cancel(RegistrationItem registrationItem) {
            Logger.Trace("Canceling " + registrationItem.ToString());
            m_registrations.Remove(registrationItem);
            foreach (var countersValue in registrationItem.Counters) {
                countersValue.Key.Value = countersValue.Value;
            }

            BoxWeight = registrationItem.BoxWeight;
            BoxCount = registrationItem.BoxCount;
            PortionCount = registrationItem.PortionCount;
            ContainerCount = registrationItem.PalletCount;
            ContainerWeight = registrationItem.PalletWeight;
        }

        /// <summary>
        /// Returns null when nothing has been recorded.
        /// </summary>
        public RegistrationItem Last() {
            return m_registrations.LastOrDefault();
        }

        /// <summary>
        /// BoxCount is kept, so it goes on counting closed boxes in the current container; the item
        /// is passed back unchanged.
        /// </summary>
        public RegistrationItem CommitCloseBox(RegistrationItem item) {
            m_project.BoxCounters.ToList().ForEach(
                x => {
                    x.StartValue = x.PrevStartValue;
                    x.Reset();
                }
            );
            PortionCount = 0.0m;
            BoxWeight = 0.0m;
            return item;
        }

        /// <summary>
        /// Tare goes into both the box weight and the container weight. With a box weight of 3.0
        /// and a tare of 0.2, the box weight becomes 3.2 and BoxCount rises by 1.
        /// </summary>
        public RegistrationItem BeginCloseBox() {
            var result = MakeRegistrationItem();
            result.Box = true;

            var tara = GetBoxTara();
            
            BoxCount += 1.0m;
            BoxWeight += tara;
            ContainerWeight += tara;

            return result;
        }

        public RegistrationItem BeginClosePallet() {
            var result = MakeRegistrationItem();
            result.Pallet = true;

            ContainerCount += 1.0m;
            ContainerWeight += GetPalletTara();

            return result;
        }
        
        /// <summary>
        /// Zeroes every total except ContainerCount, which keeps the number of closed containers,
        /// then resets both the container and box counters.
        /// </summary>
        public RegistrationItem CommitCloseContainter(RegistrationItem item) {
            PortionCount = 0.0m;
            BoxWeight = 0.0m;
            BoxCount = 0.0m;

            ContainerWeight = 0.0m;
            
            m_project.ContainterCounters.ToList().ForEach(x => {
                x.StartValue = x.PrevStartValue;
                x.Reset();
            });
            m_project.BoxCounters.ToList().ForEach(x => {
                x.StartValue = x.PrevStartValue;
                x.Reset();
            });

            return item;
        }
        
        /// <summary>
        /// A tare selected on the Project takes priority. Otherwise the product's IdContainerBox is
        /// looked up in the Containers table, and either a DBNull id or a missing row gives zero.
        /// </summary>
        private decimal GetBoxTara() {
            
            var boxTara = m_project.SelectedBoxTara;
            if (boxTara == null) {
                var boxContainerId = m_project.SelectedProduct["IdContainerBox"];

                if (boxContainerId == System.DBNull.Value) {
                    return 0m;
                }

                // The (int) casts unbox, so both Id values must be boxed ints, or an
                // InvalidCastException is thrown.
                boxTara = m_project.DataSet.Tables["Containers"].Rows.OfType<DataRow>()
                    .FirstOrDefault(row => (int) row["Id"] == (int) boxContainerId);
            }

            if (boxTara == null) {
                return 0.0m;
            }
            
            return boxTara.Field<decimal>("Weight");
        }
        
        /// <summary>
        /// Same lookup as GetBoxTara, using SelectedContainerTara and IdContainerPallet.
        /// </summary>
        private decimal GetPalletTara() {
            var palletTara = m_project.SelectedContainerTara;
            if (palletTara == null) {
                var palletContainerId = m_project.SelectedProduct["IdContainerPallet"];

                if (palletContainerId == System.DBNull.Value) {
                    return 0m;
                }

                palletTara = m_project.DataSet.Tables["Containers"].Rows.OfType<DataRow>()
                    .FirstOrDefault(row => (int) row["Id"] == (int) palletContainerId);
            }

            if (palletTara == null) {
                return 0.0m;
            }
            
            return palletTara.Field<decimal>("Weight");
        }
    }
}
