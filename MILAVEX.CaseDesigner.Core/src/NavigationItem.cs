/*
 * Describes one navigation target as two view names: one for the content region and one for the
 * tool palette. Each is turned into a region path with a query string built from the Id and any
 * key/value parameters. Title and icon name fall back to the Id's string form. Visibility and
 * enabled state come from an optional callback that NavigationService runs after each navigation;
 * without a callback, both are true.
 */
using Prism.Mvvm;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace MILAVEX.CaseDesigner.Core
{
    public class NavigationItem : BindableBase
    {
        /// <summary>
        /// Stays null unless set; InvokeStateCallbackAction then treats the item as visible and
        /// enabled.
        /// </summary>
        private Func<(bool isVisible, bool isenabled)>? _setStateAction;
        private readonly (string Key, string Value)[]? _parameters;
        private string? _title;
        private string? _iconName;
        private bool _enabled;
        private bool _visible;
        private bool _isActive;

        /// <summary>
        /// Passes a null caption, so the title falls back to the Id.
        /// </summary>
        public NavigationItem(StringId id, string toolPaletteViewName, string contentViewName, string? iconName, params (string Key, string Value)[] parameters)
            : this(id, toolPaletteViewName, contentViewName, iconName, buttonCaption: null)
        {
            _parameters = parameters;
        }

        public NavigationItem(StringId id, string toolPaletteViewName, string contentViewName, string? iconName = null, string? buttonCaption = null)
        {
            ToolPaletteViewName = toolPaletteViewName;
            ContentViewName = contentViewName;
            Id = id;
            Title = buttonCaption ?? (string)Id;
            IconName = iconName;
        }

        public void SetStateCallBack(Func<(bool isVisible, bool isenabled)> setStateAction)
        {
            _setStateAction = setStateAction;
        }

        private string ContentViewName { get; }
        private string ToolPaletteViewName { get; }
        /// <summary>
        /// Until this first runs, Enabled and Visible keep their default of false.
        /// </summary>
        internal void InvokeStateCallbackAction()
        {
            var states = _setStateAction?.Invoke() ?? (isVisible: true, isenabled: true);
            Enabled = states.isenabled;
            Visible = states.isVisible;
        }

        /// <summary>
        /// Example: with content view "Main" and parameters (("Mode", "Edit")), the path is
        /// "Main?Id=", then the Id's text, then "&amp;Mode=Edit". Keys and values are inserted as
        /// given.
        /// </summary>
        public string ContentPath => ContentViewName + GetPathParams();
        public StringId Id { get; }

        [MemberNotNull]
        public string? IconName
        {
            // Example: "Save" becomes "SaveDrawingImage", while "SaveDrawingImage" is returned
            // unchanged. With no icon name set, the Id's text plus the suffix is used, so the
            // getter does not return null.
            get => EnsureDrawingImageSuffix(_iconName, Id);
            private set => SetProperty(ref _iconName, value);
        }
        public string Title
        {
            get => _title ?? (string)Id;
            private set => SetProperty(ref _title, value);
        }
        /// <summary>
        /// Both NavigationService and the state callback write this. Whichever runs last wins.
        /// </summary>
        public bool Enabled { get => _enabled; internal set => SetProperty(ref _enabled, value); }
        public bool Visible { get => _visible; set => SetProperty(ref _visible, value); }
        public string ToolPath => ToolPaletteViewName + GetPathParams();
        public bool IsActive { get => _isActive; set => SetProperty(ref _isActive, value); }

        private string GetPathParams()
        {
            var pimpAMyNav = string.Empty;
            // Without parameters, the query holds only the Id.
            if (_parameters?.Length > 0)
            {
                pimpAMyNav = string.Join(string.Empty, _parameters.Select(x => $"&{x.Key}={x.Value}"));
            }
            return $"?Id={Id}{pimpAMyNav}";
        }

        private static string EnsureDrawingImageSuffix(string? iconName, StringId fallBackValue)
        {
            iconName ??= (string)fallBackValue;
            if (!iconName.EndsWith("DrawingImage"))
            {
                iconName += "DrawingImage";
            }
            return iconName;
        }
    }
}
