using Common.Formula;
using NCalc;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Common.Label
{
    /// <summary>
    /// LabelItem который имеет значения 
    /// отображающиеся в DynamicContent
    /// </summary>
    public abstract class DynamicLabelItem : LabelItem
    {
        /// <summary>
        /// Formula starts null, so Expression stays null and Value returns an empty string until a
        /// formula is assigned.
        /// </summary>
        protected DynamicLabelItem()
        {
            
        }

        private string m_formula;
        private NCalc.Expression m_expression;

        /// <summary>
        /// Динамическое выражение
        /// </summary>
        [Category("DynamicLabelItem")]
        public string Formula
        {
            get
            {
                return m_formula;
            }

            set
            {
                if (m_formula == value)
                {
                    return;
                }

                var before = m_formula;
                m_formula = value;
                // A fresh NCalc expression is built on every change (none for an empty formula),
                // so the custom function handler must be attached again each time.
                m_expression = string.IsNullOrEmpty(m_formula) ? null : new NCalc.Expression(m_formula);
                if (m_expression != null)
                    m_expression.EvaluateFunction += Functions.EvaluateFunction;
                // Old and new values go out before the plain notifications; Expression and Value
                // are raised too because both derive from Formula.
                OnPropertyChangedEx("Formula", before, value);
                OnPropertyChanged("Formula");
                OnPropertyChanged("Expression");
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Динамическое выражение(обертка над NCalc)
        /// </summary>
        [XmlIgnore]
        public NCalc.Expression Expression
        {
            get
            {
                return m_expression;
            }
        }

        /// <summary>
        /// Обернытое в строку динамическое выражение
        /// </summary>
        [XmlIgnore]
        public string Value
        {
            get
            {
                if (m_expression == null)
                {
                    return String.Empty;
                }

                // A formula that fails to parse yields an empty string rather than throwing.
                if (m_expression.HasErrors())
                {
                    return String.Empty;
                }

                try
                {
                    // Evaluation runs on every read, so each access recomputes the result and
                    // calls the custom functions again.
                    var result = m_expression.Evaluate();

                    // Интересны только пустые и непустые.
                    if (result == null || String.IsNullOrEmpty(result.ToString()))
                    {
                        // An empty or null result becomes ten spaces so the item keeps a visible
                        // width; only empty versus non-empty matters here.
                        return new String(' ', 10);
                    }
                    return result.ToString();
                }
                catch (Exception)
                {
                    // какие то ошибки в формуле
                    // завернуть и пускай себе строка пустая
                    return new String(' ', 10);
                }
            }
        }
    }
}
