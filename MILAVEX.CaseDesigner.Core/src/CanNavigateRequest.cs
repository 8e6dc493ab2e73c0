/*
 * Factory for navigation-check answers: each method builds a new response object for one outcome,
 * either allowed or failed.
 */
namespace MILAVEX.CaseDesigner.Core
{
    public class CanNavigateRequest
    {
        public ICanNavigateRequestResponse AllowNavigation()
        {
            return new NavigationAllowedResponse();
        }
        
        public ICanNavigateRequestResponse FailWithValidationErrors()
        {
            return new ValidationErrorsResponse();
        }

        /// <summary>
        /// The message is passed straight to the response.
        /// </summary>
        public ICanNavigateRequestResponse FailWithUncommitedParameters(string message)
        {
            return new UncommitedParametersResponse(message);
        }
    }
}
