/*
 * Base for label elements whose printed text comes from an NCalc formula that is evaluated with
 * the project's custom functions. Setting Formula rebuilds the expression and announces changes to
 * Formula, Expression and Value; Value is evaluated afresh on every read.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Common.Formula;
using NCalc;

namespace Common.Label
{
	public abstract class DynamicLabelItem : LabelItem
	{
		private string m_formula;
		private NCalc.Expression m_expression;
		/// <summary>
		/// Static, so it applies to all items at once, and DynamicLabelItemEx reads it as well;
		/// while it is set, evaluation failures yield blanks instead of exceptions.
		/// </summary>
		public static bool EditorMode { get; set; }

		[Category("DynamicLabelItem")]
		public string Formula
		{
			get { return m_formula; }
			set
			{
				if (m_formula == value)
					return;
				var orig = m_formula;
				m_formula = value;
				// A new expression is built for each new formula (none for an empty one, so Value
				// gives its fallback); the custom functions must be attached before evaluation.
				m_expression = string.IsNullOrEmpty(m_formula) ? null : new NCalc.Expression(m_formula);
				if (m_expression != null)
					m_expression.EvaluateFunction += Functions.EvaluateFunction;
				OnPropertyChangedEx("Formula", orig, value);
				OnPropertyChanged("Formula");
				OnPropertyChanged("Expression");
				OnPropertyChanged("Value");
			}
		}

		[XmlIgnore] public Expression Expression => m_expression;

		[XmlIgnore]
		public string Value
		{
			get
			{
				if (m_expression == null)
					return string.Empty;
				if (m_expression.HasErrors())
					return string.Empty;
				try
				{
					var result = m_expression.Evaluate();
					// A null or empty result becomes ten spaces, which differs from the empty
					// string returned when there is no formula or the formula has parse errors.
					if (result == null || string.IsNullOrEmpty(result.ToString()))
						return new string(' ', 10);
					return result.ToString();
				}
				catch (Exception e)
				{
					BSLogs.Logger.Error(e, "Can't evaluate expression \"{0}\"", Formula);
					if (EditorMode)
						return new string(' ', 10);
					throw;
				}
			}
		}
	}
}
