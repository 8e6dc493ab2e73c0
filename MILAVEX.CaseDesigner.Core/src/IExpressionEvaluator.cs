using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a service used to evaluate dynamic expressions
/// </summary>
public interface IExpressionEvaluator
{
    /// <summary>
    /// Evaluates a string input value using current parameter values
    /// </summary>
    /// <param name="input">Input value</param>
    /// <param name="parameters">Current parameters</param>
    /// <returns>Evaluated output string</returns>
    string EvaluateString(string input, ITemplateParameters parameters);

    /// <summary>
    /// Evaluates parameter values using expression and returns a copy of result
    /// </summary>
    /// <param name="unevaluatedParameters">Unoptimized evaluation result</param>
    /// <param name="currentParameterValues">Parameter values that should be preserved</param>
    /// <returns>Parameters with their Value property updated</returns>
    Task<ITemplateParameters> EvaluateParametersAsync(ITemplateParameters unevaluatedParameters, ITemplateParameters? currentParameterValues = null);

    /// <summary>
    /// Evaluates a single parameter change expression and modifies the property of interest.
    /// </summary>
    void EvaluateParameterChangeExpression(ParameterChangeExpression pce, object newValue, ITemplateParameters currentParameterValues);
}
