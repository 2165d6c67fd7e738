/*
 * Keeps a running decimal total that grows by the result of an NCalc formula on each increment,
 * and records every step under a sequential id so single steps can be undone. Setting Formula
 * builds the expression. Increment evaluates it, converts the result to decimal, stores it and
 * adds it to the total. Decrement removes the newest step or a given one, and Reset returns the
 * total to StartValue and restarts ids. The Formula, Name and StartValue setters raise both change
 * events only when the value differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Common.Formula;
using NCalc;

namespace Common
{
    public class Counter : INotifyPropertyChangedEx, INotifyPropertyChanged
    {
        private decimal m_value;
        private string m_formula;
        private string m_name;
        private decimal m_startValue;
        private Expression m_expression;

        private int m_id;
        /// <summary>
        /// Amount each Increment added, keyed by the id it returned, so a later Decrement subtracts
        /// exactly that amount.
        /// </summary>
        private readonly Dictionary<int, decimal> m_values = new Dictionary<int, decimal>();
        
        public Counter()
        {
        }

        [Browsable(true)]
        public string Formula
        {
            get { return m_formula; }
            set
            {
                if (m_formula == value)
                {
                    return;
                }

                // A fresh expression is built for each new formula, with the custom function hook
                // attached so function calls in the formula resolve through
                // Functions.EvaluateFunction; an unchanged formula returns early and keeps its
                // existing expression.
                m_expression = new Expression(value);
                m_expression.EvaluateFunction += Functions.EvaluateFunction;

                var old = m_formula;
                m_formula = value;
                OnPropertyChangedEx("Formula", old, value);
                OnPropertyChanged("Formula");
            }
        }

        [Browsable(true)]
        public string Name
        {
            get { return m_name; }
            set
            {
                if (m_name == value)
                {
                    return;
                }

                var old = m_name;
                m_name = value;
                OnPropertyChangedEx("Name", old, value);
                OnPropertyChanged("Name");
            }
        }

        [Browsable(true)]
        public decimal StartValue
        {
            get { return m_startValue; }
            set
            {
                if (m_startValue == value)
                {
                    return;
                }

                var old = m_startValue;
                m_startValue = value;
                OnPropertyChangedEx("StartValue", old, value);
                OnPropertyChanged("StartValue");
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public decimal Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        private decimal? m_prevStartValue;

        /// <summary>
        /// The start value to go back to when a box, pallet or operator begins; StartValue itself
        /// until set.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public decimal PrevStartValue
        {
            // Until set explicitly, this follows StartValue, so later StartValue changes show
            // through.
            get { return m_prevStartValue ?? m_startValue; }
            set { m_prevStartValue = value; }
        }

        #region Actions

        public int Increment()
        {
            // Returns -1 when no formula is set or the formula has errors; no step is recorded and
            // no id is used.
            if (m_expression == null || m_expression.HasErrors())
            {
                return -1;
            }

            var v = new decimal();
            // The result may be boxed as double, float, int or decimal; each is unboxed to its own
            // type before converting, because an object unboxes straight to decimal only when it
            // holds a decimal. For example, a formula yielding int 2 adds 2m.
            var obj = m_expression.Evaluate();
            if (obj is double)
            {
                v = (decimal) ((double) obj);
            }
            else if (obj is float)
            {
                v = (decimal) ((float) obj);
            }
            else if (obj is int)
            {
                v = (decimal) ((int) obj);
            }
            else
            {
                v = (decimal) obj;
            }

            // Ids start at 1 after construction or Reset, so the first call returns 1 and the next
            // returns 2.
            m_values.Add(++m_id, v);

            m_value += v;

            return m_id;
        }

        public void Decrement()
        {
            if (m_values.Count == 0)
            {
                return;
            }

            // The highest remaining key is the newest surviving step; with steps 1, 2 and 3 where
            // 3 was already undone by id, this removes 2.
            var kv = m_values.OrderBy(p => p.Key).Last();
            m_value -= kv.Value;
            m_values.Remove(kv.Key);
        }

        public void Decrement(int id)
        {
            // Unknown or already removed ids are ignored, so undoing the same step twice subtracts
            // only once.
            if (!m_values.ContainsKey(id))
            {
                return;
            }

            var amount = m_values[id];
            m_value -= amount;
            m_values.Remove(id);
        }

        public void Reset()
        {
            // Goes back to StartValue, not PrevStartValue, and restarts ids so earlier ids no
            // longer match any step.
            m_value = StartValue;
            m_values.Clear();
            m_id = 0;
        }

        #endregion Actions
    
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void OnPropertyChangedEx(string name, object oldValue, object newValue)
        {
            if (PropertyChangedEx != null)
            {
                PropertyChangedEx(this, new PropertyChangedEx(name, oldValue, newValue));
            }
        }

        public XElement Serialize()
        {
            // The formula becomes the element's text, and the helper adds the other properties.
            var element = new XElement("Counter", Formula);
            XmlSerializerHelper.SerializeProperties(this, element, new string[0]);
            return element;
        }

        public void Deserialize(XElement element)
        {
            // Goes through the setter so the expression is built, then the total starts from the
            // loaded StartValue.
            Formula = element.Value;
            XmlSerializerHelper.DeserializeProperties(this, element);
            m_value = m_startValue;
        }

        public static Counter FromXElement(XElement element)
        {
            var counter = new Counter();
            counter.Deserialize(element);
            return counter;
        }

        public event EventHandler<PropertyChangedEx> PropertyChangedEx;
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
