/*
 * Checks that formulas run through the NCalc Expression with Functions.EvaluateFunction as handler
 * read project data via one Resolver. ProjectWithResolver installs that resolver into the four
 * static resolver slots of Functions, so each test calls it first and the latest project wins for
 * every later evaluation. The tests cover reading values, marking codes, the exceptions raised for
 * unknown names or a missing selection, and label templates that compute a value per item.
 */
using System;
using System.Linq;
using Common.Extensions;
using Common.Formula;
using Common.Label;
using NCalc;
using Xunit;

namespace Common.Tests
{
    public class FormulaTests
    {
        /// <summary>
        /// Built without CompileOptions, so no token is prohibited; every function name is left to
        /// Functions.EvaluateFunction, and a formula that fails to parse throws from Evaluate.
        /// </summary>
        private static object Evaluate(string formula)
        {
            var expression = new Expression(formula);
            expression.EvaluateFunction += Functions.EvaluateFunction;
            return expression.Evaluate();
        }

        /// <summary>
        /// The weight 1.5 set here is what WEIGHT() returns, so it appears later as "1.500" and
        /// "1.50 кг".
        /// </summary>
        private static Project ProjectWithResolver()
        {
            var project = TestProject.Create();
            var resolver = new Resolver(project);
            resolver.SetWeight(1.5m);
            Functions.SetFieldResolver(resolver);
            Functions.SetVariableResolver(resolver);
            Functions.SetWeightResolver(resolver);
            Functions.SetCRPTResolver(resolver);
            return project;
        }

        [Fact]
        public void FunctionsReadTheProjectThroughTheResolver()
        {
            var project = ProjectWithResolver();
            project.BoxVariables.Add(new StringVariable { Name = "Партия", Value = "A7" });
            project.BoxCounters.Add(TestProject.Counter("Ящики"));
            project.ProductCounters.Add(TestProject.Counter("Порции", "2"));
            // Counters start at their StartValue of 100, and the product counter's formula is "2",
            // so one Increment gives 100 + 2 = 102. The box counter is never incremented and stays
            // at 100.
            project.GetOrCreateCountersForProduct(7).Single().Increment();
            // Row 0 of Containers is the box tare of weight 0.2, which FIELD('Weight','ТАРА') then
            // reads.
            project.SelectedTara = project.DataSet.Tables["Containers"].Rows[0];

            Assert.Equal("A7", Evaluate("VARIABLE('Box','Партия')"));
            // Nothing has been registered, so the system box weight is still 0.
            Assert.Equal(0m, Evaluate("VARIABLE('System','BoxWeight')"));
            Assert.Equal(100m, Evaluate("COUNTER('Box','Ящики')"));
            Assert.Equal(102m, Evaluate("COUNTER('Product','Порции')"));
            Assert.Equal("Гауда", Evaluate("FIELD('Name','НОМЕНКЛАТУРА')"));
            Assert.Equal(0.2m, Evaluate("FIELD('Weight','ТАРА')"));
            Assert.Equal("1.500", Evaluate("FORMAT(WEIGHT(),'0.000')"));
            // The date literal is a leap day, so adding one day gives 1 March.
            Assert.Equal(new DateTime(2024, 3, 1), Evaluate("ADDDAY(#2024-02-29#, 1)"));
        }

        [Fact]
        public void MarkingCodesAndDynamicVariables()
        {
            var project = ProjectWithResolver();
            var signs = project.DataSet.Tables.Add("HonestSigns");
            signs.Columns.Add("Id", typeof(int));
            signs.Rows.Add(3);
            var codes = project.DataSet.Tables.Add("HonestSignCodes");
            codes.Columns.Add("HonestSignId", typeof(int));
            codes.Columns.Add("Code", typeof(string));
            codes.Rows.Add(3, "010460");
            codes.Rows.Add(3, "010461");
            project.DynamicVariables.Add(new DynamicVariable { Name = "Смена", Value = "2" });

            // The index counts from 1: 2 picks the second code of sign 3, "010461". Only two codes
            // exist, so 3 throws IndexOutOfRangeException.
            Assert.Equal("010461", Evaluate("CRPTGET(3, 2)"));
            Assert.Throws<IndexOutOfRangeException>(() => Evaluate("CRPTGET(3, 3)"));
            Assert.Equal("2", Evaluate("DVAR('Смена')"));
        }

        [Fact]
        public void UnknownNamesAndMissingSelectionsThrow()
        {
            var project = ProjectWithResolver();
            // An unknown table name, an unknown box variable and FORMAT called with one argument
            // instead of two each raise ArgumentException.
            Assert.Throws<ArgumentException>(() => Evaluate("FIELD('Name','СКЛАД')"));
            Assert.Throws<ArgumentException>(() => Evaluate("VARIABLE('Box','Нет')"));
            Assert.Throws<ArgumentException>(() => Evaluate("FORMAT(1)"));
            project.SelectedProduct = null;
            // Without a selected product, per-product counters cannot be found, and the test
            // expects InvalidProgramException rather than a placeholder.
            Assert.Throws<InvalidProgramException>(() => Evaluate("COUNTER('Product','Порции')"));
            // With nothing selected a label still gets placeholder values.
            Assert.Equal(string.Empty, Evaluate("FIELD('Name','НОМЕНКЛАТУРА')"));
            Assert.Equal(0m, Evaluate("FIELD('Weight','ТАРА')"));
        }

        [Fact]
        public void LabelValuesAreCalculatedPerItem()
        {
            ProjectWithResolver();
            var text = new TextLabelItem { Formula = "FORMAT(WEIGHT(),'0.00') + ' кг'" };
            var image = new ImageLabelItem();
            var line = new LineLabelItem();
            var template = new LabelTemplate { Name = "1_portion" };
            template.Items.Add(text);
            template.Items.Add(image);
            template.Items.Add(line);

            // The result is keyed by item. The text item gets its formula's string, and the test
            // expects a one-byte zero array for the image item and no entry at all for the line
            // item.
            var values = template.CalculateLabelItemValues();

            Assert.Equal("1.50 кг", values[text]);
            Assert.Equal(new byte[1], values[image]);
            Assert.False(values.ContainsKey(line));
            text.Formula = "FIELD('Name','СКЛАД')";
            // An error in any item's formula escapes from the whole calculation, not only from
            // that item.
            Assert.Throws<ArgumentException>(() => template.CalculateLabelItemValues());
            // A cleared formula gives the empty fallback.
            text.Formula = "";
            Assert.Equal(string.Empty, text.Value);
        }
    }
}
