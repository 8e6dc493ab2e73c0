using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Service in charge of managing expressions of parameters.
/// Its main goal is to create helper class ParamEvaluatorBuilder with a list of parameters to be later evaluated expressions.
/// This ensures that a cloned collection of parameter values are passed to ParameterManagerService when evaluating expressions 
/// in child presenters
/// </summary>
public interface IParameterManagerService
{
    /// <summary>
    /// Returns a builder over the given parameters, so evaluation in child presenters works on a
    /// cloned set rather than the shared one.
    /// </summary>
    ParamEvaluatorBuilder Initialize(ITemplateParameters unevaluatedParameters);
}
