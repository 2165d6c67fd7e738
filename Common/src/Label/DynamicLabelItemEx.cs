/*
 * Uses the same formula mechanism as DynamicLabelItem, but Value yields a byte array. Subclasses
 * decide through AllowEmptyExpression whether an empty formula clears the expression.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using NCalc;
using Common.Formula;

namespace Common.Label
{
	public abstract class DynamicLabelItemEx : LabelItem
	{
		private string m_formula;
		private NCalc.Expression m_expression;
		protected virtual bool AllowEmptyExpression { get { return false; }}

		[Category("DynamicLabelItemEx")]
		public string Formula
		{
			get { return m_formula; }
			set
			{
				if (m_formula == value)
					return;
				var orig = m_formula;
				// Without AllowEmptyExpression, even null or an empty string is stored and
				// compiled. With it, the field becomes null, yet PropertyChangedEx still reports
				// the value that was passed in, e.g. an empty string.
				if (string.IsNullOrEmpty(value) && AllowEmptyExpression)
				{
					m_formula = null;
					m_expression = null;
				}
				else
				{
					m_formula = value;
					m_expression = new NCalc.Expression(m_formula);
					m_expression.EvaluateFunction += Functions.EvaluateFunction;
				}
				OnPropertyChangedEx("Formula", orig, value);
				OnPropertyChanged("Formula");
				OnPropertyChanged("Expression");
				OnPropertyChanged("Value");
			}
		}

		[XmlIgnore]
		public Expression Expression
		{
			get { return m_expression; }
		}

		[XmlIgnore]
		public byte[] Value
		{
			get
			{
				if (m_expression == null)
					return new byte[1];
				if (m_expression.HasErrors())
					return new byte[1];
				try
				{
					// Any result that is not a byte array, including null, falls back to a
					// one-element array.
					return m_expression.Evaluate() as byte[] ?? new byte[1];
				}
				catch (Exception e)
				{
					BSLogs.Logger.Error(e, "Can't evaluate expression \"{0}\"", Formula);
					if (DynamicLabelItem.EditorMode)
						return new byte[1];
					throw;
				}
			}
		}
	}
}
