/*
 * Tooltip code-behind whose internal constructor accepts only a PartInfoTooltipViewModel as its
 * data context. Any other object, including null, makes it throw ArgumentException. The private
 * ViewModel property reads that context back as the typed view model, or null.
 */
using MILAVEX.CaseDesigner.Modules.ModelRenderer.ViewModels;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Core
{
    [ExcludeFromCodeCoverage]
    public partial class PartInfoTooltip : ToolTip
    {
        public PartInfoTooltip()
        {
            InitializeComponent();
        }
        
        internal PartInfoTooltip(object viewModel) : this()
        {
            if (viewModel is not PartInfoTooltipViewModel)
                throw new ArgumentException("viewModel must be of type PartInfoTooltipViewModel", nameof(viewModel));
            
            DataContext = viewModel;
        }
        
        private PartInfoTooltipViewModel ViewModel => DataContext as PartInfoTooltipViewModel;
    }
}
