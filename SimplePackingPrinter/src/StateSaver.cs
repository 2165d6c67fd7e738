/*
 * Saves and restores a packing session as one XML State element. It holds the selected operator's
 * Id and one Variable or Counter element per item, each tagged with its set name and item name.
 * SaveState and LoadState walk the same VariableSets and CounterSets lists, so a saved value comes
 * back only if its set and name still exist. Values are written and read with the invariant
 * culture, so a file reads back the same under any regional settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Common;

namespace SimplePackingPrinter
{
    /// <summary>
    /// Keeps a packing session's state in an XML file so that it goes on after a restart: the box
    /// and pallet totals, the counters (also those of each product), the variables and the operator.
    /// </summary>
    public class StateSaver
    {
        private readonly Project m_project;
        private readonly string m_fileName;

        public StateSaver(Project project, string fileName)
        {
            m_project = project;
            m_fileName = fileName;
        }

        /// <summary>
        /// The order of the sets here is also the order of the Variable elements in the file.
        /// </summary>
        private IEnumerable<KeyValuePair<string, IEnumerable<Variable>>> VariableSets()
        {
            yield return Set<Variable>("System", m_project.SystemVariables);
            yield return Set<Variable>(Project.PortionSetName, m_project.PortionVariables);
            yield return Set<Variable>(Project.BoxSetName, m_project.BoxVariables);
            yield return Set<Variable>(Project.ContainterSetName, m_project.ContainterVariables);
            yield return Set<Variable>(Project.OperatorSetName, m_project.OperatorVariables);
            yield return Set<Variable>(Project.UserRequestSetName, m_project.UserRequestVariables);
        }

        private IEnumerable<KeyValuePair<string, IEnumerable<Counter>>> CounterSets()
        {
            yield return Set<Counter>(Project.BoxSetName, m_project.BoxCounters);
            yield return Set<Counter>(Project.ContainterSetName, m_project.ContainterCounters);
            yield return Set<Counter>(Project.OperatorSetName, m_project.OperatorCounters);
            yield return Set<Counter>(Project.UserRequestSetName, m_project.UserCounters);
            // There is one set per product with runtime counters. For example, key 12 gives the
            // set "Product12", and LoadState parses the number after "Product" to rebuild it.
            foreach (var product in m_project.RuntimeProductCounters)
                yield return Set<Counter>("Product" + product.Key, product.Value);
        }

        private static KeyValuePair<string, IEnumerable<T>> Set<T>(string name, IEnumerable<T> items)
        {
            return new KeyValuePair<string, IEnumerable<T>>(name, items);
        }

        public void SaveState()
        {
            // With no operator selected, the Operator element is written empty.
            var state = new XElement("State",
                new XElement("Operator", m_project.SelectedOperator?["Id"]),
                VariableSets().SelectMany(set => set.Value.Select(x =>
                    new XElement("Variable", new XAttribute("Set", set.Key), new XAttribute("Name", x.Name),
                        Convert.ToString(x.Value, CultureInfo.InvariantCulture)))),
                CounterSets().SelectMany(set => set.Value.Select(x =>
                    new XElement("Counter", new XAttribute("Set", set.Key), new XAttribute("Name", x.Name),
                        x.Value.ToString(CultureInfo.InvariantCulture)))));
            // Makes sure the file's folder exists before Save writes the file.
            Directory.CreateDirectory(Path.GetDirectoryName(m_fileName));
            state.Save(m_fileName);
        }

        /// <summary>
        /// Values whose variable or counter the project no longer has are skipped; without a file
        /// nothing changes.
        /// </summary>
        public void LoadState()
        {
            if (!File.Exists(m_fileName))
                return;
            var state = XElement.Load(m_fileName);

            // The product counter sets must exist before the counter list below is built, or their
            // saved values would find no match and be dropped. A set name with anything other than
            // an integer after "Product" makes int.Parse throw.
            foreach (var product in state.Elements("Counter").Select(x => (string)x.Attribute("Set"))
                         .Where(x => x.StartsWith("Product")).Distinct())
                m_project.GetOrCreateCountersForProduct(int.Parse(product.Substring("Product".Length)));

            // The list is taken once, and matching is by set and name. If names repeat within a
            // set, the first match wins.
            var variables = VariableSets().SelectMany(set => set.Value.Select(x => new { Set = set.Key, Item = x })).ToList();
            foreach (var element in state.Elements("Variable"))
            {
                var variable = variables.FirstOrDefault(x => x.Set == (string)element.Attribute("Set") && x.Item.Name == (string)element.Attribute("Name"));
                // The text is converted to the variable's own ValueType. For example, "3.5"
                // becomes the double 3.5 for a Double variable.
                if (variable != null)
                    variable.Item.Value = Convert.ChangeType(element.Value, variable.Item.ValueType, CultureInfo.InvariantCulture);
            }

            var counters = CounterSets().SelectMany(set => set.Value.Select(x => new { Set = set.Key, Item = x })).ToList();
            foreach (var element in state.Elements("Counter"))
            {
                var counter = counters.FirstOrDefault(x => x.Set == (string)element.Attribute("Set") && x.Item.Name == (string)element.Attribute("Name"));
                // Counter text is parsed as a decimal with a '.' separator, for example "12.5".
                if (counter != null)
                    counter.Item.Value = decimal.Parse(element.Value, CultureInfo.InvariantCulture);
            }

            // An empty or missing Operator element keeps the current operator. So does an Id that
            // no row of the operators table has, since Ids are compared as text.
            var operatorId = state.Element("Operator")?.Value;
            if (!string.IsNullOrEmpty(operatorId))
                m_project.SelectedOperator = m_project.DataSet.Tables[Project.OperatorsTableName].Rows.Cast<System.Data.DataRow>()
                    .FirstOrDefault(x => x["Id"].ToString() == operatorId) ?? m_project.SelectedOperator;
        }
    }
}
