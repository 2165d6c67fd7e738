// Stands in for the customised NCalc's Expression: CoreCLR-NCalc parses and evaluates; a formula that uses
// a token the CompileOptions prohibit has an error.
extern alias CoreNCalc;
using System.Linq;
using Core = CoreNCalc::NCalc;
using CoreNCalc::NCalc.Domain;

namespace NCalc
{
    public class Expression
    {
        private readonly Core.Expression m_expression;
        private readonly CompileOptions m_options;
        private string m_error;

        public Expression(string expression) : this(expression, CompileOptions.None)
        {
        }

        public Expression(string expression, CompileOptions options)
        {
            m_options = options;
            m_expression = new Core.Expression(expression);
            m_expression.EvaluateFunction += (name, args) => EvaluateFunction?.Invoke(name, new FunctionArgs(args));
        }

        public event EvaluateFunctionHandler EvaluateFunction;

        public string Error => m_error ?? m_expression.Error;

        public bool HasErrors()
        {
            if (m_expression.HasErrors())
                return true;
            var tokens = new TokenCollector();
            m_expression.ParsedExpression.Accept(tokens);
            var prohibited = tokens.Names.FirstOrDefault(m_options.ProhibitedTokens.Contains);
            if (prohibited != null)
                m_error = string.Format("'{0}' is not allowed here", prohibited);
            return prohibited != null;
        }

        public object Evaluate()
        {
            if (HasErrors())
                throw new Core.EvaluationException(Error);
            return m_expression.Evaluate();
        }

        private class TokenCollector : LogicalExpressionVisitor
        {
            public readonly System.Collections.Generic.List<string> Names = new System.Collections.Generic.List<string>();

            public override void Visit(LogicalExpression expression)
            {
            }

            public override void Visit(TernaryExpression expression)
            {
                expression.LeftExpression.Accept(this);
                expression.MiddleExpression.Accept(this);
                expression.RightExpression.Accept(this);
            }

            public override void Visit(BinaryExpression expression)
            {
                expression.LeftExpression.Accept(this);
                expression.RightExpression.Accept(this);
            }

            public override void Visit(UnaryExpression expression)
            {
                expression.Expression.Accept(this);
            }

            public override void Visit(ValueExpression expression)
            {
            }

            public override void Visit(Function function)
            {
                Names.Add(function.Identifier.Name);
                foreach (var e in function.Expressions)
                    e.Accept(this);
            }

            public override void Visit(Identifier function)
            {
                Names.Add(function.Name);
            }
        }
    }
}
