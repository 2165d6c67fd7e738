// Stands in for the customised NCalc's FunctionArgs; hands on to CoreCLR-NCalc's.
extern alias CoreNCalc;

namespace NCalc
{
    public delegate void EvaluateFunctionHandler(string name, FunctionArgs args);

    public class FunctionArgs
    {
        private readonly CoreNCalc::NCalc.FunctionArgs m_args;

        internal FunctionArgs(CoreNCalc::NCalc.FunctionArgs args)
        {
            m_args = args;
        }

        public object Result
        {
            get => m_args.Result;
            set => m_args.Result = value;
        }

        public object[] EvaluateParameters() => m_args.EvaluateParameters();
    }
}
