/*
 * Collects which template parameters need evaluating and hands them to an expression evaluator.
 * Callers chain SetParameterValue or SetParameterValues, then call Evaluate. Each set records the
 * named parameter with its new explicit value, plus the parameters reported as depending on it.
 * When nothing was recorded, Evaluate sends a copy of the whole unevaluated set instead.
 */
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ParamEvaluatorBuilder
    {
        private readonly ITemplateParameters _unevaluatedParameters;
        private readonly IExpressionEvaluator _expressionEvaluator;
        /// <summary>
        /// Accumulates across SetParameterValue calls, and a count of zero makes Evaluate fall back
        /// to all parameters.
        /// </summary>
        private ITemplateParameters _affectedUnevaluatedParameters;
        public ParamEvaluatorBuilder(ITemplateParameters unevaluatedParameters, IExpressionEvaluator expressionEvaluator)
        {
            this._unevaluatedParameters = unevaluatedParameters;
            this._expressionEvaluator = expressionEvaluator;
            _affectedUnevaluatedParameters = TemplateParameters.Empty;
        }

        internal static ParamEvaluatorBuilder Create(ITemplateParameters unevaluatedParameters, IExpressionEvaluator expressionEvaluator)
        {
            return new ParamEvaluatorBuilder(unevaluatedParameters, expressionEvaluator);
        }

        public ParamEvaluatorBuilder SetParameterValue<T>(string parameterName, T value) where T : notnull
        {
            // Unknown names are ignored and leave the builder unchanged.
            var parameter = _unevaluatedParameters.Find(parameterName);
            if (parameter is null)
            {
                return this;
            }
            
            // For example, if GetDependentParameterNames("A") returns B, setting A to 5 records B
            // at its current value and A at 5, and only those two are evaluated.
            var dependentParameters = GetDependentParametersToEvaluate(new TemplateParameters(_unevaluatedParameters), parameterName);
            
            _affectedUnevaluatedParameters.AddOrUpdate(dependentParameters.ToArray());
            _affectedUnevaluatedParameters.AddOrUpdate(new []{parameter.CloneWithExplicitValue(value)});
            return this;
        }

        public async Task<EvaluatedParametersResult> Evaluate(ITemplateParameters? evaluatedParameters = null)
        {
            // If no parameters were set (no calls to SetParameterValue), evaluate all parameters
            if (_affectedUnevaluatedParameters.Count == 0)
            {
                _affectedUnevaluatedParameters = new TemplateParameters(_unevaluatedParameters);
            }
            
            // The optional evaluatedParameters argument is passed straight to the evaluator
            // alongside the selected parameters.
            return new EvaluatedParametersResult(
                await _expressionEvaluator.EvaluateParametersAsync(_affectedUnevaluatedParameters, evaluatedParameters)
                );
        }
        
        public ParamEvaluatorBuilder SetParameterValues(ITemplateParameters parameters)
        {
            // Each entry goes through SetParameterValue, so names not found in the unevaluated set
            // are skipped.
            foreach (var param in parameters)
            {
                SetParameterValue(param.Name, param.Value);
            }
            
            return this;
        } 
        
        /// <summary>
        /// If user sets a specific param name, then we only need to evaluate that one and other params that are dependent on it, the others can be skipped
        /// </summary>
        private static ITemplateParameters GetDependentParametersToEvaluate(ITemplateParameters unevaluatedParameters, string rootParameterName)
        {
            var dependentParameterNames = unevaluatedParameters.GetDependentParameterNames(rootParameterName);
            // With no dependents, the empty collection is returned without filtering the
            // parameters.
            if (dependentParameterNames.Count == 0)
            {
                return TemplateParameters.Empty;
            }
            
            // Dependents keep their current values, fixed as explicit values, and appear in the
            // source collection's order.
            return new TemplateParameters(unevaluatedParameters.Where(p => dependentParameterNames.Contains(p.Name))
                .Select(p => p.CloneWithExplicitValue(unevaluatedParameters.GetValue(p.Name)!)));
        }
    }

    /// <summary>
    /// Wraps the parameter collection returned by the expression evaluator.
    /// </summary>
    public record EvaluatedParametersResult(ITemplateParameters EvaluatedParameters);
}
