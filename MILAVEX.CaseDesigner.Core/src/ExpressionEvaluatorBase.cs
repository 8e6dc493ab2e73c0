/*
 * Base evaluator that owns a case-insensitive DynamicExpresso interpreter, into which callers and
 * derived classes put parameter values as variables before evaluating. Variables set by one call
 * remain for later calls on the same instance. EvaluateString replaces quoted typed expressions
 * embedded in text with their computed values. EvaluateToTuple evaluates an expression to the type
 * named by its leading letter and returns both the formatted text and the typed value.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using DynamicExpresso;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core
{
   

    public abstract partial class ExpressionEvaluatorBase : IExpressionEvaluator
    {
        protected readonly Interpreter Interpreter;
        protected ExpressionEvaluatorBase()
        {
            Interpreter = new Interpreter(
                InterpreterOptions.DefaultCaseInsensitive);

            // Number literals parse as double, so "5/2" gives 2.5 rather than integer division.
            Interpreter.SetDefaultNumberType(DefaultNumberType.Double);
        }

        public abstract Task<ITemplateParameters> EvaluateParametersAsync(
            ITemplateParameters unevaluatedParameters,
            ITemplateParameters currentParameterValues = null);

        /// <summary>
        /// applies the normal parameter replacement to the input string
        /// against the passed collection of parameters that contain their current values
        /// </summary>
        /// <param name="input"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public string EvaluateString(
            string input,
            ITemplateParameters parameters)
        {
            if (input == null)
            {
                // return nothing
                return string.Empty;
            }

            // add the parameters to the interpreter as variables
            foreach (var param in parameters)
            {
                // Every parameter becomes a variable, overwriting any variable of the same name
                // left by an earlier call.
                Interpreter.SetVariable(param.Name, param.Value);
            }

            // iterate over every run of expression encountered in the source string
            input = ExtractExpressionRegex().Replace(
                input,
                x => EvaluateToTuple(x.Groups[1].Value, x.Groups[2].Value).Item1 + x.Groups[3].Value);

            return input;
        }

        public abstract void EvaluateParameterChangeExpression(
            ParameterChangeExpression pce,
            object newValue,
            ITemplateParameters currentParameterValues);


        /// <summary>
        /// evaluates the expression with the interpreter to the requested type.
        /// </summary>
        /// <param name="expression"></param>
        /// <returns>T</returns>
        private T Evaluate<T>(string expression)
        {
            try
            {
                return Interpreter.Eval<T>(expression);
            }
            catch (Exception ex)
            {
                // Wraps any interpreter error so the message names the expression that failed.
                throw new Exception($"An error occurred while trying to evaluate " +
                    $"'{expression}'", ex);
            }
        }

        /// <summary>
        /// Returns the result as text in en-US format and as a typed value. The text is lowercase
        /// "true"/"false" for B, rounded to three decimals for F, wrapped in double quotes for S,
        /// and the plain value for I, G and A. A letter not in the switch leaves both as empty
        /// strings.
        /// </summary>
        protected (string, object) EvaluateToTuple(
            string returnType,
            string expression)
        {
            var result = string.Empty;
            object resultValue = string.Empty;

            // Set the culture to US English for the calculation.
            var culture = new CultureInfo("en-US");

            if (returnType.IsNotUsable())
            {
                resultValue = Evaluate<object>(expression);
                result = string.Format(culture, "{0}", resultValue);
                return (result, resultValue);
            }

            switch (returnType[0])
            {
                case 'B':
                    resultValue = Evaluate<bool>(expression.ReplaceSingleQuotes());
                    // Lowercases so a bool written into text reads true or false rather than True
                    // or False.
                    result = $"{resultValue}".ToLower();
                    break;
                case 'F':
                    var evalDouble = Evaluate<double>(expression);

                    // With 10/3 the stored value and the text are both 3.333, so F results never
                    // carry more than three decimals.
                    var roundedResult = Math.Round(evalDouble, 3);
                    result = roundedResult.ToString(culture) ?? "";
                    resultValue = roundedResult;
                    break;
                case 'S':
                    var evalString = Evaluate<string>(expression.ReplaceSingleQuotes());
                    result = $"\"{evalString}\"";
                    resultValue = evalString;
                    break;
                case 'I':
                    var intEval = Evaluate<int>(expression);
                    var intResult = intEval.ToString(culture);
                    result = intResult ?? "";
                    resultValue = intEval;
                    break;
                case 'G':
                    var guidResultValue = Evaluate<Guid>(expression);
                    result = $"{guidResultValue}";
                    resultValue = guidResultValue;
                    break;
                case 'A':
                    var resultValueAsString = Evaluate<string>(expression);
                    result = resultValueAsString.ReplaceSingleQuotes() ?? "";
                    resultValue = resultValueAsString;
                    break;
                default:
                    break;
            }

            return (result, resultValue);
        }

        /// <summary>
        /// Group 1 is an optional type letter, group 2 a lazy match up to the first quote followed
        /// by optional whitespace and ], comma or }, which group 3 captures.
        /// </summary>
        [GeneratedRegex("\"(A|B|F|S|I|G){0,1}@(.+?)\"(\\s*[],}])", RegexOptions.IgnoreCase, "nl-NL")]
        private static partial Regex ExtractExpressionRegex();

    }
}
