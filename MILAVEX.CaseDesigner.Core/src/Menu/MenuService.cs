/*
 * Builds tool menus for a document from its template's menu JSON, or from the full component
 * catalogue grouped by category. For a document, the JSON is fetched by template id, its
 * expressions are evaluated against the document's parameters, and only then is it deserialized
 * into sections, which are narrowed to one display context. Grid-style items left without options
 * are then filled from component queries, optionally narrowed by a per-item filter expression. A
 * fresh expression evaluator is obtained from the factory on each menu build.
 */
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MILAVEX.CaseDesigner.Core.DataServices;
using System.Text.RegularExpressions;
using MILAVEX.CaseDesigner.Common;
using DynamicExpresso;
using MILAVEX.CaseDesigner.Data;
using MILAVEX.CaseDesigner.Models;
using Prism.Logging;

namespace MILAVEX.CaseDesigner.Core.Menu;

public class MenuService : IMenuService
{
    private readonly IComponentDataService _componentDataService;
    private readonly Func<IExpressionEvaluator> _expressionEvaluator;
    private readonly ILogger _logger;
    private readonly ITemplateDataService _templateDataService;

    public MenuService(ITemplateDataService templateDataProvider, IComponentDataService componentDataService,
        Func<IExpressionEvaluator> expressionEvaluator, ILogger logger)
    {
        _templateDataService = templateDataProvider;
        _componentDataService = componentDataService;
        _expressionEvaluator = expressionEvaluator;
        _logger = logger;
    }

    public async Task<ToolMenu> GetMenuAsync(IDocument document, string displayContext)
    {
        return await GetMenuInternal(document, displayContext);
    }

    public async Task<ToolMenu> GetComponentsBasedMenuAsync()
    {
        var newMenu = new ToolMenu();

        var allComponents = await _componentDataService.GetAllWithThumbAsync();
        // Grouping is by category description; components with no category or no description share
        // a null key, and that section is titled "Undefined".
        var sections = allComponents.ToLookup(k => k.Category?.Description, c => c)
            .Select(g => new MenuSection()
            {
                Title = g.Key?.ToString() ?? "Undefined",
                MenuItems =
                {
                    new GridMenuItem(MenuItemType.SelectGridInput)
                    {
                        Options = g.Select(c => c.ToExtendedLookupOption()).ToList(),
                    },
                }
            }).ToList();

        newMenu.MenuSections = sections;

        return newMenu;
    }

    public async Task<bool> DisplayContextDependsOnParameters(IDocument document, IEnumerable<string> parameterNames,
        string displayContext)
    {
        var templateId = document.TemplateId;
        // Unlike menu building, entries are kept when their DisplayContext merely contains the
        // given text.
        var contextJsonArray = JArray.Parse(await _templateDataService.GetMenuJsonByTemplateIdAsync(templateId))
            .Where(x => x.Value<string>("DisplayContext").Contains(displayContext));
        var serializedResult = JsonConvert.SerializeObject(contextJsonArray);
        // Each name is matched as a whole word in the serialized JSON: "Width" matches "Width" but
        // not "MaxWidth". Any single match returns true; an empty list of names returns false.
        return parameterNames.Select(parameterName => $"\\b{parameterName}\\b")
            .Any(matchPattern => Regex.IsMatch(serializedResult, matchPattern));
    }

    private async Task<ToolMenu> GetMenuInternal(IDocument document, string displayContext)
    {
        // A null document yields an empty menu whose MenuSections is left unset.
        if (document == null) return new ToolMenu();
        var id = document.TemplateId;
        var parameters = document.Parameters;
        var menuJson = await _templateDataService.GetMenuJsonByTemplateIdAsync(id);
        // Expressions are resolved in the raw text before parsing, so the parsed sections reflect
        // the document's current parameter values.
        menuJson = _expressionEvaluator().EvaluateString(menuJson, parameters);

        var newMenu = new ToolMenu { MenuSections = menuJson.ToMenuSections() };

        if (newMenu.MenuSections.IsNotUsable())
        {
            throw new InvalidOperationException(
                $"Menu configuration for Template Id {id} is missing or invalid. Please check the json for errors");
        }

        // Exact match on display context; sections for other contexts are dropped before any
        // options are loaded.
        newMenu.MenuSections = newMenu.MenuSections.Where(x => x.DisplayContext == displayContext).ToList();

        await AddExtendedOptionsToGridMenuItems(newMenu, document);

        return newMenu;
    }

    private async Task AddExtendedOptionsToGridMenuItems(ToolMenu menu, IDocument document)
    {
        var menuItems = menu.MenuSections
            .SelectMany(x => x.ItemsOfType(MenuItemType.SelectGridInput, MenuItemType.ItemGridInput, MenuItemType.DropdownInput))
            .Where(x => x.Visible)
            .ToList();
        if (menuItems.IsNotUsable())
            return;

        //only grids with no extended options
        var gridMenuItems = menuItems.Cast<GridMenuItem>()
            .Where(gmi => gmi.Options.IsNullOrEmpty());
        // Only grids whose Options are empty are filled, so options given in the JSON are kept as
        // they are. The filtered sequence is deferred and evaluated as this loop runs.
        foreach (var gmi in gridMenuItems)
        {
            var componentReferencedParameterCodes = document.ComponentReferencedParameterCodes;
            var componentQuery = await _componentDataService.GetByCategoriesAsync(
                gmi.ComponentCategories, gmi.ComponentSubCategories, componentReferencedParameterCodes);

            if (!componentQuery.IsNotUsable())
            {
                if (gmi.FilterExpression.IsUsable())
                    try
                    {
                        // Names are case-insensitive and numeric literals are read as double; each
                        // document parameter is exposed as a variable, and the lambda's argument
                        // is named "component" in the expression.
                        var interpreter = new Interpreter(InterpreterOptions.DefaultCaseInsensitive)
                            .SetDefaultNumberType(DefaultNumberType.Double);
                        foreach (var parameter in document.Parameters)
                            interpreter.SetVariable(parameter.Name, parameter.Value);
                        var filterLambda = interpreter.ParseAsDelegate<Func<Models.Component, bool>>(
                            gmi.FilterExpression,
                            "component");
                        // Reassigned only after parsing and filtering succeed, so a failing
                        // expression leaves the unfiltered components in place.
                        componentQuery = componentQuery
                            .Where(filterLambda).ToList();
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(ex);
                    }

                (gmi.Options as List<ExtendedLookupOption>)?.AddRange(
                    componentQuery.Select(c => c.ToExtendedLookupOption()));
            }
        }
    }
}
