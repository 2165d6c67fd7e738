/*
 * A grid property backed by one project variable. It shows the variable's value as a string and
 * writes edits back by the variable's type.
 */
using Common;
using System;
using System.ComponentModel;

namespace SimplePacking.Label
{
    internal class VariablePropertyDescriptor : PropertyDescriptor
    {
        public readonly Variable Variable;

        public VariablePropertyDescriptor(Variable variable, string name, Attribute[] attrs)
            : base(name, attrs)
        {
            Variable = variable;
        }

        /// <summary>
        /// Reads the variable's current name each time, so a rename shows up without building a new
        /// descriptor.
        /// </summary>
        public override string Name => Variable.Name;

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override object GetValue(object component)
        {
            return Variable.Value;
        }

        public override void ResetValue(object component)
        {
            Variable.Value = null;
        }

        public override void SetValue(object component, object value)
        {
            // A numeric variable accepts only text that parses as a decimal under the current
            // culture. Text that fails to parse, such as "abc", leaves the old value unchanged. A
            // string variable takes the value as given, and any other variable type ignores the
            // edit.
            if (Variable is NumericVariable)
            {
                if (decimal.TryParse((string)value, out var v))
                {
                    Variable.Value = v;
                }
            }
            else if (Variable is StringVariable)
            {
                Variable.Value = value;
            }
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override Type ComponentType => typeof(Variable);
        public override bool IsReadOnly => false;
        /// <summary>
        /// Reporting the type as string makes the grid edit every variable as plain text.
        /// </summary>
        public override Type PropertyType => typeof(string);

    }
}
