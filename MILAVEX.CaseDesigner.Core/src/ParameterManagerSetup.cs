/*
 * Registers the parameter manager and expression evaluator with a Prism container and provides
 * extension methods on parameter collections used by the evaluator. They sort parameters by
 * whether their trimmed value text matches the typed-expression pattern or has a coercion
 * expression. They also follow name references from one parameter's value to another and copy or
 * merge values between collections.
 */
using System.Text.RegularExpressions;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core
{
    using System;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using DataServices;
using Settings;

public static class ParameterManagerSetup
    {
        public static IContainerRegistry UseParmeterManager(
        this IContainerRegistry registry)
        {
            // Register, not RegisterSingleton, so the container resolves a new instance each time.
            registry.Register<IParameterManagerService, ParameterManagerService>();
            registry.Register<IExpressionEvaluator, ExpressionEvaluator>();
            return registry;
        }
    }

    static internal partial class ParameterExtensions
    {
        public static void EnsureNoDuplicateNames(this ITemplateParameters input)
        {
            // Fewer than two parameters, including none, cannot contain duplicates.
            if (input.Count < 2)
            {
                return;
            }

            // Grouping uses default string equality, which is case-sensitive, so Width and width
            // are not reported as duplicates.
            var duplicates = input
                .GroupBy(x => x.Name)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToArray();

            if (duplicates.Any())
            {
                throw new InvalidOperationException(
                    $" Multiple parameters with the same name were found. Please check the following duplicates \r\n and make sure their names are all unique: ({string.Join(", ", duplicates)})");
            }
        }

        /// <summary>
        /// Parameters whose value is null or does not match the typed-expression pattern; a null
        /// input gives an empty collection.
        /// </summary>
        public static ITemplateParameters SimpleParameters(this ITemplateParameters input) =>
            new TemplateParameters(input?
                .Where(x => !ContainsUnquotedExpression(x.Value))
                .ToList() ?? new List<ITemplateParameter>());

        public static IEnumerable<ITemplateParameter> ExpressionParameters(this ITemplateParameters input) =>
            input?
                .Where(x => ContainsUnquotedExpression(x.Value))
                ?? Array.Empty<ITemplateParameter>();

        public static IEnumerable<ITemplateParameter> CoercienExpressionParameters(this ITemplateParameters input) =>
            input?
                .Where(x => x.CoercienExpression != null)
                ?? Array.Empty<ITemplateParameter>();


        public static void SetValuesFromSourceByNames(
            this ITemplateParameters destination,
            ITemplateParameters source,
            IEnumerable<string> parameterNames = null)
        {
            // With no names given, every name in the source is copied.
            var names = parameterNames ?? source.Select(p => p.Name);

            foreach (var name in names)
            {
                destination.SetValue(name, source.GetValue(name));
            }
        }

        /// <summary>
        /// Breadth-first search that returns the names of parameters whose string value mentions
        /// the root as a whole word, then those that mention any of these, and so on. With B =
        /// "F@Root+1" and A = "F@B*2", root Root gives B, then A. Root is included only if some
        /// value, possibly its own, mentions it.
        /// </summary>
        public static List<string> GetDependentParameterNames(
            this ITemplateParameters unevaluatedParameters,
            string rootParameterName)
        {
            if (unevaluatedParameters == null)
            {
                return new List<string>();
            }
            var dependentParameters = new List<string>();
            var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var queue = new Queue<string>(new[] { rootParameterName });

            while (queue.Count > 0)
            {
                var currentParam = queue.Dequeue();

                // The visited set stops the search from looping when parameters refer to each
                // other.
                if (!visited.Add(currentParam))
                {
                    continue;
                }

                foreach (var param in unevaluatedParameters)
                {
                    if (dependentParameters.Contains(param.Name))
                    {
                        continue;
                    }

                    // Values that are not strings cannot refer to other parameters and are
                    // skipped.
                    if (param.Value is string)
                    {
                        // Use regex word boundary matching to avoid partial name matches
                        var pattern = $@"\b{currentParam}\b";
                        if (Regex.IsMatch((string)param.Value, pattern))
                        {
                            dependentParameters.Add(param.Name);
                            queue.Enqueue(param.Name);
                        }
                    }
                }
            }

            return dependentParameters;
        }

        /// <summary>
        /// The value's trimmed text must match the typed-expression pattern, so " F@a+b " counts
        /// while "12.5" and null do not.
        /// </summary>
        private static bool ContainsUnquotedExpression(this object input) =>
            input != null &&
            UnquotedExpressionRegex_new().Match(input.ToString()?.Trim() ?? string.Empty).Success;

        [GeneratedRegex("^([ABFSIG]{0,1}|(?:Q[ABFSIG]){1,2})@(.+)$")]
        private static partial Regex UnquotedExpressionRegex_new();


        /// <summary>
        /// Destination entries come first and source entries after, and the last entry per name is
        /// kept. Source values therefore replace destination values with the same name, while names
        /// only in the destination are kept.
        /// </summary>
        public static ITemplateParameters MergeInto(
        this EvaluatedParametersResult source,
        ITemplateParameters destination) =>
        new TemplateParameters(
            destination
                .Concat(source.EvaluatedParameters)
                .GroupBy(p => p.Name)
                .Select(g => g.Last()) // last one wins (source)
                .ToList());


    }
}
