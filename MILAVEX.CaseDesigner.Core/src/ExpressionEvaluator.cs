/*
 * Evaluates template parameters whose values are typed expression strings, a type letter, "@" and
 * an expression, using the DynamicExpresso interpreter held by the base class.
 * EvaluateParametersAsync seeds the interpreter with current values and runs RunInterpreter three
 * times, feeding each result into the next. Before the last run it copies back the original text
 * of parameters that depend on parameters with a coercion expression. RunInterpreter registers
 * plain values as interpreter variables, then evaluates expression parameters over repeated
 * passes, so a later pass can use results set as variables by an earlier one. "[:Settings[" and
 * "[:Components[" look-ups are first replaced by values read by reflection from the construction
 * settings or from a component fetched through the component data service.
 */
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using DynamicExpresso.Exceptions;
using DynamicExpresso.Reflection;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.Settings;
using static MILAVEX.CaseDesigner.Core.ParseTextHelper;
using MILAVEX.CaseDesigner.Models;
using DynamicExpresso;

namespace MILAVEX.CaseDesigner.Core
{
    public partial class ExpressionEvaluator : ExpressionEvaluatorBase
    {
        /// <summary>
        /// Fetches components for component look-ups and for turning a component-reference value
        /// into its ComponentId.
        /// </summary>
        private readonly IComponentDataService _componentDataService;

        /// <summary>
        /// Read by reflection in setting look-ups, so any public property of it can be named in an
        /// expression.
        /// </summary>
        private readonly ConstructionSettings _constructionSettings;

        public ExpressionEvaluator(
            IComponentDataService componentDataService, 
            IEnumerable<ISettings> settings)
        {
            this._componentDataService = componentDataService;

            // Picks the ConstructionSettings instance out of the injected settings list through
            // SettingsSetup.GetByTypeOrDefault.
            _constructionSettings=SettingsSetup.GetByTypeOrDefault<ConstructionSettings>(settings);
        }

      

        /// <summary>
        /// Each RunInterpreter run returns evaluated results as typed values rather than expression
        /// text. So a parameter resolved in one run is a plain value in the next run and becomes a
        /// variable other expressions can use.
        /// </summary>
        public override async Task<ITemplateParameters> EvaluateParametersAsync(
            ITemplateParameters unevaluatedParameters,
            ITemplateParameters currentParameterValues = null)
        {
            // A null collection is swapped for the empty one so the loop below can iterate it.
            if (currentParameterValues == null)
            {
                currentParameterValues = TemplateParameters.Empty;
            }


            // segregate the expressions and simple values. add the simple values to interpreter
            // for parsing. this will expose parameter names/values to the interpreter without
            // any explicit definition.
            foreach (var param in currentParameterValues)
            {
                // Parameters that are themselves being evaluated are skipped here; RunInterpreter
                // sets their variables from the values it computes.
                if (unevaluatedParameters.Find(param.Name) == null)
                {
                    Interpreter.SetVariable(param.Name, param.Value);
                }
            }

            // run the evaluation twice to resolve inter-expression dependencies, even if it
            // will only return the expressions resolved by the second run
            var firstRunResult = await RunInterpreter(unevaluatedParameters.Clone());
            // The second run works on the first run's output, where expressions already resolved
            // are now plain values.
            var secondRunResult = await  RunInterpreter(firstRunResult);

            // identify which parameters were evaluated by calculating the dependent parameters for
            // each evaluated parameter. the original parameter values will be returned
            var unevaluatedParametersNames = secondRunResult
                .CoercienExpressionParameters()
                .SelectMany(coercedParam => unevaluatedParameters.GetDependentParameterNames(coercedParam.Name))
                .Distinct();

            // merge the resolved expression values in the original parameters and return them
            secondRunResult.SetValuesFromSourceByNames(unevaluatedParameters, unevaluatedParametersNames);

            // The restored parameters hold their original expression text again, so this run
            // recomputes them against the coerced values. For example, if Depth has a coercion
            // expression and Volume is "F@Width*Depth", Volume's text is restored and evaluated
            // again here.
            return await RunInterpreter(secondRunResult);
        }


      
        /// <summary>
        /// With the changed parameter taking newValue and every other parameter its current value,
        /// evaluates the rule's expression and stores the result as the target parameter's value.
        /// Any exception, including the missing-parameter one below, is caught here, so the target
        /// is then left without a new value.
        /// </summary>
        public override void EvaluateParameterChangeExpression(
            ParameterChangeExpression pce,
            object newValue,
            ITemplateParameters currentParameterValues)
        {
            try
            {
                var changedParameter = currentParameterValues.Find(pce.ChangedParameterName);
                if (changedParameter == null)
                {
                    throw new Exception($"Parameter " +
                                        $"'{pce.ChangedParameterName}' not found in " +
                                        $"current TemplateParameter Collection");
                }

                // declare the variables with their current values to be used when evaluating
                foreach (var param in currentParameterValues)
                {
                    // The changed parameter gets newValue, so the expression sees the incoming
                    // value whatever the collection still holds for it.
                    var currentValue = param.Name == changedParameter.Name ? newValue : param.Value;
                    Interpreter.SetVariable(param.Name, currentValue);
                }

                // get the return type and normalize the target expression based on return type
                var (returnType, expression) = GetTypeRepresentation(pce.Expression);

                // EvaluateToTuple returns the formatted text first and the typed value second.
                // newSettingValue gets the text and newExpression the typed value, such as a
                // double or bool, and the typed value is what is stored.
                var (newSettingValue, newExpression) = EvaluateToTuple(returnType, expression);

                // update the parameter's new representation
                currentParameterValues.SetValue(pce.TargetParameterName, newExpression);
            }
            catch (Exception ex)
            {
                // just eat it and move along to the next parameter        
            }

            return;
        }


        /// <summary>
        /// Builds a new collection of the plain parameters, with component references converted to
        /// ids, plus each expression parameter it manages to evaluate; parameters that never
        /// evaluate are left out. Any exception, from the duplicate-name check or the pass limit,
        /// returns what has been collected so far.
        /// </summary>
        private async Task<ITemplateParameters> RunInterpreter(ITemplateParameters unevaluatedParameters)
        {
            var evaluatedParameters = new TemplateParameters();

            try
            {
                // Throws before anything is added, so duplicate names make this method return an
                // empty collection.
                unevaluatedParameters.EnsureNoDuplicateNames();

                // first run through each parameter to identify simple normal nonexpression values and
                // return type representations while adding them to our interpreter variables
                foreach (var param in unevaluatedParameters.SimpleParameters())
                {
                    // if we find a component reference, change the value to the component id
                    var convertedParam = await ConvertCodeToComponentId(param);
                    // The variable receives the converted id, so expressions referring to this
                    // parameter see the component id rather than the code that was entered.
                    Interpreter.SetVariable(convertedParam.Name, convertedParam.Value);

                    evaluatedParameters.Add(convertedParam.Clone());
                }


                // next, evaluate all parameters to identify all expressions
                var exprParams = new TemplateParameters();
                foreach (var param in unevaluatedParameters.ExpressionParameters())
                {
                    exprParams.Add(param.Clone());
                }
                // need to run type coercions one more time as the type coercions may not have ran
                // in the previous step for value extractions off components
                if (exprParams.Count == 0)
                {
                    // This branch handles a pass whose input has no expression text left, such as
                    // the output of a fully resolved run; the clone carries CoercienExpression as
                    // its value, so that expression is what gets evaluated.
                    foreach (var param in unevaluatedParameters.CoercienExpressionParameters())
                    {
                        exprParams.Add(param.CloneWithExplicitValue(param.CoercienExpression));
                    }
                }

                // Names of parameters already evaluated, matched by name in the Reduce call at the
                // start of each pass.
                var resolvedExpressionNames = new List<string>();

                // now iterate over the simple expressions, evaluate and reduce the list until all
                // expressions are evaluated
                for (int i = 0; i < 60; i++)
                {
                    // The 60th pass is never run. Reaching it means some parameters stayed
                    // unresolved for 59 passes; for example, A = "F@B+1" and B = "F@A+1" never
                    // validate while neither has a variable. The exception is caught below, so the
                    // partial result is returned.
                    if (i == 59)
                    {
                        var errorMessage = "You probably have a cyclic or missing reference in your parameters collection. " +
                            "Please check the following parameters ";

                        var parameterLoops = new List<string>();
                        // The message lists each remaining parameter as its name and current value
                        // text.
                        parameterLoops.AddRange(exprParams.Select(x => $"[{x.Name} :: {x.Value}]"));
                        throw new Exception(errorMessage + string.Join(" <--> ", parameterLoops.ToArray()));
                    }

                    exprParams.Reduce(x => resolvedExpressionNames.Exists(y => x.Name == y));
                    if (exprParams.Count == 0)
                    {
                        break;
                    }

                    foreach (var param in exprParams.OfType<TemplateParameter>())
                    {
                        // A value such as "F@width*2" splits into type "F" and expression
                        // "width*2"; a null value gives type "O" and empty text.
                        var (type, expression) = GetTypeRepresentation(param.Value?.ToString());
                      

                        // Look-ups are only substituted in this pass: the value becomes type + "@"
                        // + the substituted text, and the parameter stays in exprParams to be
                        // evaluated on a later pass.
                        if (IsLookUpExpression(expression))
                        {
                            // Settings are handled first. Text with both kinds of look-up
                            // therefore gets its settings replaced now and its components on the
                            // next pass.
                            if (expression.Contains("[:Settings["))
                            {
                                var (settingSuccess, settingValue) = EvaluateSettingLookUpExpressionAsync(expression);
                                // On failure the value becomes the type's default, e.g. "0" for F
                                // or I, so the parameter still evaluates.
                                var value = settingSuccess ? settingValue : EvaluateToDefault(type);
                                param.Value = type + "@" + value;
                            }
                            else {
                                var (componentSuccess, componentValue) = await EvaluateComponentLookUpExpressionAsync(expression);
                                var value = componentSuccess ? componentValue : EvaluateToDefault(type);
                                param.Value = type + "@" + value;

                            }
                        }
                        else if (ValidateIdentifiers(expression))
                        {
                            var (newSettingValue, newExpression) = EvaluateToTuple(type, expression);

                            // Setting the variable at once lets parameters later in this same pass
                            // use the result, not only those in later passes.
                            Interpreter.SetVariable(param.Name, newExpression);
                            var templateParameter = param.Clone();
                            templateParameter.Value = newExpression;
                            evaluatedParameters.Add(templateParameter);
                            
                            if (!IsLookUpExpression(expression))
                                resolvedExpressionNames.Add(param.Name);
                        }
                    }
                }
                
                return evaluatedParameters;
            }
            catch(Exception)
            {
                return evaluatedParameters;
            }
        }


        /// <summary>
        /// Repeatedly takes the first bracketed span starting with "[:Settings[" and reads the name
        /// after that prefix, up to any '.'. It looks up the ConstructionSettings property of that
        /// name and puts its text in place of the whole span. Returns false with the original input
        /// for an unusable name, and false with the partly substituted text on any exception, such
        /// as an unknown property.
        /// </summary>
        private (bool, string) EvaluateSettingLookUpExpressionAsync(string expression)
        {
            var resolvedResult =(string)expression.Clone();
            
            try
            {
                while (resolvedResult.Contains("[:Settings["))
                {
                    var settingLookUp = ParseBracketPairs(resolvedResult).FirstOrDefault(x => x.Content.StartsWith("[:Settings[")).Content;
                    var propertyName = ParseBracketPairs(settingLookUp).First(x => x.Depth == 0).Content.Split(".").First().Replace("[:Settings[", "").TrimEnd(']');
                    
                    if (propertyName.IsNotUsable())
                    {
                        return (false, expression);
                    }

                    object propertyValue;
                    var setting = _constructionSettings.GetType().GetProperty(propertyName);
                    if (setting is null)
                    {
                        throw new Exception($"Setting '{propertyName}' was not found in {nameof(ConstructionSettings)}.");
                    }

                    propertyValue = setting.GetValue(_constructionSettings);

                    var valueText = Convert.ToString(propertyValue, CultureInfo.CreateSpecificCulture("en-US"));

                    var propertyValueType = propertyValue?.GetType();
                    // Enum and string values are wrapped in single quotes so the interpreter
                    // treats them as literals, e.g. Oak becomes 'Oak'. Other values use ToString
                    // with commas turned into dots, so 2,5 under a comma-decimal culture becomes
                    // 2.5.
                    valueText = (propertyValueType != null && (propertyValueType.IsEnum || Type.GetTypeCode(propertyValueType) == TypeCode.String) ? "\'" + valueText + "\'" : propertyValue?.ToString()?.Replace(",", "."));
                    resolvedResult = resolvedResult.Replace(settingLookUp, valueText);
                }
                    
                return (true, resolvedResult);
            }
            catch (Exception ex)
            {
                return (false, resolvedResult);
            }
        }


        /// <summary>
        /// Resolves "[:Components[id].Property]" spans one at a time. Each component is fetched by
        /// id and the property path after the last "]." is read by reflection, falling back to the
        /// component's AdditionalProperties by name. A missing component or any exception returns
        /// false, so the caller uses the type default.
        /// </summary>
        private async Task<(bool, string)> EvaluateComponentLookUpExpressionAsync(string expression)
        {
            var resolvedResult = (string)expression.Clone();
            
            try
            {
                while (resolvedResult.Contains("[:Components["))
                {
                    var componentLookUp = ParseBracketPairs(resolvedResult).FirstOrDefault(x => x.Content.StartsWith("[:Components[")).Content;

                    var componentId = ParseBracketPairs(componentLookUp).First(x => x.Depth == 0).Content.Split(".").First().Replace("[:Components[", "").TrimEnd(']');

                    // Returning success with the input unchanged keeps the parameter a look-up, so
                    // it is retried on the next pass, after the identifiers in the id may have
                    // become variables.
                    if (componentId.IsNotUsable() || !ValidateIdentifiers(componentId))
                    {
                        return (true, expression);
                    }

                    // A quoted literal such as 'P-100' just loses its quotes; any other id text is
                    // evaluated, e.g. a parameter name whose variable holds a component id.
                    componentId = componentId.StartsWith('\'') && componentId.EndsWith('\'') ? componentId.Replace("\'", "") : Interpreter.Eval<string>(componentId).Trim('\"');

                    if (string.IsNullOrEmpty(componentId))
                    {
                        return (true, expression);
                    }

                    var component = await _componentDataService.GetAsync(componentId);

                    

                    if (component is null)
                    {
                        return (false, resolvedResult);
                    }

                    // For "[:Components['P-100'].Width]" the text after the last "]." is "Width]",
                    // trimmed to "Width".
                    var propertyName = componentLookUp.Split("].").LastOrDefault()?.TrimEnd(']');
                    var propertyValue = GetPropertyValue(component, propertyName);

                    if (propertyValue == null)
                    {
                        // Reached both when the component has no such property and when the
                        // property's value is null.
                        var additionalProperty = component.AdditionalProperties.FirstOrDefault(x => x.Name == propertyName);
                        if(additionalProperty == null)
                            throw new Exception($"Additional Property '{propertyName}' for '{component.ComponentId}' was not found");
                        else
                        {
                            propertyValue = additionalProperty.Value;
                        }
                    }


                    if (propertyValue is null)
                    {
                        // A null value removes the span and returns at once, leaving any later
                        // component spans in the text unreplaced.
                        resolvedResult = resolvedResult.Replace(componentLookUp, "");
                        return (true, resolvedResult);
                    }
                    else
                    {

                        var valueText = Convert.ToString(propertyValue, CultureInfo.CreateSpecificCulture("en-US"));

                        var propertyValueType = propertyValue.GetType();
                        valueText = (propertyValueType != null && (propertyValueType.IsEnum || Type.GetTypeCode(propertyValueType) == TypeCode.String) ? "\'" + valueText + "\'" : propertyValue.ToString()?.Replace(",", "."));

                        resolvedResult = resolvedResult.Replace(componentLookUp, valueText);
                    }
                }

                return (true, resolvedResult);
            }
            catch (Exception ex)
            {
                return (false, resolvedResult);
            }
        }

        private static (string, string) GetTypeRepresentation(string expression)
        {

            if (string.IsNullOrWhiteSpace(expression))
            {
                return ("O", string.Empty);
            }

            var match = ExtractReturnTypeFromExpressionRegex().Match(expression);
            var returnType = match.Groups[1].Value;
            var asSimpleQuoted = match.Groups[2].Value;

            if (returnType.Length != 0)
            {
                return (returnType, asSimpleQuoted);
            }

            return ("O", asSimpleQuoted.Length > 0 ? asSimpleQuoted : expression);

        }

        private static bool IsLookUpExpression(string expression)
        {
            // The "[:Component" check also matches the "[:Components[" prefix used by the
            // component look-up.
            return  expression.Contains("[:Component") || expression.Contains("[:Settings[");
        }

        /// <summary>
        /// Group 1 is an optional single letter from A, B, F, S, I, G, or one or two Q-prefixed
        /// letters; group 2 is everything after the first "@".
        /// </summary>
        [GeneratedRegex(@"^([ABFSIG]{0,1}|(?:Q[ABFSIG]){1,2})@(.+)$")]
        private static partial Regex ExtractReturnTypeFromExpressionRegex();


        /// <summary>
        /// A dotted path is split at its first '.', and the rest is resolved on the result.
        /// "Size.Width" reads Size, then Width on that value. An unknown property yields null, but
        /// a null partway along the path throws ArgumentException.
        /// </summary>
        private static object GetPropertyValue(object sourceObject, string propertyName)
        {
            if (sourceObject == null) throw new ArgumentException("Value cannot be null.", nameof(sourceObject));
            if (propertyName == null) throw new ArgumentException("Value cannot be null.", nameof(propertyName));

            if (propertyName.Contains('.'))//complex property
            {
                string[] subNames = propertyName.Split(new char[] { '.' }, 2);
                return GetPropertyValue(GetPropertyValue(sourceObject, subNames[0]), subNames[1]);

            }
            else
            {
                var value = sourceObject.GetType().GetProperty(propertyName)?.GetValue(sourceObject, null);
                return value;
            }
        }


        private static string EvaluateToDefault(string returnType)
        {
            // Returns "False" for B, "0" for F and I, and empty text for every other type,
            // including S, G, A, O and Q-prefixed types.
            return returnType[0] switch
            {
                'B' => false.ToString(),
                'F' => "0",
                'I' => "0",
                _ => string.Empty
            };
        }




        private bool ValidateIdentifiers(string expression)
        {
            // True only when the interpreter reports no unknown identifiers, i.e. every name used
            // is a variable already set or one the interpreter knows.
            return !Interpreter.DetectIdentifiers(expression.ReplaceSingleQuotes()).UnknownIdentifiers.Any();
        }

        /// <summary>
        /// if the value is a reference code (as in when using the UI and providing
        /// a component-input editor to propagate the referenced code to components)
        /// convert it to the actual ComponentId, so it can be evaluated as such
        /// later on in the process.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private async Task<ITemplateParameter> ConvertCodeToComponentId(ITemplateParameter parameter)
        {
            if (!parameter.IsComponentReference)
            {
                return parameter;
            }

            var paramValue = parameter.Value?.ToString();

            if (string.IsNullOrEmpty(paramValue))
            {
                return parameter;
            }

            // The value is used as the key to fetch a component; if none is found, the value is
            // left as entered.
            var component = await _componentDataService.GetAsync(paramValue);
            if (component != null)
            {
                // This changes the parameter object that was passed in; RunInterpreter clones it
                // only after this call.
                parameter.Value = component.ComponentId; // convert!
            }

            return parameter;
        }

       
    }
}
