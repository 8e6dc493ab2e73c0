/*
 * Pairs a set of unevaluated parameters with an evaluator and returns a builder for them.
 */
namespace MILAVEX.CaseDesigner.Core
{
    using Models;
    public class ParameterManagerService : IParameterManagerService
    {

        private readonly Func<IExpressionEvaluator> _expressionEvaluator;
        private ITemplateParameters _unevaluatedParameters = TemplateParameters.Empty;

        public ParameterManagerService(
            Func<IExpressionEvaluator> expressionEvaluator
            )
        {
            _expressionEvaluator = expressionEvaluator;
        }

        public ParamEvaluatorBuilder Initialize(ITemplateParameters unevaluatedParameters)
        {
            _unevaluatedParameters = unevaluatedParameters;
            // The factory is called on every Initialize, so each builder gets its evaluator from
            // the container at that moment.
            return ParamEvaluatorBuilder.Create(_unevaluatedParameters, _expressionEvaluator());
        }
    }
}
